/*
 * Plain fields for one reward: its code, kinds, name, two text values and a start and end time.
 */
using System;

public class CloudReward
{
    public string RewardCode;
    public RewardType RewardTypeValue;
    public RewardCodeType CodeType;
    public string Name;
    public string Value1;
    public string Value2;
    public DateTime StartTime;
    public DateTime EndTime;
}
