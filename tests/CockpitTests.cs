using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class CockpitTests
{
	static void Game(bool seen = true, bool sw = false)
	{
		Play.StartSaved(seen, sw);
		Play.Cmd("frames 60", "tap 240 427", "frames 75");
	}

	static float TopOf(string tex) { return Play.Drawn(tex)[0].rect.y; }
	static string Saved() { return File.ReadAllText(Path.Combine(Play.DataPath, "PlayerPrefs.txt")); }
	static void Frame(Action each) { Play.Cmd("frames 1"); each(); }

	[Fact]
	public void HudShowsScoreAndEtherDigitsFlippingChangedOnesFillsTheTankAndPopsTheBoard()
	{
		Game();
		var scoreBoardX = new HashSet<float>();
		var etherBoardX = new HashSet<float>();
		while (csCmn.nDistance < 101)
			Frame(() => {
				if (csCmn.nDistance == 70) while (csCmn.nEther < 35) csCmn.IncEther();
				scoreBoardX.UnionWith(Play.Drawn("imgScoreBoardAnimB").Select(c => c.rect.x));
				etherBoardX.UnionWith(Play.Drawn("imgScoreBoardAnimS").Select(c => c.rect.x));
			});
		Assert.Equal(new[] { 363f, 388f }, scoreBoardX.OrderBy(x => x));
		Assert.Equal(new[] { 401f, 420f }, etherBoardX.OrderBy(x => x));
		GUICall last = Play.Drawn("imgScrBNo").Last();
		Assert.Equal(415f, last.rect.x);
		Assert.Equal(csCmn.nScore % 10, (int)Math.Round(last.texCoords.x * 64 / 19));
		Assert.NotEmpty(Play.Drawn("imgDistanceAnim"));
		// 2.0333 px a unit
		Assert.Equal(2.0333f * (csCmn.nEther % 30), Play.Drawn("imgTank")[0].rect.height, 2);
	}

	[Theory]
	[InlineData(400, false)]
	[InlineData(1000, true)]
	[InlineData(1200, false)]
	[InlineData(1500, true)]
	public void DistanceBoardPopsOnlyOnItsMarks(int mark, bool pops)
	{
		Game();
		Play.Cmd("frames 30");
		csGame.runDis = mark - 0.6;
		Play.Cmd("frames 4");
		Assert.Equal(pops, Play.Drawn("imgDistanceAnim").Any());
	}

	[Theory]
	[InlineData(0, -1, "imgBossMark", 40)]
	[InlineData(2, -1, "imgCaution", 25)]
	[InlineData(-1, 1, "imgTuto", 60)]
	[InlineData(-1, 5, "imgTuto", 60)]
	public void MarksBlinkAndEndOnTime(int boss, int tuto, string tex, int ticks)
	{
		Game();
		Play.Cmd("frames 30");
		if (boss >= 0) csCockpit.SetBossMark(boss); else csCockpit.SetTuoMark(tuto);
		var on = new List<string>();
		for (int i = 0; i < 100; i++)
			Frame(() => on.Add(string.Join(" ", GUI.calls.Where(c => c.name != null && c.name.StartsWith(tex)).Select(c => c + " " + c.texCoords))));
		int end = on.FindLastIndex(x => x != "") + 1;
		// 50 fixed ticks a second, 60 frames
		Assert.InRange(end, ticks * 6 / 5 - 2, ticks * 6 / 5 + 2);
		Assert.True(on.Take(end).Distinct().Count() > 1);
	}

	[Fact]
	public void PauseStopsTimeSlidesInTheMenuAndBackResumesAfterTheCountdown()
	{
		Game();
		Play.Cmd("frames 30", "key P 1");
		Assert.Equal("0", Play.State("timeScale"));
		Play.Cmd("key P 1", "tap 428 752", "frames 1");
		Assert.Equal("True", Play.State("pauseFlg"));
		Assert.Equal("0", Play.State("timeScale"));
		Assert.True(TopOf("imgWin") < 0);
		string distance = Play.State("nDistance");
		Play.Cmd("frames 60");
		Assert.Equal(96f, TopOf("imgWin"));
		Assert.Equal(distance.Length, Play.Drawn("imgNum").Count(c => c.rect.y == 272 && c.rect.x < 384));
		Assert.Single(Play.Drawn("imgNum"), c => c.rect.y == 302);
		Play.Cmd("tap 232 472");
		Assert.NotEmpty(Play.Drawn("imgLang_R"));
		Play.Cmd("tap 339 434");
		Assert.Empty(Play.Drawn("imgLang_R"));
		Play.Cmd("tap 417 740");
		Assert.Equal("False", Play.State("pauseFlg"));
		Play.Cmd("frames 100");
		Assert.NotEmpty(Play.Drawn("imgCnt2"));
		Assert.Equal(distance, Play.State("nDistance"));
		Play.Cmd("frames 90");
		Assert.Equal("1", Play.State("timeScale"));
		Play.Cmd("frames 10");
		Assert.NotEqual(distance, Play.State("nDistance"));
	}

	[Theory]
	[InlineData(472, "Game")]
	[InlineData(570, "Title")]
	public void ConfirmedRetryOrSelectLeavesThroughInitWithoutCountingTheRun(int y, string scene)
	{
		Game();
		Play.Cmd("frames 30", "tap 428 752", "frames 60", "tap 232 " + y, "tap 151 434", "frames 40");
		string[] loads = Play.Out.ToString().Split('\n').Where(l => l.StartsWith("scene ")).ToArray();
		Assert.Equal(new[] { "scene Init", "scene " + scene }, loads.Skip(loads.Length - 2));
		Assert.Equal("0", Play.State("tPlayed"));
	}

	[Theory]
	[InlineData(true, "True")]
	[InlineData(false, "False")]
	public void BackgroundPausesARunningGameWithTheMenuInPlace(bool seen, string paused)
	{
		Game(seen);
		Play.Cmd("frames 30", "background", "frames 1");
		Assert.Equal(paused, Play.State("pauseFlg"));
		Assert.Equal("0", Play.State("timeScale"));
		if (!seen) return;
		Assert.Equal(96f, TopOf("imgWin"));
		Play.Cmd("tap 417 740");
		Assert.Equal("False", Play.State("pauseFlg"));
	}

	[Fact]
	public void RunEndShowsTheResultWithTheBadgeAndRetrySavesTheRun()
	{
		Game();
		while (!csCmn.dieFlg) Play.Cmd("frames 1");
		string score = Play.State("nScore"), distance = Play.State("nDistance"), ether = Play.State("nEther");
		Play.Cmd("frames 1");
		Assert.Equal("0", Play.State("timeScale"));
		Assert.True(TopOf("imgScore") < 160);
		Assert.NotEmpty(Play.Drawn("imgHighScore0"));
		Play.Cmd("frames 60");
		Assert.Equal(160f, TopOf("imgScore"));
		Assert.NotEmpty(Play.Drawn("imgHighScore1"));
		Play.Cmd("tap 232 472", "frames 40");
		Assert.Equal("Game", Play.State("scene"));
		Assert.Equal(new[] { "1", score, distance, ether, distance, ether }, new[] { "tPlayed", "hScore", "hDistance", "hEther", "tDistance", "tEther" }.Select(Play.State));
		Assert.Contains("hScore\ti\t" + score, Saved());
	}

	[Fact]
	public void SelectAfterARunClampsTheTotalsKeepsAHigherBestAndReturnsToTitle()
	{
		Game();
		Play.Cmd("frames 30");
		csCmn.hScore = csCmn.tPlayed = csCmn.tEther = 999999;
		csCmn.tDistance = 999999990;
		csCmn.nEther = 20;
		csCmn.dieFlg = true;
		Play.Cmd("frames 60");
		Assert.NotEmpty(Play.Drawn("imgScore"));
		Assert.Empty(Play.Drawn("imgHighScore1"));
		Play.Cmd("tap 232 570", "frames 40");
		Assert.Equal("Title", Play.State("scene"));
		Assert.Equal(new[] { "999999", "999999", "999999999", "999999" }, new[] { "hScore", "tPlayed", "tDistance", "tEther" }.Select(Play.State));
	}

	[Fact]
	public void FirstPlayOpensTheHowToPagesThenRunsTheTutorialCourseAndSavesItSeen()
	{
		Game(false);
		Assert.NotEmpty(Play.Drawn("imgCtrl0"));
		Play.Cmd("tap 386 658", "tap 386 658", "tap 97 658", "frames 60");
		Assert.NotEmpty(Play.Drawn("imgCtrl1"));
		Assert.Equal("0", Play.State("timeScale"));
		Assert.Equal("0", Play.State("nDistance"));
		Play.Cmd("tap 386 139", "frames 1");
		Assert.Empty(Play.Drawn("imgCtrl1"));
		var marks = new List<string> { "" };
		Action<int> runTo = distance => {
			while (csCmn.nDistance < distance && !csCmn.lookTuto && !csCmn.dieFlg)
				Frame(() => {
					string m = string.Join(",", GUI.calls.Where(c => c.name != null && c.name.StartsWith("imgTuto"))
						.Select(c => int.Parse(c.name.Substring(7))).Select(n => n == 8 ? 8 : n % 4).Distinct());
					if (m != marks.Last()) marks.Add(m);
				});
		};
		foreach (var (distance, key) in new[] { (131, "Right"), (230, "Left"), (326, "Up"), (425, "Down"), (529, "Right"), (628, "Up") }) {
			runTo(distance);
			Play.Cmd("key " + key + "Arrow 6");
		}
		runTo(9999);
		Assert.Equal(new[] { "3", "2", "0", "1", "2,3", "8" }, marks.Where(m => m != ""));
		Assert.Equal("True", Play.State("lookTuto"));
		Assert.Contains("lookTuto\ti\t1", Saved());
	}

	[Theory]
	[InlineData(true, true)]
	[InlineData(false, false)]
	public void HowToPagesOpenWithTutoSWAfterTheFirstPlay(bool sw, bool open)
	{
		Game(true, sw);
		Assert.Equal(open, Play.Drawn("imgCtrl0").Any());
		Assert.Equal(open ? "0" : "1", Play.State("timeScale"));
	}
}
