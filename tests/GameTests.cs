/*
 * Drives a running game frame by frame through Play's commands and checks the runner's rules: the
 * start demo and its handover, lanes, jumps and rolls, corners, hazards, the boss, pickups, the
 * camera, and csField's course and coordinate helpers. Go starts a run from a save that has
 * already seen the how-to pages and taps past the demo prompt, Until steps single frames until a
 * condition holds, and reflection reaches csField's non-public map statics and Player's object
 * list so tests can lay cells or inspect pieces. Every test begins with Go or Play.Start, which
 * restore all statics, so no state carries over between tests.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class GameTests
{
	/// <summary>
	/// Read through csGame's static on each access, so it follows the player object of whichever
	/// Start ran last.
	/// </summary>
	static Transform Lex { get { return csGame.ply; } }
	/// <summary>
	/// Looked up by name on every access; GameObject.Find returns null when no Boss exists, so this
	/// then throws instead of returning.
	/// </summary>
	static Transform Boss { get { return GameObject.Find("Boss").transform; } }

	/// <summary>A run from a save that has seen the how-to pages, in its start demo.</summary>
	static void Go(int w = 480, int h = 800)
	{
		Play.StartSaved(true, false, w, h);
		// k scales the 480 by 800 layout to the screen width, and the y term adds the vertical
		// letterbox offset; at 720 by 1280, k is 1.5 and the tap lands at (360, 40 + 640.5).
		float k = w / 480f;
		Play.Cmd("frames 60", "tap " + 240 * k + " " + ((h - 800 * k) / 2 + 427 * k), "frames 40");
	}

	static void Until(System.Func<bool> done)
	{
		// Caps the wait at 3000 frames and asserts afterwards, so a condition that never comes
		// true fails the test instead of hanging it.
		for (int i = 0; i < 3000 && !done(); i++) Play.Cmd("frames 1");
		Assert.True(done());
	}

	static FieldInfo FieldStatic(string name) { return typeof(csField).GetField(name, BindingFlags.NonPublic | BindingFlags.Static); }

	static void Lay(int x, int z, int kind, int ang)
	{
		// The overload is chosen by its four int parameter types; it writes one cell of the map at
		// cell (x, z) with the given kind and angle.
		typeof(csField).GetMethod("SetMapCip", BindingFlags.NonPublic | BindingFlags.Static, null,
			new[] { typeof(int), typeof(int), typeof(int), typeof(int) }, null).Invoke(null, new object[] { x, z, kind, ang });
	}

	/// <summary>Puts a copy of the Field's own prefab on the road ahead.</summary>
	static GameObject Put(string list, int i, float z)
	{
		// The prefab arrays are public instance fields of the Field object's csField component,
		// named by list, such as obs or coin.
		GameObject[] prefabs = (GameObject[])typeof(csField).GetField(list).GetValue(GameObject.Find("Field").GetComponent<csField>());
		// x 10 lies between the positions the lane keys reach on either side, 9.1 to 9.4 and 10.6
		// to 10.9.
		return (GameObject)Object.Instantiate(prefabs[i], new Vector3(10, 0, z), Quaternion.identity);
	}

	static IEnumerable<GameObject> All(string prefix)
	{
		var all = (List<GameObject>)typeof(Player).GetField("objects", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		// Only active objects count, and ToList takes a snapshot so later frames don't change what
		// the test iterates.
		return all.Where(g => g.name.StartsWith(prefix) && g.active).ToList();
	}

	[Fact]
	public void DemoRunsAheadThenHandsOverAndDistanceScoreAndSpeedGrow()
	{
		Go();
		// Up is held during the demo, yet y stays 0 below: input is ignored until the handover,
		// while distance already counts.
		Play.Cmd("key UpArrow 10");
		Assert.True(csCmn.startDemo);
		Assert.Equal(0f, Lex.position.y);
		Assert.True(csCmn.nDistance > 0);
		Until(() => !csCmn.startDemo);
		Play.Cmd("frames 60");
		// After the handover the shown distance is the integer part of runDis, and with no pickups
		// the score equals it.
		Assert.Equal((int)csGame.runDis, csCmn.nDistance);
		Assert.Equal(csCmn.nDistance, csCmn.nScore);
		Assert.Null(GameObject.Find("eff_lex_dash"));
		// 999.9 is just under 1000; three frames later crossing it raises spdNo to 1, sets runSpd
		// to 0.55 and starts the dash effect.
		csGame.runDis = 999.9;
		Play.Cmd("frames 3");
		Assert.Equal(1, csGame.spdNo);
		Assert.Equal(0.55f, csGame.runSpd);
		Assert.Equal((int)csGame.runDis, csCmn.nDistance);
		Assert.True(GameObject.Find("eff_lex_dash").animation.IsPlaying("Take 001"));
	}

	[Fact]
	public void KeysShiftLanesJumpAndRoll()
	{
		Go();
		Until(() => !csCmn.startDemo);
		// Z held 20 frames moves the runner left to between 9.1 and 9.4; X held 25 frames then
		// carries him across to the right.
		Play.Cmd("key Z 20");
		Assert.InRange(Lex.position.x, 9.1f, 9.4f);
		Play.Cmd("key X 25");
		Assert.InRange(Lex.position.x, 10.6f, 10.9f);
		Play.Cmd("frames 10", "key UpArrow 2", "frames 15");
		Assert.True(Lex.position.y > 1.5f);
		Play.Cmd("frames 30");
		Assert.Equal(0f, Lex.position.y, 3);
		Animation act = GameObject.Find("lex_run").animation;
		Assert.True(act.IsPlaying("run"));
		CharacterController cc = Lex.GetComponent<CharacterController>();
		// A roll lowers the controller's centre from 0.7 to 0.2; 45 frames later it is back at 0.7
		// and the run animation plays again.
		Play.Cmd("key DownArrow 2", "frames 30");
		Assert.Equal(0.2f, cc.center.y);
		Assert.True(act.IsPlaying("rolling"));
		Play.Cmd("frames 15");
		Assert.Equal(0.7f, cc.center.y);
		Assert.True(act.IsPlaying("run"));
	}

	[Fact]
	public void TheSeededCourseIsRunThroughCornersHurdlesAndAGap()
	{
		Go();
		// The course after Go is the same each run, so these distances are where its pieces fall:
		// a right turn past z 100, a left when x passes 40, hurdles near z 147 and 163, a left
		// past z 180, then a jump.
		Until(() => Lex.position.z > 100);
		Play.Cmd("key RightArrow 30");
		Until(() => Lex.position.x > 40);
		Play.Cmd("key LeftArrow 30");
		Until(() => Lex.position.z > 147);
		Play.Cmd("key UpArrow 2");
		Until(() => Lex.position.z > 163);
		Play.Cmd("key UpArrow 8");
		Until(() => Lex.position.z > 180);
		Play.Cmd("key LeftArrow 30");
		// Also stops on death, so a failed dodge ends the wait early and the assert below reports
		// it.
		Until(() => Lex.position.x < -6.5f || csCmn.dieFlg);
		Play.Cmd("key UpArrow 2");
		Until(() => Lex.position.x < -15 || csCmn.dieFlg);
		Assert.False(csCmn.dieFlg);
		Assert.Equal(0, csGame.downCnt);
		// 270 is the heading after the last left turn, the same value LeftArrow gives in the
		// corner test.
		Assert.Equal(270, csGame.runWay);
	}

	[Theory]
	[InlineData("LeftArrow", 270)]
	[InlineData("RightArrow", 90)]
	public void ArrowAtATTurnsEitherWayOntoTheStretchLaidForTheNewHeading(string key, int way)
	{
		Go();
		// Cell (0, 5) gets kind 6 at angle 0 and cell (-1, 5) kind 0 at angle 270, ahead of the
		// seeded course.
		Lay(0, 5, 6, 0);
		Lay(-1, 5, 0, 270);
		Until(() => Lex.position.z > 100);
		Play.Cmd("key " + key + " 30");
		Assert.Equal(way, csGame.runWay);
		Play.Cmd("frames 80");
		Assert.False(csCmn.dieFlg);
		// Being over 32 units to the side with y above -0.1 shows the runner turned and stayed on
		// the new stretch instead of falling.
		Assert.True(Mathf.Abs(Lex.position.x - 10) > 32 && Lex.position.y > -0.1f);
	}

	[Fact]
	public void PiecesShowAheadGoBehindAndAStageChangeSwitchesTheSet()
	{
		Go();
		// runDis 600 and chipNum 25 are set before the map is built, so, as in the stage-change
		// test, the next cell switches to the second stage set.
		csGame.runDis = 600;
		FieldStatic("chipNum").SetValue(null, 25);
		csField.MakeMapCip(new Vector3(10, 0, 50), 0);
		Until(() => Lex.position.z > 72);
		Assert.Contains(All("stg1_7"), g => g.transform.position.z == 90);
		Assert.NotEmpty(All("stg2_"));
		foreach (GameObject g in All("stg")) {
			float ahead = g.transform.position.z - Lex.position.z;
			// Pieces more than 12.5 behind the runner are gone, and a piece's mesh is shown
			// exactly when it is under 45 ahead.
			Assert.True(ahead > -12.5f);
			Assert.Equal(ahead < 45, g.GetComponentInChildren<MeshRenderer>().enabled);
		}
		Assert.Contains(All("eth1"), g => g.transform.position.z > Lex.position.z);
		Assert.Contains(All("obs"), g => g.transform.position.z > 100);
		Assert.Contains(All("coin"), g => g.transform.position.z > 100);
	}

	[Theory]
	[InlineData("corner", 120, true)]
	[InlineData("gap", 100, true)]
	[InlineData("bar", 30, true)]
	[InlineData("roll", 30, false)]
	public void HazardsEndTheRun(string hazard, int frames, bool dies)
	{
		Go();
		// Cell (0, 4) spans z 80 to 100, since cells are 20 units long; kind 1 there is run into
		// without a jump.
		if (hazard == "gap") Lay(0, 4, 1, 0);
		Until(() => Lex.position.z > 76);
		// obs[3] at z 82 kills a runner who keeps running but not one who rolls under it.
		if (hazard == "bar" || hazard == "roll") Put("obs", 3, 82);
		if (hazard == "roll") Play.Cmd("key DownArrow 2");
		Play.Cmd("frames " + frames);
		Assert.Equal(dies, csCmn.dieFlg);
	}

	[Fact]
	public void HurdlesCostASpeedStepBringTheBossNearAndTheThirdEndsTheRun()
	{
		Go();
		Until(() => !csCmn.startDemo);
		// Taking the runner to speed step 1 first lets each hit below show the step dropping back
		// to 0.
		csGame.runDis = 999.9;
		Play.Cmd("frames 2");
		float behind = Lex.position.z - Boss.position.z;
		for (int n = 1; n <= 2; n++) {
			Put("obs", 1, Lex.position.z + 5);
			Play.Cmd("frames 30");
			Assert.Equal(n, csGame.downCnt);
			Assert.Equal(0, csGame.spdNo);
		}
		// The two hits bring the boss more than 4 units closer; the third hurdle, obs[0], then
		// ends the run.
		Assert.True(behind - (Lex.position.z - Boss.position.z) > 4);
		Assert.False(csCmn.dieFlg);
		Put("obs", 0, Lex.position.z + 5);
		Play.Cmd("frames 30");
		Assert.True(csCmn.dieFlg);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void TheBossLeapsAheadAndItsAttackEndsTheRunUnlessDodged(bool dodge)
	{
		Go();
		((bool[,])FieldStatic("mapF").GetValue(null))[csField.GetMapID(0, 3), 4] = true;
		Assert.InRange(Lex.position.z - Boss.position.z, 8f, 9f);
		Until(() => Play.Drawn("imgCaution").Count > 0);
		Assert.True(Boss.position.z - Lex.position.z > 15);
		// A caution mark in the upper half of the 800-high layout means a high attack that needs a
		// roll; otherwise a jump dodges it.
		bool high = Play.Drawn("imgCaution")[0].rect.y < 400;
		Until(() => Boss.position.z - Lex.position.z < (high ? 7 : 5));
		Assert.Equal(0f, Boss.position.y);
		if (dodge) Play.Cmd(high ? "key DownArrow 2" : "key UpArrow 2");
		Play.Cmd("frames 60");
		Assert.Equal(!dodge, csCmn.dieFlg);
	}

	[Fact]
	public void EtherOrbsCountOnceWithABonusAndEffectAtTheThirtieth()
	{
		Go();
		csCmn.nEther = 20;
		Until(() => Lex.position.z > 21);
		// Counts the orbs still ahead before the count reaches 30, so the total below shows each
		// orb counted exactly once.
		int orbs = All("eth1").Count(g => g.transform.position.z > Lex.position.z);
		Until(() => csCmn.nEther >= 30);
		Play.Cmd("frames 2");
		Assert.Contains(GUI.calls, c => c.name.StartsWith("imgEtherEff"));
		Until(() => Lex.position.z > 99);
		Assert.Equal(20 + orbs, csCmn.nEther);
		// The only score above distance is the 100 bonus given at the 30th orb.
		Assert.Equal(csCmn.nDistance + 100, csCmn.nScore);
	}

	[Fact]
	public void CoinAddsItsScoreAndItsEffectStartsAtItsPlaceOnA720x1280Screen()
	{
		Go(720, 1280);
		Until(() => !csCmn.startDemo);
		GameObject coin = Put("coin", 1, Lex.position.z + 8);
		Until(() => Play.Drawn("imgCoin9").Count > 0);
		Vector2 at = csCamera.cam.WorldToScreenPoint(coin.transform.position);
		csCmn.ConvInputGUI(ref at);
		Rect r = Play.Drawn("imgCoin9")[0].rect;
		// The coin effect is drawn 74 left of the coin's point in layout units, and 800 minus y
		// flips Unity's bottom-up screen y to the GUI's top-down y.
		Assert.Equal(at.x - 74, r.x, 1);
		Assert.Equal(800 - at.y - 78, r.y, 1);
		Assert.Equal(csCmn.nDistance + 200, csCmn.nScore);
	}

	[Fact]
	public void CameraFollowsDropsForRollsShakesOnHitsAndFootstepsSound()
	{
		Go();
		Until(() => !csCmn.startDemo);
		Play.Cmd("frames 30");
		Transform cam = csCamera.cam.transform;
		// The camera trails 3.75 behind the runner at height 3.95, and drops to height 1 during a
		// roll.
		Assert.Equal(Lex.position.z - 3.75f, cam.position.z, 3);
		Assert.Equal(3.95f, cam.position.y, 3);
		Assert.StartsWith("render/sec=", GUI.calls.First(c => c.kind == "label").name);
		AudioSource feet = GameObject.Find("lex_run").audio;
		Play.Cmd("key UpArrow 2", "frames 3");
		// Footsteps are stopped by hand just after take-off and must stay silent in the air,
		// starting again only after landing.
		feet.Stop();
		Play.Cmd("frames 15");
		Assert.False(feet.isPlaying);
		Play.Cmd("frames 40");
		Assert.True(feet.isPlaying);
		Play.Cmd("key DownArrow 2", "frames 8");
		Assert.Equal(1f, cam.position.y, 3);
		Play.Cmd("frames 50");
		Put("obs", 1, Lex.position.z + 3);
		Until(() => csGame.downCnt == 1);
		Play.Cmd("frames 2");
		// Hitting a hurdle shakes the camera off the runner's x by more than 0.05.
		Assert.True(Mathf.Abs(cam.position.x - Lex.position.x) > 0.05f);
	}

	[Theory]
	[InlineData(-30f, 370f)]
	[InlineData(-430f, 370f)]
	[InlineData(430f, 30f)]
	public void FieldPositionsWrapInto400(float pos, float want)
	{
		// Positions wrap into 0 to 400, twenty cells of 20: -30 and -430 both give 370, and 430
		// gives 30.
		Assert.Equal(want, csField.ClampFld(pos), 3);
	}

	[Fact]
	public void CellsCountDownwardOnNegatives()
	{
		// Cells are 20 units and floor toward minus infinity: -5 is cell -1, -25 is cell -2 and 25
		// is cell 1.
		Assert.Equal(-1, csField.ConvFPos2MPos(-5f));
		Assert.Equal(-2, csField.ConvFPos2MPos(-25f));
		Assert.Equal(1, csField.ConvFPos2MPos(25f));
		Assert.Equal(-10, csField.GetMCenterPos(-5f));
		// Cell indices wrap into 20: x -1 and z -21 both become 19, giving id 19 + 19 × 20 = 399.
		Assert.Equal(399, csField.GetMapID(-1, -21));
		Assert.Equal(19 + 18 * 20, csField.GetMapID(new Vector3(-5, 0, -25)));
		Vector3 c = csField.ConvMapCipPos(new Vector3(-5, 3, 25));
		Assert.Equal(new[] { 5f, 0f, -5f }, new[] { c.x, c.y, c.z });
	}

	[Theory]
	[InlineData(0, 1, new[] { 2, 4, 6 })]
	[InlineData(90, 1, new[] { 3 })]
	[InlineData(270, -1, new[] { 5 })]
	public void EveryStretchEndsInATurnForItsHeading(int ang, int dir, int[] turns)
	{
		Play.Start();
		// Heading 0 steps along z; 90 and 270 step along x, by +1 and -1.
		int dx = ang == 0 ? 0 : dir, dz = ang == 0 ? 1 : 0;
		for (int n = 0; n < 20; n++) {
			// (210, 0, 210) is cell (10, 10); the map is built 20 times because each build can lay
			// a different stretch.
			csField.MakeMapCip(new Vector3(210, 0, 210), ang);
			int i = 2, k;
			while ((k = csField.GetMapNo(csField.GetMapID(10 + dx * i, 10 + dz * i))) < 2 || k == 7) Assert.True(++i < 18);
			Assert.Contains(k, turns);
		}
	}

	[Fact]
	public void PastTwentyFourCellsTheNextCellChangesTheStage()
	{
		Play.Start();
		int[,] map = (int[,])FieldStatic("mapN").GetValue(null);
		for (int stg = 0; stg < 2; stg++) {
			FieldStatic("chipNum").SetValue(null, 25);
			csField.MakeMapCip(new Vector3(10, 0, 10), 0);
			// The piece at cell (0, 2) is numbered from the current set, 7 and then 17, while the
			// cell after it carries the other set's tens digit, so each pass flips the stage.
			Assert.Equal(7 + stg * 10, map[csField.GetMapID(0, 2), 0]);
			Assert.Equal(1 - stg, map[csField.GetMapID(0, 3), 0] / 10);
		}
	}

	[Theory]
	[InlineData(false, 1)]
	[InlineData(true, -1)]
	public void TheTutorialStretchIsMirroredAfterALeftTurn(bool left, int side)
	{
		Play.Start();
		// Built at cell (10, 10) with 5; side is the x step along which the tutorial stretch runs,
		// +1 to the right and -1 mirrored to the left.
		csField.MakeTutoMapCip(new Vector3(210, 0, 210), 5, left);
		int[,] map = (int[,])FieldStatic("mapN").GetValue(null);
		Assert.Equal(left ? 270 : 90, map[csField.GetMapID(10 + 2 * side, 10), 1]);
		Assert.Equal(left ? 5 : 3, csField.GetMapNo(csField.GetMapID(10 + 7 * side, 10)));
		Assert.True(csField.IsTuto(csField.GetMapID(10 + 3 * side, 10)));
		Assert.False(csField.IsTuto(csField.GetMapID(10 - 3 * side, 10)));
	}

	[Theory]
	[InlineData(0, 1, 29)]
	[InlineData(5, 1, 4)]
	[InlineData(5, 30, 5)]
	public void TheRunLogIsARingReadBackFromTheNewest(int count, int back, int index)
	{
		Play.Start();
		for (int i = 0; i < 30; i++) csGame.runLogP[i] = new Vector3(i, 0, 0);
		csGame.runLogC = count;
		// The log holds 30 entries and back steps from the newest with wrap-around: count 0 and
		// back 1 give 29, count 5 and back 30 give 5.
		Assert.Equal(index, csGame.GetLogP(back).x);
	}
}
