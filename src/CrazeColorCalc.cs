/*
 * The stage progress a colour tactic follows.
 */
public class CrazeColorCalc : StageProgressEvaluator
{
}
