/*
 * Phase of a stage: Start is the normal play, SugarCrash the end bonus once the goal is met
 * (moves left become stripes), End the stage over.
 */
public enum StageStep
{
    Start,
    SugarCrash,
    End,
}
