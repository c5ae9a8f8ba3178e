/*
 * Replays the example command script on a fresh save and checks the printed output section by
 * section. It also checks the achievement targets and that the host ended quit. Each "show"
 * command marks one section to check.
 */
using System;
using System.IO;
using Xunit;

public class PlayerTests
{
	[Fact]
	public void TheReadmeExampleGoesFromTheLoginScreenThroughAWonStageBackToTheMap()
	{
		using (Play play = new Play())
		{
			// The script is read four folders up from the test output folder, so the test depends
			// on that layout.
			string[] lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "../../../../player/example.txt"));
			string run = play.Run(lines);
			// Text before the first "show" lands in shows[0], so eight pieces mean seven show
			// commands and shows[1] is the first screen.
			string[] shows = run.Split("> show\n");
			Assert.Equal(8, shows.Length);
			Assert.Contains("[UILogin]", shows[1]);
			Assert.Contains("Stage1 <CurMapPoint_Type2Num1>", shows[2]);
			Assert.Contains("StageNum: \"Stage 1\"", shows[3]);
			Assert.Contains("StepDrawer: \"25\"", shows[4]);
			Assert.Contains("[Board] 9x9", shows[4]);
			Assert.Contains("JellyNum: \"0\"", shows[5]);
			Assert.Contains("WinScore", shows[5]);
			Assert.Contains("[AreaAnchor]", shows[6]);
			Assert.Contains("[UIMapHeart]", shows[7]);
			Assert.Contains("Stage1 <MapPoint_Type2Num1> 2 stars", shows[7]);
			Assert.Contains("Stage2 <CurMapPoint_Type1Num1>", shows[7]);
			// The quest met (within 15 moves) paid its 10 coins; the achievements count the stage and its stars
			Assert.Contains("CoinNum: \"160\"", shows[7]);
			// These counts come from one won stage with two stars.
			Assert.Equal(1, DataManager.Instance.getAchivementState(AchievementType.Stage).m_target);
			Assert.Equal(2, DataManager.Instance.getAchivementState(AchievementType.Star).m_target);
			Assert.Equal(0, DataManager.Instance.getAchivementState(AchievementType.ARC).m_target);
			Assert.True(play.Host.Quitted);
		}
	}
}
