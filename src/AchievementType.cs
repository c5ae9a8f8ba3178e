/*
 * Achievement kinds numbered from 0; max, the last, equals how many precede it.
 */
using UnityEngine;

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
