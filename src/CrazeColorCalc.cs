/*
 * The stage progress a colour tactic follows; eaawqq is the part of the target still to do
 * (1 at the start, 0 when reached).
 */
public class CrazeColorCalc : StageProgressEvaluator
{
    public float eaawqq()
    {
        return GetTargetProgress();
    }
}
