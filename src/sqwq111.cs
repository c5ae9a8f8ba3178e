/*
 * The colour tactics of a config file (StageColorModeMgr), each handed out as a deqerdaew.
 */
public class sqwq111
{
    public static void Load(string file)
    {
        StageColorModeMgr.Load(file);
    }

    public static deqerdaew sasagnj(string name)
    {
        return new deqerdaew(StageColorModeMgr.GetConfigByName(name));
    }

    public static string[] sasagnjNames()
    {
        return StageColorModeMgr.GetConfigNames();
    }
}
