using UnityEngine;
using Xunit;

public class AndroidTests
{
	static Vector3 Lex { get { return GameObject.Find("Lex").transform.position; } }

	// A run on Android with the how-to pages seen; its start demo is over 80 frames after the start tap.
	static void Run(params string[] cmds)
	{
		Play.StartSaved(true);
		Play.Cmd("android", "frames 60", "tap 240 427", "frames 90");
		Play.Cmd(cmds);
	}

	[Fact]
	public void SwipesJumpRollAndTurnAtTheCorner()
	{
		Run("drag 240 500 240 300 5");
		Assert.True(Lex.y > 0.3f);
		Play.Cmd("frames 60", "drag 240 300 240 500 5");
		Assert.True(GameObject.Find("lex_run").animation.IsPlaying("rolling"));
		Play.Cmd("frames 90", "drag 200 400 300 400 5", "frames 30");
		Assert.Equal("90", Play.State("runWay"));
	}

	// The right turn's corner takes swipes from about 250 frames after the start tap.
	[Theory]
	[InlineData("drag 200 400 300 430 5", "90")]
	[InlineData("drag 200 400 240 520 5", "0")]
	[InlineData("tap 200 400", "0")]
	public void OnlyASwipeInTheRightWindowTurnsRight(string swipe, string runWay)
	{
		Run("frames 160", swipe, "frames 30");
		Assert.Equal(runWay, Play.State("runWay"));
	}

	[Fact]
	public void AHeldSwipeJumpsOnce()
	{
		Run("drag 240 700 240 100 60");
		Assert.Equal(0f, Lex.y, 2);
	}

	[Theory]
	[InlineData(4, 10f)]
	[InlineData(10, 10.4f)]
	[InlineData(-10, 9.6f)]
	[InlineData(40, 10.8f)]
	public void TiltSetsTheLaneOffset(int deg, float x)
	{
		Run("tilt " + deg, "frames 60");
		Assert.Equal(x, Lex.x, 2);
	}

	[Fact]
	public void FingersPressCockpitAndMenuButtonsAndMoveOptions()
	{
		Run("tap 428 752", "frames 70", "drag 232 570 232 700 3");
		Assert.Empty(Play.Drawn("imgLang_M"));
		Play.Cmd("tap 232 570");
		Assert.NotEmpty(Play.Drawn("imgLang_M"));
		Play.Cmd("tap 151 434", "frames 90", "tap 424 743", "frames 150");
		Assert.Equal("Option", Play.State("scene"));
		Play.Cmd("drag 300 240 350 240 10", "drag 200 540 140 540 5");
		Assert.Equal("20", Play.State("volBGM"));
		Assert.Equal("2", Play.State("language"));
	}
}
