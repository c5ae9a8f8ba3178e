/*
 * Plays real stages through Play's text commands and checks the board, the windows and the saved
 * progress afterwards. Start clears the game's static singletons and flags by reflection, so each
 * test begins like a new process. PlayStage1 and PlayStage walk from there into a running stage;
 * PlayStage also opens every earlier stage and fixes the board's seed. During play the helpers
 * read and write GameLogic's board through Board: Near, Line and FindSwap model the hexagonal
 * neighbours and the three-in-a-line rule to pick a swap, and tests edit colours, specials and
 * flags before Drag turns the two cells into a screen drag.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using KiiCorp.Cloud.Storage;
using UnityEngine;
using Xunit;

public class GameTests
{
	// A fresh process of the player, signed in and on the map
	static Play Start()
	{
		// Each listed type is cleared through its static Singleton or Instance property when it
		// has one, else through the field of that name; a type with neither leaves field null and
		// throws here, so any type added to the list needs one of the four.
		foreach (Type type in new[] { typeof(TextTable), typeof(PlayerLvlDataManager), typeof(NotificationManager), typeof(SkillManager), typeof(SocialManager), typeof(CloudStore) })
		{
			PropertyInfo property = type.GetProperty("Singleton") ?? type.GetProperty("Instance");
			FieldInfo field = type.GetField("Singleton") ?? type.GetField("Instance");
			if (property != null) property.SetValue(null, null);
			else field.SetValue(null, null);
		}
		// Private statics that the next Play would otherwise find already set by an earlier test:
		// SaveDataInJson's m_instance, FacebookPlatform's m_isinit and FB's s_userId. KiiUser is
		// logged out for the same reason.
		typeof(SaveDataInJson).GetField("m_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		typeof(FacebookPlatform).GetField("m_isinit", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
		typeof(FB).GetField("s_userId", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		KiiUser.LogOut();
		// The flow goes back to the login screen and the map's static flags are cleared, so no
		// earlier test's win or pending play carries into this one; the heart time is put back to
		// the Unix epoch.
		GlobalVars.CurAppFlow = TAppFlow.LoginScreen;
		GlobalVars.m_isWinNewLevel = false;
		GlobalVars.GetHeartTime = new DateTime(1970, 1, 1);
		MapController.m_isPressPlay = false;
		MapController.m_headNeedMove = false;
		MapController.m_newStageNumber = -1;
		Play play = new Play();
		return play;
	}

	// Stage 1 from the map, played past its target popup and tutorial
	static Play PlayStage1()
	{
		Play play = Start();
		// The 6 s wait after OnPlayClicked covers the target popup and the tutorial; the assertion
		// stops the test at once if the stage never reached play.
		play.Run("click PlayBtn", "wait 3", "click Stage1", "wait 1", "press UIStageInfo.OnPlayClicked", "wait 6");
		Assert.Equal(GameState.PlayingUpdate, GameLogic.Singleton.GetGameFlow());
		return play;
	}

	// A later stage from the map, every stage before it passed with three stars; before runs in its stage info
	static Play PlayStage(int stage, Action<Play> before = null)
	{
		Play play = Start();
		// Every stage up to the given one is opened and the map head is put on it. Indexes 0 to
		// stage − 2 each get three stars and 50000 points; stage 5, for example, fills indexes 0
		// to 3.
		GlobalVars.AvailabeStageCount = stage;
		GlobalVars.HeadStagePos = stage;
		for (int i = 0; i < stage - 1; i++)
		{
			GlobalVars.StageStarArray[i] = 3;
			GlobalVars.StageScoreArray[i] = 50000;
		}
		play.Run("click PlayBtn", "wait 3", "click Stage" + stage, "wait 1");
		// A stage without a seed of its own gets a new board each time: the test's is fixed
		GlobalVars.CurStageData.Seed = GlobalVars.CurStageData.Seed != 0 ? GlobalVars.CurStageData.Seed : stage;
		// before runs with the stage info open and before OnPlayClicked, so whatever it changes
		// (boosters picked, skills, quests, tactic) is in place when the stage starts.
		if (before != null)
		{
			before(play);
		}
		// A tap on Background closes the target popup early, and a tutorial dialog, when the stage
		// shows one, is skipped; then, as in PlayStage1, the stage must be in play.
		play.Run("press UIStageInfo.OnPlayClicked", "wait 1", "click Background", "wait 1");
		if (UIWindowManager.Singleton.GetUIWindow<UIDialog>().Visible)
		{
			play.Run("press UIDialog.onClickSkip", "wait 2");
		}
		Assert.Equal(GameState.PlayingUpdate, GameLogic.Singleton.GetGameFlow());
		return play;
	}

	// The cells of a line the next drag makes, after that drag
	static List<Position> MoveLine(Play play, Action<List<Position>, int[]> seed, Func<TBlockColor, bool> colour = null)
	{
		List<Position> line;
		// The colour filter is applied to the line's colour. seed then gets the line and the swap
		// as x1, y1, x2, y2 so it can edit the board before the drag, and its edits must leave
		// that swap still making a line. The positions returned are where the line was; after the
		// 2 s wait those cells hold whatever fell in.
		int[] s = FindSwap(true, colour ?? (c => true), out line);
		seed(line, s);
		play.Run(Drag(s[0], s[1], s[2], s[3]), "wait 2");
		return line;
	}

	static StageData Board
	{
		get { return GameLogic.Singleton.PlayingStageData; }
	}

	internal static string Drag(int x1, int y1, int x2, int y2)
	{
		Vector3 a = GameLogic.Singleton.GetCellScreenPos(x1, y1);
		Vector3 b = GameLogic.Singleton.GetCellScreenPos(x2, y2);
		// InvariantCulture keeps decimal points in the numbers even after a test has switched the
		// current culture to de-DE.
		return string.Format(System.Globalization.CultureInfo.InvariantCulture, "drag {0} {1} {2} {3}", a.x, a.y, b.x, b.y);
	}

	// The neighbour of a cell on the hexagonal board (odd columns sit half a cell lower)
	static bool Near(int x, int y, int dir, out int nx, out int ny)
	{
		bool odd = (x % 2) == 1;
		int[] dx = { 0, 1, 1, 0, -1, -1 };
		nx = x + dx[dir];
		// Direction 0 is straight up (y − 1) and 3 straight down; 1 and 5 are the upper neighbours
		// to the right and left, 2 and 4 the lower ones, and their row depends on the column's
		// parity. From even column 2, direction 1 gives (3, y − 1); from odd column 3 it gives (4,
		// y).
		ny = dir == 0 ? y - 1 : dir == 3 ? y + 1 : (dir == 1 || dir == 5) ? (odd ? y : y - 1) : (odd ? y + 1 : y);
		// Returns false when the neighbour lies off the board; nx and ny are set even then.
		return nx >= 0 && nx < Board.Width && ny >= 0 && ny < Board.Height;
	}

	// The cells of the line of 3+ through (x, y), if any
	static List<Position> Line(int x, int y)
	{
		TBlockColor c = Board.BlockColors[x, y];
		// d from 0 to 2 picks the three axes; each is walked both ways, d and its opposite d + 3,
		// so the run covers the whole line through (x, y) on that axis.
		for (int d = 0; d < 3; d++)
		{
			List<Position> run = new List<Position> { new Position(x, y) };
			foreach (int dir in new[] { d, d + 3 })
			{
				int cx = x, cy = y, nx, ny;
				// A walk stops at another colour or at a cell under stone, chocolate or iron, so a
				// block under one of those never joins a run.
				while (Near(cx, cy, dir, out nx, out ny) && Board.BlockColors[nx, ny] == c && (Board.Grid[nx, ny] & (GridFlag.Stone | GridFlag.Chocolate | GridFlag.Iron)) == 0)
				{
					run.Add(new Position(nx, ny));
					cx = nx;
					cy = ny;
				}
			}
			// Only the first axis with 3 or more cells counts, and only for colours from
			// EColor_Purple to EColor_Cyan in the enum's order. The list starts at (x, y), then
			// holds the cells one way, then the other, so line[1] is a neighbour of the starting
			// cell.
			if (run.Count >= 3 && c >= TBlockColor.EColor_Purple && c <= TBlockColor.EColor_Cyan)
			{
				return run;
			}
		}
		return null;
	}

	static void Swap(int ax, int ay, int bx, int by)
	{
		// Only colours are exchanged; specials and grid flags stay in their cells.
		TBlockColor c = Board.BlockColors[ax, ay];
		Board.BlockColors[ax, ay] = Board.BlockColors[bx, by];
		Board.BlockColors[bx, by] = c;
	}

	// A swap that lines up three, and the line it makes; wantLine false finds a swap that makes none
	internal static int[] FindSwap(bool wantLine, out List<Position> line)
	{
		return FindSwap(wantLine, (List<Position> l) => true, out line);
	}

	static int[] FindSwap(bool wantLine, Func<TBlockColor, bool> colour, out List<Position> line)
	{
		// line[1] gives the colour because line[0] is a swapped cell, which holds the other colour
		// again once FindSwap swaps back. The run cannot reach the other swapped cell, since that
		// one holds a different colour, so line[1] keeps the line's colour on the current board.
		return FindSwap(wantLine, l => colour(Board.BlockColors[l[1].x, l[1].y]), out line);
	}

	static int[] FindSwap(bool wantLine, Func<List<Position>, bool> fits, out List<Position> line)
	{
		for (int x = 0; x < Board.Width; x++)
		{
			for (int y = 0; y < Board.Height; y++)
			{
				// Only directions 1 to 3 are tried; directions 0, 4 and 5 give the same pairs seen
				// from the other cell, which the scan also visits.
				for (int d = 1; d <= 3; d++)
				{
					int nx, ny;
					// Neighbours of the same colour are skipped, because swapping them changes
					// nothing.
					if (!Near(x, y, d, out nx, out ny) || Board.BlockColors[x, y] == Board.BlockColors[nx, ny]) continue;
					Swap(x, y, nx, ny);
					// The board is swapped only to test for a line and is swapped back at once, so
					// a found swap leaves it as it was; a line through either moved cell counts.
					line = Line(x, y) ?? Line(nx, ny);
					Swap(x, y, nx, ny);
					// With wantLine false the first pair that makes no line is returned and fits
					// is never asked. When nothing matches, both line and the result are null.
					if ((line != null) == wantLine && (line == null || fits(line)))
					{
						return new[] { x, y, nx, ny };
					}
				}
			}
		}
		line = null;
		return null;
	}

	static void ClearFlag(GridFlag flag)
	{
		for (int x = 0; x < Board.Width; x++)
		{
			for (int y = 0; y < Board.Height; y++)
			{
				Board.Grid[x, y] &= ~flag;
			}
		}
	}

	[Fact]
	public void AMoveStageIsWonByDragsAndTheNextStageOpens()
	{
		using (Play play = PlayStage1())
		{
			// Jelly left only under the line the next drag makes
			List<Position> line;
			int[] s = FindSwap(true, out line);
			// Plain jelly goes down only after all old jelly is cleared, so a single jelly layer
			// under the line is all the stage has left.
			ClearFlag(GridFlag.Jelly | GridFlag.JellyDouble);
			foreach (Position p in line)
			{
				Board.Grid[p.x, p.y] |= GridFlag.Jelly;
			}
			string before = play.Run("show");
			// 25 moves at the start; after one drag that made a line, 24 moves and a score above
			// 0.
			Assert.Contains("StepDrawer: \"25\"", before);
			string after = play.Run(Drag(s[0], s[1], s[2], s[3]), "wait 1", "show");
			Assert.Contains("StepDrawer: \"24\"", after);
			Assert.DoesNotContain("ScoreDrawer: \"0\"", after);
			// More lines until the score reaches the first star
			for (int i = 0; i < 20 && !UIWindowManager.Singleton.GetUIWindow<UIGameEnd>().Visible; i++)
			{
				// A drag is sent only while the game is in PlayingUpdate; otherwise the round just
				// waits 2 s for the board to settle or the end screen to open.
				if (GameLogic.Singleton.GetGameFlow() == GameState.PlayingUpdate)
				{
					s = FindSwap(true, out line);
					play.Run(Drag(s[0], s[1], s[2], s[3]));
				}
				play.Run("wait 2");
			}
			// The screen text is the failure message of Assert.True, here and in later tests, so a
			// failing run shows what was on screen.
			string end = play.Run("wait 20", "show");
			Assert.True(UIWindowManager.Singleton.GetUIWindow<UIGameEnd>().Visible, end);
			Assert.Contains("WinScore", end);
			string map = play.Run("click NextBtn", "wait 10", "click AreaBtn", "wait 5", "show");
			Assert.NotNull(GameObject.Find("Stage2"));
			Assert.True(GlobalVars.StageStarArray[0] > 0);
			Assert.True(GlobalVars.AvailabeStageCount >= 2);
		}
	}

	[Fact]
	public void ASwapWithoutALineSwapsBackAndCostsNoMove()
	{
		using (Play play = PlayStage1())
		{
			List<Position> line;
			// For a swap that makes no line, the first cell holds its old colour again after 1 s
			// and the move count is still 25.
			int[] s = FindSwap(false, out line);
			TBlockColor a = Board.BlockColors[s[0], s[1]];
			string after = play.Run(Drag(s[0], s[1], s[2], s[3]), "wait 1", "show");
			Assert.Equal(a, Board.BlockColors[s[0], s[1]]);
			Assert.Contains("StepDrawer: \"25\"", after);
		}
	}

	[Fact]
	public void AStageLostOnMovesContinuesWithFiveMovesThenFailsToRetry()
	{
		using (Play play = PlayStage1())
		{
			// A step limit of 1 makes the next drag the last move, so the end screen offers a
			// continue.
			Board.StepLimit = 1;
			List<Position> line;
			int[] s = FindSwap(true, out line);
			string lost = play.Run(Drag(s[0], s[1], s[2], s[3]), "wait 5", "show");
			Assert.True(UIWindowManager.Singleton.GetUIWindow<UIGameEnd>().Visible, lost);
			Assert.Contains("ContinueBtn", lost);
			// Bought with coins, then used at once
			string more = play.Run("click ContinueBtn", "wait 1", "click BuyBtn", "wait 3", "show");
			// The continue gives exactly 5 moves. StepLimit is then set to 1 again so that the
			// next drag ends the stage a second time.
			Assert.True(5 == Board.StepLimit, more);
			Assert.Contains("StepDrawer: \"5\"", more);
			Board.StepLimit = 1;
			s = FindSwap(true, out line);
			play.Run(Drag(s[0], s[1], s[2], s[3]), "wait 5");
			// The fail count of stage 1 is read before giving up and must be one higher after
			// GiveUpBtn; either of two retry windows may open.
			int fails = StageData.GetFailCount(1);
			string retry = play.Run("click GiveUpBtn", "wait 3", "show");
			Assert.Equal(fails + 1, StageData.GetFailCount(1));
			Assert.True(UIWindowManager.Singleton.GetUIWindow<UIRetry>().Visible || UIWindowManager.Singleton.GetUIWindow<UIFailedFTUE>().Visible, retry);
		}
	}

	[Fact]
	public void TheTargetPopupTapStartsEarlyAndQuitEndsTheStageMidway()
	{
		using (Play play = Start())
		{
			// Only 1 s after OnPlayClicked the target popup is still up and the flow is Prepare. A
			// tap on Background moves it to PlayingUpdate within 0.5 s, well before PlayStage1's 6
			// s wait.
			string popup = play.Run("click PlayBtn", "wait 3", "click Stage1", "wait 1", "press UIStageInfo.OnPlayClicked", "wait 1", "show");
			Assert.Contains("[UIStageTarget]", popup);
			Assert.Equal(GameState.Prepare, GameLogic.Singleton.GetGameFlow());
			play.Run("click Background", "wait 0.5");
			Assert.Equal(GameState.PlayingUpdate, GameLogic.Singleton.GetGameFlow());
			string quit = play.Run("click QuitBtn", "wait 1", "show");
			Assert.True(UIWindowManager.Singleton.GetUIWindow<UIGameEnd>().Visible, quit);
			// GiveUpBtn on the quit screen ends the stage in GameOver.
			play.Run("click GiveUpBtn", "wait 3");
			Assert.Equal(GameState.GameOver, GameLogic.Singleton.GetGameFlow());
			// The newest stage left unwon: the map plays no area opening
			Assert.DoesNotContain("[AreaAnchor]", play.Run("click RetryCloseBtn", "wait 10", "show"));
		}
	}

	[Fact]
	public void JellyFruitAndCollectGoalsAreMetOnTheirStages()
	{
		// Jelly left only under the next line
		using (Play play = PlayStage(5))
		{
			// Cages are cleared along with the jelly, so no cage sits under the line, and this
			// single move must clear the last jelly of stage 5.
			MoveLine(play, (line, s) => { ClearFlag(GridFlag.Jelly | GridFlag.JellyDouble | GridFlag.Cage); foreach (Position p in line) Board.Grid[p.x, p.y] |= GridFlag.Jelly; });
			Assert.Equal(0, Board.GetJellyCount());
			Assert.True(GameLogic.Singleton.IsLevelFinish(false));
		}
		// Both fruits brought onto the exits of the bottom row
		using (Play play = PlayStage(3))
		{
			Assert.False(GameLogic.Singleton.IsLevelFinish(false));
			MoveLine(play, (line, s) =>
			{
				// The nuts go on row 8 in the first two columns the line does not touch. A line in
				// columns 0 and 1, for example, puts EColor_Nut1 at (2, 8) and EColor_Nut2 at (3,
				// 8).
				int x = 0;
				foreach (TBlockColor nut in new[] { TBlockColor.EColor_Nut1, TBlockColor.EColor_Nut2 })
				{
					while (line.Exists(p => p.x == x)) x++;
					Board.BlockColors[x, 8] = nut;
					x++;
				}
			});
			string screen = play.Run("show");
			Assert.True(Board.Nut1Count >= 1);
			Assert.True(Board.Nut2Count >= 1);
			Assert.True(GameLogic.Singleton.IsLevelFinish(false), screen);
		}
		// The named colours collected: one line short of the count
		using (Play play = PlayStage(4))
		{
			StageData cd = GlobalVars.CurStageData;
			// The filter lets only a line of one of the two collect colours be chosen. slot is the
			// index of that colour: the other colour's count is set to its full target and this
			// one to 3 short, so a target of 20 starts at 17, and the three cleared blocks make 17
			// + 3 = 20.
			MoveLine(play, (line, s) =>
			{
				int slot = cd.CollectColors[0] == Board.BlockColors[line[1].x, line[1].y] ? 0 : 1;
				Board.CollectCount[1 - slot] = cd.CollectCount[1 - slot];
				Board.CollectCount[slot] = cd.CollectCount[slot] - 3;
			}, c => c == cd.CollectColors[0] || c == cd.CollectColors[1]);
			// The failure message lists the counts reached, the targets and the colours.
			Assert.True(GameLogic.Singleton.IsLevelFinish(false), string.Join(",", Board.CollectCount) + " of " + string.Join(",", cd.CollectCount) + " " + string.Join(",", cd.CollectColors));
		}
	}

	static int Stripes()
	{
		return GameLogic.Singleton.GetSpecialBlockCount(TSpecialBlock.ESpecial_StripeDir0) + GameLogic.Singleton.GetSpecialBlockCount(TSpecialBlock.ESpecial_StripeDir1)
			+ GameLogic.Singleton.GetSpecialBlockCount(TSpecialBlock.ESpecial_StripeDir2);
	}

	[Fact]
	public void FourInALineMakeAStripe()
	{
		using (Play play = PlayStage1())
		{
			int before = Stripes();
			MoveLine(play, (line, s) =>
			{
				// One more block of the colour beyond an end of the line makes it four
				TBlockColor c = Board.BlockColors[line[1].x, line[1].y];
				// Each neighbour of each line cell, other than the line cells and the two swapped
				// cells, is painted in the line's colour in turn. The swap is made, the line
				// through line[0] measured and the swap undone; the first paint that gives exactly
				// four is kept, and any other has its old colour put back.
				foreach (Position p in line)
				{
					for (int d = 0; d < 6; d++)
					{
						int nx, ny;
						if (!Near(p.x, p.y, d, out nx, out ny) || line.Exists(q => q.x == nx && q.y == ny) || (nx == s[0] && ny == s[1]) || (nx == s[2] && ny == s[3]))
						{
							continue;
						}
						TBlockColor old = Board.BlockColors[nx, ny];
						Board.BlockColors[nx, ny] = c;
						Swap(s[0], s[1], s[2], s[3]);
						List<Position> four = Line(line[0].x, line[0].y);
						Swap(s[0], s[1], s[2], s[3]);
						if (four != null && four.Count == 4)
						{
							return;
						}
						Board.BlockColors[nx, ny] = old;
					}
				}
			});
			Assert.True(Stripes() > before, play.Run("show"));
		}
	}

	[Fact]
	public void ALineLowersDoubleJellyAndOpensACage()
	{
		using (Play play = PlayStage1())
		{
			List<Position> cleared = MoveLine(play, (line, s) =>
			{
				ClearFlag(GridFlag.Jelly | GridFlag.JellyDouble);
				// Two cells are prepared: double jelly under line[1] and a cage on line[2]. One
				// clear must lower the double jelly to plain jelly and remove the cage.
				Board.Grid[line[1].x, line[1].y] |= GridFlag.JellyDouble;
				Board.Grid[line[2].x, line[2].y] |= GridFlag.Cage;
			});
			Assert.Equal(GridFlag.Jelly, Board.Grid[cleared[1].x, cleared[1].y] & (GridFlag.Jelly | GridFlag.JellyDouble));
			Assert.Equal((GridFlag)0, Board.Grid[cleared[2].x, cleared[2].y] & GridFlag.Cage);
		}
	}

	[Fact]
	public void ClearedCellsAreFilledByFallingAndNewBlocks()
	{
		using (Play play = PlayStage1())
		{
			// An empty seed makes an ordinary move. Afterwards no cell may be EColor_None, and one
			// move is spent: 25 − 1 = 24.
			MoveLine(play, (line, s) => { });
			for (int x = 0; x < Board.Width; x++)
			{
				for (int y = 0; y < Board.Height; y++)
				{
					Assert.NotEqual(TBlockColor.EColor_None, Board.BlockColors[x, y]);
				}
			}
			Assert.Equal(24, Board.StepLimit);
		}
	}

	[Fact]
	public void AHammerBoughtInPlayClearsTheTappedCell()
	{
		using (Play play = PlayStage(8))
		{
			int gold = DataManager.Instance.Gold;
			// The first UseItem2Btn and BuyBtn buy the hammer with gold; the second press must
			// open UIPurchaseTarget, which waits for a cell.
			string target = play.Run("click UseItem2Btn", "wait 1", "click BuyBtn", "wait 3", "click UseItem2Btn", "wait 1", "show");
			Assert.True(UIWindowManager.Singleton.GetUIWindow<UIPurchaseTarget>().Visible, target);
			Assert.True(DataManager.Instance.Gold < gold);
			int x = 4, y = 4;
			// Chocolate, cage and stone are removed from (4, 4), so the tap hits a plain block;
			// the score rising shows the block was cleared.
			Board.Grid[x, y] &= ~(GridFlag.Chocolate | GridFlag.Cage | GridFlag.Stone);
			int score = GameLogic.Singleton.GetScore();
			Vector3 p = GameLogic.Singleton.GetCellScreenPos(x, y);
			string hit = play.Run(string.Format(System.Globalization.CultureInfo.InvariantCulture, "tap {0} {1}", p.x, p.y), "wait 3", "show");
			Assert.False(UIWindowManager.Singleton.GetUIWindow<UIPurchaseTarget>().Visible, hit);
			Assert.True(GameLogic.Singleton.GetScore() > score, hit);
		}
	}

	[Fact]
	public void ChocolateSpreadsAfterAMoveClearingNoneAndClearingItMeetsItsGoal()
	{
		using (Play play = PlayStage(8))
		{
			// The item this stage gives stops the clock until it is taken
			Assert.Equal(0f, Time.timeScale);
			play.Run("click UnlockItemOkBtn", "wait 1");
			Assert.Equal(1f, Time.timeScale);
			// A line in the top rows, far from the chocolate of the bottom rows
			List<Position> line;
			// The line lies only in rows 0 to 2, so no chocolate is cleared and the spread must
			// add exactly one piece.
			int[] s = FindSwap(true, l => l.TrueForAll(p => p.y <= 2), out line);
			int before = Board.ChocolateCount;
			play.Run(Drag(s[0], s[1], s[2], s[3]), "wait 2");
			Assert.Equal(before + 1, Board.ChocolateCount);
			// All chocolate gone but one piece next to the next line
			Position choco = new Position();
			// The predicate runs on each candidate line until one passes, and NextTo's out
			// parameter sets choco, so choco ends up holding the chocolate beside the chosen line,
			// found before all chocolate is cleared. Line never counts chocolate cells, so that
			// piece lies next to the line rather than in it.
			s = FindSwap(true, l => l.Exists(p => NextTo(p, GridFlag.Chocolate, out choco)), out line);
			ClearFlag(GridFlag.Chocolate);
			// With only that piece left, the line clears it, the count falls to 0 and the
			// chocolate goal is met.
			Board.Grid[choco.x, choco.y] |= GridFlag.Chocolate;
			play.Run(Drag(s[0], s[1], s[2], s[3]), "wait 2");
			Assert.Equal(0, Board.ChocolateCount);
			Assert.True(GameLogic.Singleton.IsLevelFinish(false));
		}
	}

	// A neighbour of p with the flag
	static bool NextTo(Position p, GridFlag flag, out Position cell)
	{
		// The first of the six directions whose cell has the flag wins; with none, cell is a new
		// default Position.
		for (int d = 0; d < 6; d++)
		{
			int nx, ny;
			if (Near(p.x, p.y, d, out nx, out ny) && (Board.Grid[nx, ny] & flag) != 0)
			{
				cell = new Position(nx, ny);
				return true;
			}
		}
		cell = new Position();
		return false;
	}

	[Fact]
	public void ATimedStageEndsOnTimeAndTheTimeStopperHoldsTheClock()
	{
		using (Play play = PlayStage(6))
		{
			// The stage's gift, a time stopper, used at once
			play.Run("click UnlockItemOkBtn", "wait 1");
			// The remaining time is read once the gift is taken; after the stopper is used, the
			// same value must stand 5 s later.
			float time = GameLogic.Singleton.GetTimeRemain();
			play.Run("click UseItem3Btn", "wait 1", "click UseItemBtn", "wait 5");
			Assert.Equal(time, GameLogic.Singleton.GetTimeRemain());
			// 70 s of frames run the timer out: the clock shows 0, and the end screen offers the
			// extra-time item.
			string end = play.Run("wait 70", "show");
			Assert.Contains("SecNumber: \"0\"", end);
			Assert.True(UIWindowManager.Singleton.GetUIWindow<UIGameEnd>().Visible, end);
			Assert.Contains("Item_AfterPlusTime", end);
		}
	}

	// A line on a board of stripes, which clears most of the board
	static void StripedMove(Play play)
	{
		MoveLine(play, (line, s) =>
		{
			foreach (Position p in AllCells())
			{
				// Every cell gets a stripe whose direction cycles with x + y: (4, 3) has 7 % 3 = 1
				// and gets ESpecial_StripeDir0 + 1, so most of the board goes with the next line.
				Board.BlockSpecials[p.x, p.y] = TSpecialBlock.ESpecial_StripeDir0 + (p.x + p.y) % 3;
			}
		});
	}

	[Fact]
	public void AScoreStageIsWonOnReachingItsScore()
	{
		using (Play play = PlayStage(2))
		{
			// At most 10 striped moves, stopping once the score reaches the first star score;
			// before each move, IsLevelFinish(true) must still be false.
			for (int i = 0; i < 10 && GameLogic.Singleton.GetScore() < GlobalVars.CurStageData.StarScore[0]; i++)
			{
				Assert.False(GameLogic.Singleton.IsLevelFinish(true));
				StripedMove(play);
			}
			// 20 s of frames let the end screen open; stage 2's entry, index 1 of StageStarArray,
			// must then hold stars.
			string end = play.Run("wait 20", "show");
			Assert.True(UIWindowManager.Singleton.GetUIWindow<UIGameEnd>().Visible, end);
			Assert.Contains("WinScore", end);
			Assert.True(GlobalVars.StageStarArray[1] > 0);
		}
	}

	// A board where no two neighbours along a line share a colour (four of the stage's colours, by the
	// column and the row counted along the slant), then the cells given in the fifth colour
	static void Paint(params int[] cells)
	{
		for (int x = 0; x < Board.Width; x++)
		{
			for (int y = 0; y < Board.Height; y++)
			{
				// (x − (x & 1)) / 2 is x halved downwards, and y minus it is the row along the
				// slant. The index (x + 2 · that row) mod 4 never differs by a multiple of 4
				// between neighbours: (4, 3) gives 4 + 2 · 1 = 6, so Colors[2], and its neighbour
				// (3, 3) gives 3 + 2 · 2 = 7, so Colors[3].
				Board.BlockColors[x, y] = Board.Colors[((x + 2 * (y - (x - (x & 1)) / 2)) % 4 + 4) % 4];
				Board.BlockSpecials[x, y] = TSpecialBlock.ESpecial_Normal;
			}
		}
		for (int i = 0; i < cells.Length; i += 2)
		{
			// Cells come as x, y pairs and take Colors[4], the one colour the pattern never uses,
			// so only they can form a line.
			Board.BlockColors[cells[i], cells[i + 1]] = Board.Colors[4];
		}
	}

	static Position Find(TSpecialBlock special)
	{
		for (int x = 0; x < Board.Width; x++)
		{
			for (int y = 0; y < Board.Height; y++)
			{
				if (Board.BlockSpecials[x, y] == special)
				{
					return new Position(x, y);
				}
			}
		}
		return new Position(-1, -1);
	}

	[Fact]
	public void FiveInALineMakeAnEatAColorThatClearsTheColourItIsSwappedWith()
	{
		using (Play play = PlayStage1())
		{
			// Column 4 all of one colour but (4,3), which the block at (3,3) replaces
			Paint(4, 1, 4, 2, 4, 4, 4, 5, 3, 3);
			play.Run(Drag(3, 3, 4, 3), "wait 2");
			Assert.Equal(1, GameLogic.Singleton.GetSpecialBlockCount(TSpecialBlock.ESpecial_EatAColor));
			// Swapped with a neighbour: jelly only under the blocks of the neighbour's colour goes
			Position e = Find(TSpecialBlock.ESpecial_EatAColor);
			int nx = 0, ny = 0;
			// The loop has an empty body: it stops at the first direction whose neighbour is on
			// the board and a normal block, leaving nx, ny on that neighbour.
			for (int d = 0; d < 6 && !(Near(e.x, e.y, d, out nx, out ny) && Board.BlockSpecials[nx, ny] == TSpecialBlock.ESpecial_Normal); d++)
			{
			}
			TBlockColor c = Board.BlockColors[nx, ny];
			ClearFlag(GridFlag.Jelly | GridFlag.JellyDouble);
			for (int x = 0; x < Board.Width; x++)
			{
				for (int y = 0; y < Board.Height; y++)
				{
					// Jelly goes under every other block of that colour, at least 5 of them, but
					// not under the swap partner itself; swapping the eat-a-colour block with the
					// partner must clear them all.
					if (Board.BlockColors[x, y] == c && (x != nx || y != ny))
					{
						Board.Grid[x, y] |= GridFlag.Jelly;
					}
				}
			}
			Assert.True(Board.GetJellyCount() >= 5);
			play.Run(Drag(e.x, e.y, nx, ny), "wait 2");
			Assert.Equal(0, Board.GetJellyCount());
		}
	}

	[Fact]
	public void CrossingLinesMakeABombThatClearsItsNeighbours()
	{
		using (Play play = PlayStage1())
		{
			// A column and a slant line cross at (4,3), which the block at (3,3) fills
			Paint(4, 2, 4, 4, 3, 2, 5, 3, 3, 3);
			play.Run(Drag(3, 3, 4, 3), "wait 2");
			Assert.Equal(1, GameLogic.Singleton.GetSpecialBlockCount(TSpecialBlock.ESpecial_Bomb));
			// A bomb at (4,2) in the next line: jelly only on its other neighbours
			Paint(4, 2, 4, 4, 3, 3);
			// After the new paint the drag makes only the column line, with a bomb placed on (4,
			// 2). The five jelly cells are (4, 2)'s neighbours other than (4, 3), which the line
			// clears anyway.
			Board.BlockSpecials[4, 2] = TSpecialBlock.ESpecial_Bomb;
			ClearFlag(GridFlag.Jelly | GridFlag.JellyDouble);
			foreach (int[] p in new[] { new[] { 4, 1 }, new[] { 5, 1 }, new[] { 5, 2 }, new[] { 3, 2 }, new[] { 3, 1 } })
			{
				Board.Grid[p[0], p[1]] |= GridFlag.Jelly;
			}
			play.Run(Drag(3, 3, 4, 3), "wait 2");
			Assert.Equal(0, Board.GetJellyCount());
		}
	}

	[Fact]
	public void ResortBoughtInPlayShufflesTheBlocksButKeepsCantResortCells()
	{
		using (Play play = PlayStage(4))
		{
			// (4, 4) is marked CantResort and its colour kept. The board is copied, and its
			// colours are sorted into a string so that a shuffle which only moves colours compares
			// equal.
			Board.Grid[4, 4] |= GridFlag.CantResort;
			TBlockColor kept = Board.BlockColors[4, 4];
			TBlockColor[,] before = (TBlockColor[,])Board.BlockColors.Clone();
			string colours = string.Join(",", AllCells().Select(p => Board.BlockColors[p.x, p.y]).OrderBy(c => c));
			// The resort is bought with gold, then used through UseItemBtn. Afterwards the marked
			// cell keeps its colour, the same colours remain, more than 20 cells have changed and
			// the bought item is spent.
			string used = play.Run("click UseItem1Btn", "wait 1", "click BuyBtn", "wait 3", "click UseItem1Btn", "wait 1", "click UseItemBtn", "wait 1", "show");
			Assert.Equal(kept, Board.BlockColors[4, 4]);
			Assert.Equal(colours, string.Join(",", AllCells().Select(p => Board.BlockColors[p.x, p.y]).OrderBy(c => c)));
			int moved = 0;
			foreach (Position p in AllCells())
			{
				moved += before[p.x, p.y] != Board.BlockColors[p.x, p.y] ? 1 : 0;
			}
			Assert.True(moved > 20, used);
			Assert.Equal(0, DataManager.Instance.getItemNumber("Resort"));
		}
	}

	static IEnumerable<Position> AllCells()
	{
		for (int x = 0; x < Board.Width; x++)
		{
			for (int y = 0; y < Board.Height; y++)
			{
				yield return new Position(x, y);
			}
		}
	}

	[Fact]
	public void BoostersPickedInTheStageInfoActAtTheStart()
	{
		using (Play play = PlayStage(11, p =>
		{
			foreach (string id in new[] { "PlusStep_7", "AddEatColor", "ExtraScore" })
			{
				// One of each booster is given, and all three are picked in the stage info before
				// OnPlayClicked.
				DataManager.Instance.giveItemIns(id, 1);
			}
			p.Run("click Item0", "click Item1", "click Item2");
		}))
		{
			string start = play.Run("wait 3", "show");
			// The 37 moves include the bought extra moves; the eat-a-colour block must already be
			// placed at the start, and ExtraScore must be used up.
			Assert.Contains("StepDrawer: \"37\"", start);
			Assert.Equal(1, GameLogic.Singleton.GetSpecialBlockCount(TSpecialBlock.ESpecial_EatAColor));
			Assert.Equal(0, DataManager.Instance.getItemNumber("ExtraScore"));
			// Every score a fifth more: 24 a block, 48 a cover, 72 a special
			MoveLine(play, (line, s) => { });
			// 24, 48 and 72 are all multiples of 24, so any mix of them leaves a score divisible
			// by 24.
			Assert.Equal(0, GameLogic.Singleton.GetScore() % 24);
		}
	}

	[Fact]
	public void AnEquippedSkillFiresAtItsTriggerAndShowsItsEffect()
	{
		using (Play play = PlayStage(2, p =>
		{
			// FirstShot is raised to level 1 and put in the first slot before the stage starts, so
			// its effect window and block are there as play begins.
			SkillManager.GetSkill(SkillType.FirstShot).m_curLevel = 1;
			GlobalVars.m_Player.m_SkillSlot[0] = SkillType.FirstShot;
		}))
		{
			Assert.True(UIWindowManager.Singleton.GetUIWindow<UISkillEffect>().Visible);
			Assert.Equal(1, GameLogic.Singleton.GetSpecialBlockCount(TSpecialBlock.ESpecial_EatAColor));
			Assert.Contains("SkillIcon <Skill_FirstShot>", play.Run("show"));
		}
	}

	[Fact]
	public void TheColourDifficultyFollowsTheStageAndItsQuestsAreTracked()
	{
		using (Play play = PlayStage(2))
		{
			// The stage's tactic at its level; its score quest (2500) open
			Assert.NotNull(PlayerModel.mInstance.mCurrentTactic);
			// The difficulty and the colour-rate array are kept from before the moves, to compare
			// with after.
			DifficultyType start = DifficultyManager.mInstance.mDifficulty;
			int[] rates = PlayerModel.mInstance.mCurrentTactic.mColorRate;
			Assert.Contains("questTip1 <Quest_Star>", play.Run("show"));
			// The target far ahead of the moves spent: the colours get harder, the score quest is met
			for (int i = 0; i < 3 && DifficultyManager.mInstance.mDifficulty == start && GameLogic.Singleton.GetGameFlow() == GameState.PlayingUpdate; i++)
			{
				StripedMove(play);
			}
			// The loop above ran at most 3 striped moves, stopping once the difficulty changed or
			// play left PlayingUpdate.
			Assert.True(GameLogic.Singleton.GetScore() >= 2500);
			Assert.True(DifficultyManager.mInstance.mDifficulty < start, start + " -> " + DifficultyManager.mInstance.mDifficulty);
			// NotSame checks that the rate array was replaced, not edited in place.
			Assert.NotSame(rates, PlayerModel.mInstance.mCurrentTactic.mColorRate);
			// CheckList[0] is the score quest; state 1 and the StarON icon show it met.
			Assert.Equal(1, GameQuestHandler.Instance.CheckList[0].m_state);
			Assert.Contains("questTip1 <Quest_StarON>", play.Run("show"));
		}
	}

	static LevelQuest Quest(LevelQuestTargetType target)
	{
		// A quest limited to 10 moves; the two built for the quest test differ only in their
		// target.
		return new LevelQuest { m_condition = ConditionType.withInStep, m_conditionValue = 10, m_target = target, m_blockColor = CapsColor.Random, m_blockType = BlockType.nut, m_icon = "Quest_Eat", m_des = "Quest_Eat" };
	}

	[Fact]
	public void QuestsNotToEatOrUseWithinMovesStayOpenBeforeTheirLastMove()
	{
		using (Play play = PlayStage(2, p =>
		{
			LevelQuestDatas quests = ScriptableObject.CreateInstance<LevelQuestDatas>();
			// The group array is cloned and the whole asset replaced, so entry 1, which the stage
			// 2 test reads, changes without writing into the array of the loaded quest asset.
			quests.m_quests = (LevelQuestGroup[])DataManager.Instance.m_levelQuests.m_quests.Clone();
			quests.m_quests[1] = new LevelQuestGroup { m_quest = new[] { Quest(LevelQuestTargetType.notEat), Quest(LevelQuestTargetType.notUse) } };
			DataManager.Instance.m_levelQuests = quests;
		}))
		{
			// One move of the ten: neither quest is met or failed yet
			MoveLine(play, (line, s) => { });
			string screen = play.Run("show");
			Assert.Contains("questTip1 <Quest_Star>", screen);
			Assert.Contains("questTip2 <Quest_Star>", screen);
		}
	}

	[Fact]
	public void TheColourRangesMeetWhereTheTacticsSegmentsMeet()
	{
		using (Play play = PlayStage(2, p => PlayerModel.mInstance.ForceTactic("TestTactic7")))
		{
			// Half the moves spent ends the first segment (0 to 0.5); three quarters lie in the second
			DifficultyType start = DifficultyManager.mInstance.mDifficulty;
			// The ranges are read with 10 moves in the limit, then the difficulty is put back and
			// they are read again with 5; the two readings must match.
			Board.StepLimit = 10;
			PlayerModel.mInstance.RefreshD();
			string end = PlayerModel.mInstance.mCurrentTactic.GetDebugRange();
			DifficultyManager.mInstance.mDifficulty = start;
			Board.StepLimit = 5;
			PlayerModel.mInstance.RefreshD();
			Assert.Equal(end, PlayerModel.mInstance.mCurrentTactic.GetDebugRange());
		}
	}

	[Fact]
	public void UnderACommaLocaleTacticStatsAndPassTimesReadBack()
	{
		// A stage given up with half its moves spent keeps the tactic's rest rate for the next start
		using (Play play = PlayStage(2))
		{
			// de-DE from here on: the move, the give-up that stores the rate and the restart that
			// reads it all run with a comma as the decimal mark.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			MoveLine(play, (line, s) => { });
			Board.StepLimit = 10;
			play.Run("click QuitBtn", "wait 1", "click GiveUpBtn", "wait 3");
			// The tactic number is what follows the 10-character prefix of lastTactic;
			// TestTactic7, for example, gives 7.
			int tactic = int.Parse(PlayerModel.mInstance.lastTactic.Substring(10));
			float rate = PlayerModel.mInstance.GetTacticRestRate(tactic);
			// The rate must have a fraction, checked with % 1, so a decimal comma written and read
			// back wrongly would show after the restart.
			Assert.NotEqual(0, rate % 1);
			play.Restart();
			Assert.Equal(rate, PlayerModel.mInstance.GetTacticRestRate(tactic));
		}
		// The last pass saved in an earlier session; the stage is won
		using (Play play = PlayStage(2))
		{
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			// The time is written in the invariant format while de-DE is current, so the win has
			// to read a date saved under another culture.
			PlayerPrefs.SetString("LastPassStageTime", new DateTime(2020, 1, 31).ToString(CultureInfo.InvariantCulture));
			for (int i = 0; i < 10 && GameLogic.Singleton.GetScore() < GlobalVars.CurStageData.StarScore[0]; i++)
			{
				StripedMove(play);
			}
			string end = play.Run("wait 20", "show");
			Assert.Contains("WinScore", end);
		}
	}

	[Fact]
	public void HeartsAreBoughtAfterTheLastStageIsWon()
	{
		using (Play play = PlayStage(12))
		{
			// The last stage won leaves the difficulty model no targets; hearts bought after it
			MoveLine(play, (line, s) => { ClearFlag(GridFlag.Jelly | GridFlag.JellyDouble | GridFlag.Cage); foreach (Position p in line) Board.Grid[p.x, p.y] |= GridFlag.Jelly; });
			// NextBtn after the win goes back to the map, where the heart purchase runs.
			play.Run("wait 20", "click NextBtn", "wait 10");
			TextWriter stderr = Console.Error;
			StringWriter errors = new StringWriter();
			// Console.Error is captured while buying, so an exception the game writes there fails
			// the test; it is restored before the assertions.
			Console.SetError(errors);
			// Hearts are set to 0 so that buying five must show as exactly 5.
			GlobalVars.HeartCount = 0;
			play.Run("click HeartBtn", "click Buy5HeartBtn", "wait 2");
			Console.SetError(stderr);
			Assert.Equal(5, GlobalVars.HeartCount);
			Assert.DoesNotContain("Exception", errors.ToString());
		}
	}
}
