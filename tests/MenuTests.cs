/*
 * Drives the game's non-run scenes: booting through Init, saving and reloading settings, title
 * buttons that load their scenes through Init, the score, option and credit screens, the GUI
 * scaling for other screen sizes, number drawing, score caps, and wipe fades under a paused time
 * scale. Num reads a drawn number back from the texture coordinates of its digit draws, so screens
 * can be checked by what they show. Each test starts fresh through Play.Start or Title.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
	/// <summary>
	/// 70 frames let the boot reach Title and its fade-in end, so taps right after are handled.
	/// </summary>
	static void Title() { Play.Start(); Play.Cmd("frames 70"); }

	static void Scene(string name) { Assert.Equal(name, Play.State("scene")); }

	static string Num(float x, float y)
	{
		// u and v give, for each digit, the left and top pixel of its 9 by 18 glyph in imgNum; Num
		// matches each draw against them.
		int[] u = { 0, 10, 20, 30, 40, 50, 0, 10, 0, 20 }, v = { 0, 0, 0, 0, 0, 0, 19, 19, 38, 19 };
		string s = "";
		// Only digits on row y within 90 units to the right of x are read, from left to right.
		foreach (GUICall c in Play.Drawn("imgNum").Where(c => c.rect.y == y && c.rect.x >= x && c.rect.x < x + 90).OrderBy(c => c.rect.x)) {
			float tw = 9f / c.texCoords.width, th = 18f / c.texCoords.height;
			// texCoords y counts from the texture's bottom, so the top pixel is the glyph's rows
			// from the top, th minus 18 minus the scaled y.
			int cu = (int)System.Math.Round(c.texCoords.x * tw), cv = (int)System.Math.Round(th - 18 - c.texCoords.y * th);
			// Single throws when no digit or more than one matches, so a misread glyph fails the
			// test.
			s += Enumerable.Range(0, 10).Single(d => u[d] == cu && v[d] == cv);
		}
		return s;
	}

	[Fact]
	public void BootBlacksTheScreenWithTheLoadingMarkAndLoadsTitle()
	{
		Play.Start();
		Play.Cmd("frames 1");
		Assert.Equal("Init", Play.State("scene"));
		// On the first frame Init covers the screen with the white texture and the loading mark;
		// two frames later Title is loaded.
		Assert.NotEmpty(Play.Drawn("tex_w"));
		Assert.NotEmpty(Play.Drawn("texLoad"));
		Play.Cmd("frames 2");
		Assert.Equal("Title", Play.State("scene"));
		Assert.Contains("scene Title", Play.Out.ToString());
	}

	[Fact]
	public void FirstStartSavesTheDefaultsAndTheNextLoadsTheSave()
	{
		Play.Start();
		Play.Cmd("frames 3");
		// The first start saves the defaults, tutoSW as the int 0, which the restart below reads
		// back from PlayerPrefs.
		Assert.Equal("17 17 1 False", string.Join(" ", new[] { "volBGM", "volSE", "language", "tutoSW" }.Select(Play.State)));
		Play.Start(dataPath: Play.DataPath);
		Assert.Equal(new[] { 17, 17, 1, 0 }, new[] { "volBGM", "volSE", "language", "tutoSW" }.Select(PlayerPrefs.GetInt));
		PlayerPrefs.SetInt("volBGM", 5);
		PlayerPrefs.SetInt("language", 3);
		PlayerPrefs.SetInt("tutoSW", 1);
		PlayerPrefs.Save();
		Play.Start(dataPath: Play.DataPath);
		Play.Cmd("frames 3");
		Assert.Equal("5 17 3 True", string.Join(" ", new[] { "volBGM", "volSE", "language", "tutoSW" }.Select(Play.State)));
	}

	[Theory]
	[InlineData(false, false, true)]
	[InlineData(true, false, false)]
	[InlineData(true, true, true)]
	public void TitleStartLoadsGameThroughInitAndDropsTheMusic(bool look, bool sw, bool tuto)
	{
		Title();
		GameObject bgm = csTitle.titleBgm;
		Assert.True(bgm.audio.isPlaying);
		csCmn.lookTuto = look;
		csCmn.tutoSW = sw;
		Play.Cmd("tap 240 427");
		// The tutorial runs unless the pages have been seen, or when the option switch forces it.
		Assert.Equal(tuto, csCmn.tutolFlg);
		Play.Cmd("frames 40");
		Scene("Game");
		Assert.Contains("scene Init\nscene Game", Play.Out.ToString());
		Assert.False(bgm.audio.isPlaying);
		Assert.Null(csTitle.titleBgm);
		Assert.Null(GameObject.Find("TitleBgm"));
	}

	[Theory]
	[InlineData(357, 535, "Score")]
	[InlineData(424, 743, "Option")]
	[InlineData(56, 743, "Credit")]
	public void TitleButtonsLoadTheirScenesThroughInit(int x, int y, string scene)
	{
		Title();
		// Button positions are in the 480 by 800 layout, which matches the default screen.
		Play.Cmd($"tap {x} {y}", "frames 40");
		Scene(scene);
		Assert.Contains("scene Init\nscene " + scene, Play.Out.ToString());
	}

	[Fact]
	public void TitleSiteOpensTheUrlAndButtonsIgnoreTheFades()
	{
		Play.Start();
		// The tap at frame 5 falls inside the fade-in and is ignored, so the scene is still Title.
		Play.Cmd("frames 5", "tap 240 427", "frames 65");
		Scene("Title");
		Play.Cmd("tap 238 623");
		Assert.Contains("OpenURL " + csTitle.strSiteURL + "\n", Play.Out.ToString());
		// After the Score tap starts the scene change, the start, site and credit taps are ignored
		// and only one OpenURL line appears.
		Play.Cmd("tap 357 535", "tap 240 427", "tap 238 623", "tap 56 743", "frames 40");
		Scene("Score");
		Assert.Single(Play.Out.ToString().Split('\n'), l => l.StartsWith("OpenURL"));
	}

	[Fact]
	public void ScoreShowsTheSavedBestRunAndTotalsThenBack()
	{
		Play.Start();
		csCmn.hScore = 1234;
		csCmn.hDistance = 56789;
		csCmn.hEther = 305;
		csCmn.tPlayed = 7;
		csCmn.tDistance = 100200;
		csCmn.tEther = 4000;
		csCmn.Save();
		Play.Start(dataPath: Play.DataPath);
		Play.Cmd("frames 70", "tap 357 535", "frames 75");
		Scene("Score");
		// Each saved total is read from its row at x 291 on the Score screen after the restart.
		Assert.Equal(new[] { "1234", "56789", "305", "7", "100200", "4000" }, new[] { 208, 238, 268, 422, 452, 482 }.Select(y => Num(291, y)));
		Play.Cmd("tap 417 740", "frames 40");
		Scene("Title");
	}

	[Fact]
	public void OptionsSlidersAndGearsChangeTheSettingsAndBackSaves()
	{
		Title();
		// Dragging the BGM slider from x 300 to 470 sets 23, and the title music plays at full
		// volume.
		Play.Cmd("tap 424 743", "frames 75", "drag 300 240 470 240 17");
		Assert.Equal("23", Play.State("volBGM"));
		Assert.Equal(1f, csTitle.titleBgm.audio.volume);
		AudioSource se = GameObject.Find("Option").audio;
		Assert.False(se.isPlaying);
		// Moving the effects slider plays a sample through the Option object's audio.
		Play.Cmd("drag 300 330 250 330 10");
		Assert.Equal("14", Play.State("volSE"));
		Assert.True(se.isPlaying);
		Play.Cmd("drag 200 430 240 430 5");
		Assert.Equal("True", Play.State("tutoSW"));
		Play.Cmd("frames 60", "drag 200 540 240 540 5", "frames 5");
		Assert.Equal("0", Play.State("language"));
		// The language picture is hidden while the gear turns and returns once 60 frames have
		// passed.
		Assert.Empty(Play.Drawn("imgLang0"));
		Play.Cmd("frames 60");
		Assert.NotEmpty(Play.Drawn("imgLang0"));
		Play.Cmd("drag 200 540 240 540 5", "frames 60");
		Assert.Equal("3", Play.State("language"));
		Play.Cmd("tap 417 740", "frames 40");
		Scene("Title");
		// The restart shows Back saved all four changes.
		Play.Start(dataPath: Play.DataPath);
		Play.Cmd("frames 3");
		Assert.Equal("23 14 3 True", string.Join(" ", new[] { "volBGM", "volSE", "language", "tutoSW" }.Select(Play.State)));
	}

	[Fact]
	public void CreditsShowAndBackReturnsToTitleKeepingTheMusic()
	{
		Title();
		GameObject bgm = csTitle.titleBgm;
		Play.Cmd("tap 56 743", "frames 75");
		Scene("Credit");
		Assert.Equal(3, Play.Drawn("imgCredit").Count);
		Play.Cmd("tap 425 740", "frames 40");
		Scene("Title");
		// Credits keeps the same title music object playing, unlike starting a run.
		Assert.Same(bgm, csTitle.titleBgm);
		Assert.True(bgm.audio.isPlaying);
	}

	[Theory]
	[InlineData(720, 1280, 1.5f, 0f, 40f)]
	[InlineData(960, 800, 1f, 240f, 0f)]
	public void GuiMatrixCentresTheLayoutAndInputMapsBack(int w, int h, float s, float ox, float oy)
	{
		Play.Start(w, h);
		Play.Cmd("frames 70");
		// Scale is the smaller of width/480 and height/800, and the other axis is centred: 720 by
		// 1280 gives 1.5 with y offset (1280 − 1200) / 2 = 40, and 960 by 800 gives 1 with x
		// offset 240.
		Assert.Equal(new[] { s, s, ox, oy }, new[] { csCmn.scrScl.x, csCmn.scrScl.y, csCmn.scrOff.x, csCmn.scrOff.y });
		// scrMWH holds the offset in layout units, offset divided by scale.
		Assert.Equal(ox / s, csCmn.scrMWH.x, 3);
		Assert.Equal(oy / s, csCmn.scrMWH.y, 3);
		Vector2 v = new Vector2(ox + 240 * s, oy + 700 * s);
		csCmn.ConvInputGUI(ref v);
		Assert.Equal(new Vector2(240, 700), v);
		Play.Cmd($"tap {ox + 357 * s} {oy + 535 * s}", "frames 40");
		Scene("Score");
	}

	[Theory]
	[InlineData(32, 400, false)]
	[InlineData(33, 400, true)]
	[InlineData(448, 478, true)]
	[InlineData(449, 400, false)]
	[InlineData(100, 376, false)]
	[InlineData(100, 479, false)]
	public void ButtonLangHasStrictBoundsAndShowsThePressedImage(int x, int y, bool over)
	{
		Title();
		Input.SetPointer(true, x, y);
		Play.Cmd("frames 1");
		// Presses count only strictly inside the edges: x 32 and 449, y 376 and 479 miss, while x
		// 33, x 448 and y 478 hit.
		GUICall c = Play.Drawn("main_menu0").Single(d => d.rect.x == 32 && d.rect.y == 376);
		// entry 1, the pressed image, sits 104 px below entry 0 in the 512 high atlas
		Assert.Equal((409 - (over ? 104 : 0)) / 512f, c.texCoords.y, 4);
		// Release over the button starts the run; release outside leaves the Title.
		Input.SetPointer(false, x, y);
		Play.Cmd("frames 40");
		Scene(over ? "Game" : "Title");
	}

	[Theory]
	[InlineData(305, "305", 60)]
	[InlineData(0, "0", 80)]
	[InlineData(1000000005, "5", 80)]
	public void DrawNumberSkipsLeadingZerosKeepingTheRightEdge(int num, string shown, int first)
	{
		GUI.calls.Clear();
		csCmn.DrawNumber(new Texture2D(64, 64) { name = "imgNum" }, 0, 0, num);
		Assert.Equal(shown, Num(0, 0));
		// The right edge stays fixed, so 305 starts at 60 and a single digit at 80; 1000000005
		// draws only the 5.
		Assert.Equal(first, Play.Drawn("imgNum").Min(c => c.rect.x));
	}

	[Fact]
	public void ScoreDistanceAndEtherAreCappedAndEvery30thEtherGivesABonus()
	{
		csCmn.PlayInit();
		csCmn.flgEtherEff = false;
		// 999990 plus 20 stops at 999999; distance stops at 999999999 and ether at 9999.
		csCmn.AddScore(999990);
		csCmn.AddScore(20);
		Assert.Equal(999999, csCmn.nScore);
		csCmn.AddDistance(999999990);
		csCmn.AddDistance(20);
		Assert.Equal(999999999, csCmn.nDistance);
		csCmn.nScore = 0;
		for (int i = 0; i < 29; i++) csCmn.IncEther();
		Assert.Equal(0, csCmn.nScore);
		Assert.False(csCmn.flgEtherEff);
		// The 30th orb gives the 100 bonus and sets the effect flag; the 29 before it give
		// nothing.
		csCmn.IncEther();
		Assert.Equal(100, csCmn.nScore);
		Assert.True(csCmn.flgEtherEff);
		csCmn.nEther = 9998;
		csCmn.IncEther();
		csCmn.IncEther();
		Assert.Equal(9999, csCmn.nEther);
	}

	[Fact]
	public void WipeFadesKeepTimeWhileTheGameIsPaused()
	{
		Title();
		// With time stopped the fade still advances: frames are a sixtieth of a second, so 15
		// frames are halfway through 0.5 s and alpha is 0.5.
		Time.timeScale = 0f;
		csWipe.FadeIn(0.5f);
		Play.Cmd("frames 15");
		Assert.False(csWipe.IsEnd());
		Assert.Equal(0.5f, Play.Drawn("tex_w").Single().color.a, 3);
		Play.Cmd("frames 16");
		Assert.True(csWipe.IsEnd());
		Assert.Empty(Play.Drawn("tex_w"));
	}
}
