using UnityEngine;

namespace Indies.UI.Auxiliary.Achievement
{
    public enum AchievementType
    {
        Stage=0,
        Charge,
        Star,
        Login,
        WindMill,
        CloudChaser,
        ARC,
        FaceBook,
        weichat,
        watch,
        max
    }
}
