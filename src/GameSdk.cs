/*
 * Reports to the analytics SDK when a stage starts.
 */
public class GameSdk
{
    public static GameSdk mInstance = new GameSdk();

    public void OnGameStart()
    {
        if (CapsConfig.EnableGA)
        {
            GA.API.Design.NewEvent("GameStart:Stage" + GlobalVars.CurStageNum, 1f);
        }
    }
}
