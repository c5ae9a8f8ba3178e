/*
 * One stage: goal, limits, colours, star scores, goal counts, story gate, tutorial steps and the
 * hexagonal grid, read from the text config "Stages/Level{N}" (key=value lines, one "RowY" a grid
 * row of "flags,data,colour,special" cells). GlobalVars.CurStageData holds the stage as defined;
 * GameLogic plays on a Clone, whose grid and counters change during play (StepLimit = moves left,
 * Nut/Collect counts = brought down / collected so far), so the counts below computed from the
 * grid are live on that copy.
 */
using System;
using System.Collections.Generic;
using Webgame.Utility;

public class StageData
{
    public string mConfigFile;
    public int StageNum;

    public GameTarget Target;
    public int StepLimit;
    public int TimeLimit;
    /// <summary>
    /// The colours that spawn; GetColor(i) is the i-th.
    /// </summary>
    public TBlockColor[] Colors;
    public int Seed;
    public bool IsSpecialLayout;
    public int[] StarScore = new int[3];

    public int Nut1Count;
    public int Nut2Count;
    public int DisplayNut1;
    public int DisplayNut2;

    public int[] CollectCount = new int[3];
    public TBlockColor[] CollectColors = new TBlockColor[3];
    public TSpecialBlock[] CollectSpecial = new TSpecialBlock[3];
    public int[] DisplayCollectCount = new int[3];

    /// <summary>
    /// Moves a countdown block starts with.
    /// </summary>
    public int CountDown;

    /// <summary>
    /// Tutorial text shown before the move of that number (0 = before the first move).
    /// </summary>
    public Dictionary<int, string> FTUEMap = new Dictionary<int, string>();
    public List<DialogEvent> Dialogs = new List<DialogEvent>();

    public int IsStoryStage;
    public int NotUnlockStoryFlag;
    public int NeedStarToUnlock;
    public int NeedCoinsToUnlock;

    /// <summary>
    /// The grid, indexed [column, row], row 0 at the top; odd columns sit half a cell lower.
    /// Grid holds the GridFlag bits, GridData the value for them (stone level; chocolate kind 0
    /// white, 1 curlicue, 10 black, 11 black double); a cell holds a block when its BlockColors
    /// entry is not EColor_None; BlockCountDown is the moves left of a countdown block.
    /// </summary>
    public int Width;
    public int Height;
    public GridFlag[,] Grid;
    public int[,] GridData;
    public TBlockColor[,] BlockColors;
    public TSpecialBlock[,] BlockSpecials;
    public int[,] BlockCountDown;

    public static StageData CreateStageData()
    {
        return new StageData();
    }

    /// <summary>
    /// Config name of the farthest unlocked stage, a key of LMNList.
    /// </summary>
    public static string GetFarthestStage()
    {
        return "Level" + Math.Min(GlobalVars.AvailabeStageCount, GlobalVars.TotalStageCount);
    }

    public static int GetFailCount(int stage)
    {
        return GlobalVars.StageFailedArray[stage - 1];
    }

    public static void SetFailCount(int stage, int n)
    {
        GlobalVars.StageFailedArray[stage - 1] = n;
        SaveDataInJson.Instance.SetIntArray("StageFailed", GlobalVars.StageFailedArray);
        SaveDataInJson.Instance.SaveFile("ArkEncodingIntArrayData");
    }

    public void LoadStageData(int stageNum)
    {
        StageNum = stageNum;
        Load("Level" + stageNum);
    }

    /// <summary>
    /// The small stage played to find an unlock item for story stage stageNum ("Lv N-sub").
    /// </summary>
    public void LoadUnlockStageData(int stageNum, int sub)
    {
        StageNum = stageNum;
        Load("Level" + stageNum + "_" + sub);
    }

    private void Load(string file)
    {
        mConfigFile = file;
        ConfigOperator cfg = new ConfigOperator("Stages/" + file);
        cfg.Read();

        Target = (GameTarget)Enum.Parse(typeof(GameTarget), cfg.GetStringValue("Target"));
        StepLimit = int.Parse(cfg.GetStringValue("StepLimit"));
        TimeLimit = int.Parse(cfg.GetStringValue("TimeLimit"));
        int[] colors = Utils.ParseIntArray(cfg.GetStringValue("Colors").Split(','));
        Colors = new TBlockColor[colors.Length];
        for (int i = 0; i < colors.Length; i++)
        {
            Colors[i] = (TBlockColor)colors[i];
        }
        Seed = int.Parse(cfg.GetStringValue("Seed"));
        IsSpecialLayout = cfg.GetStringValue("IsSpecialLayout") == "1";
        StarScore = Utils.ParseIntArray(cfg.GetStringValue("StarScore").Split(','));
        Nut1Count = int.Parse(cfg.GetStringValue("Nut1Count"));
        Nut2Count = int.Parse(cfg.GetStringValue("Nut2Count"));
        CollectCount = Utils.ParseIntArray(cfg.GetStringValue("CollectCount").Split(','));
        int[] collectColors = Utils.ParseIntArray(cfg.GetStringValue("CollectColors").Split(','));
        int[] collectSpecial = Utils.ParseIntArray(cfg.GetStringValue("CollectSpecial").Split(','));
        for (int i = 0; i < 3; i++)
        {
            CollectColors[i] = (TBlockColor)collectColors[i];
            CollectSpecial[i] = (TSpecialBlock)collectSpecial[i];
        }
        CountDown = int.Parse(cfg.GetStringValue("CountDown"));
        IsStoryStage = int.Parse(cfg.GetStringValue("IsStoryStage"));
        NotUnlockStoryFlag = int.Parse(cfg.GetStringValue("NotUnlockStoryFlag"));
        NeedStarToUnlock = int.Parse(cfg.GetStringValue("NeedStarToUnlock"));
        NeedCoinsToUnlock = int.Parse(cfg.GetStringValue("NeedCoinsToUnlock"));

        // FTUE=0:Name,2:Name
        FTUEMap.Clear();
        string ftue = cfg.GetStringValue("FTUE");
        if (ftue != string.Empty)
        {
            foreach (string step in ftue.Split(','))
            {
                string[] kv = step.Split(':');
                FTUEMap[int.Parse(kv[0])] = kv[1];
            }
        }

        // Dialog=StageStart,1,BackPic,0;StageEnd,2,BackPic,1 (trigger, group, background, need 3 stars)
        Dialogs.Clear();
        string dialog = cfg.GetStringValue("Dialog");
        if (dialog != string.Empty)
        {
            foreach (string e in dialog.Split(';'))
            {
                string[] f = e.Split(',');
                DialogEvent de = new DialogEvent();
                de.triggerPos = (DialogTriggerPos)Enum.Parse(typeof(DialogTriggerPos), f[0]);
                de.dialogGroupNum = int.Parse(f[1]);
                de.backPic = f[2];
                de.need3Star = f[3] == "1";
                Dialogs.Add(de);
            }
        }

        List<string[]> rows = new List<string[]>();
        while (cfg.GetStringValue("Row" + rows.Count) != string.Empty)
        {
            rows.Add(cfg.GetStringValue("Row" + rows.Count).Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
        }
        Height = rows.Count;
        Width = rows[0].Length;
        Grid = new GridFlag[Width, Height];
        GridData = new int[Width, Height];
        BlockColors = new TBlockColor[Width, Height];
        BlockSpecials = new TSpecialBlock[Width, Height];
        BlockCountDown = new int[Width, Height];
        for (int y = 0; y < Height; y++)
        {
            for (int x = 0; x < Width; x++)
            {
                int[] cell = Utils.ParseIntArray(rows[y][x].Split(','));
                Grid[x, y] = (GridFlag)cell[0];
                GridData[x, y] = cell[1];
                BlockColors[x, y] = (TBlockColor)cell[2];
                BlockSpecials[x, y] = (TSpecialBlock)cell[3];
                if (BlockSpecials[x, y] == TSpecialBlock.ESpecial_NormalCountDown)
                {
                    BlockCountDown[x, y] = CountDown;
                }
            }
        }
    }

    /// <summary>
    /// A copy with its own grid and counters, for playing.
    /// </summary>
    public StageData Clone()
    {
        StageData sd = (StageData)MemberwiseClone();
        sd.StarScore = (int[])StarScore.Clone();
        sd.CollectCount = (int[])CollectCount.Clone();
        sd.CollectColors = (TBlockColor[])CollectColors.Clone();
        sd.CollectSpecial = (TSpecialBlock[])CollectSpecial.Clone();
        sd.DisplayCollectCount = (int[])DisplayCollectCount.Clone();
        sd.FTUEMap = new Dictionary<int, string>(FTUEMap);
        sd.Dialogs = new List<DialogEvent>(Dialogs);
        sd.Grid = (GridFlag[,])Grid.Clone();
        sd.GridData = (int[,])GridData.Clone();
        sd.BlockColors = (TBlockColor[,])BlockColors.Clone();
        sd.BlockSpecials = (TSpecialBlock[,])BlockSpecials.Clone();
        sd.BlockCountDown = (int[,])BlockCountDown.Clone();
        return sd;
    }

    public int ColorCount
    {
        get { return Colors.Length; }
    }

    public TBlockColor GetColor(int i)
    {
        return Colors[i];
    }

    public bool IsPassed()
    {
        return GlobalVars.StageStarArray[StageNum - 1] > 0;
    }

    public List<Position> FindGridWith(GridFlag flag, int data)
    {
        List<Position> list = new List<Position>();
        for (int x = 0; x < Width; x++)
        {
            for (int y = 0; y < Height; y++)
            {
                if ((Grid[x, y] & flag) != 0 && GridData[x, y] == data)
                {
                    list.Add(new Position(x, y));
                }
            }
        }
        return list;
    }

    private int CountGrid(GridFlag flag)
    {
        int n = 0;
        for (int x = 0; x < Width; x++)
        {
            for (int y = 0; y < Height; y++)
            {
                if ((Grid[x, y] & flag) != 0)
                {
                    n++;
                }
            }
        }
        return n;
    }

    public int GetJellyCount()
    {
        return CountGrid(GridFlag.Jelly | GridFlag.JellyDouble);
    }

    public int GetSingleJellyCount()
    {
        return CountGrid(GridFlag.Jelly);
    }

    public int GetDoubleJellyCount()
    {
        return CountGrid(GridFlag.JellyDouble);
    }

    public int ChocolateCount
    {
        get { return CountGrid(GridFlag.Chocolate); }
    }

    /// <summary>
    /// Hits left on the chocolate: a black double one takes two.
    /// </summary>
    public float ChocolateWeight
    {
        get { return ChocolateCount + FindGridWith(GridFlag.Chocolate, 11).Count; }
    }

    /// <summary>
    /// Jelly layers left (a double jelly counts two) on the cells with the cover named, or on
    /// open cells for cover 0.
    /// </summary>
    private float JellyLayers(GridFlag cover)
    {
        float n = 0;
        for (int x = 0; x < Width; x++)
        {
            for (int y = 0; y < Height; y++)
            {
                GridFlag covers = Grid[x, y] & (GridFlag.Stone | GridFlag.Cage | GridFlag.Chocolate);
                if (cover == 0 ? covers != 0 : (covers & cover) == 0)
                {
                    continue;
                }
                if ((Grid[x, y] & GridFlag.Jelly) != 0)
                {
                    n += 1;
                }
                else if ((Grid[x, y] & GridFlag.JellyDouble) != 0)
                {
                    n += 2;
                }
            }
        }
        return n;
    }

    public float JellyWeight
    {
        get { return JellyLayers(0); }
    }

    public float JellyStoneLayerWeight
    {
        get { return JellyLayers(GridFlag.Stone); }
    }

    public float JellyCageWeight
    {
        get { return JellyLayers(GridFlag.Cage); }
    }

    public float JellyChocolateWeight
    {
        get { return JellyLayers(GridFlag.Chocolate); }
    }

    public int GetSpecialBlockCount(TSpecialBlock special)
    {
        int n = 0;
        for (int x = 0; x < Width; x++)
        {
            for (int y = 0; y < Height; y++)
            {
                if (BlockColors[x, y] != TBlockColor.EColor_None && BlockSpecials[x, y] == special)
                {
                    n++;
                }
            }
        }
        return n;
    }
}
