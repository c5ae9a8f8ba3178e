/*
 * Plain records: a user id with two level counts, and a score, stars and id.
 */
using UnityEngine;


public class FriendData
{
    public string m_userId;
    public int m_totalLevel;
    public int m_currentLevel;
}

public class FriendLevelData
{
    public int m_score;
    public int m_star;
    public string m_id;
}
