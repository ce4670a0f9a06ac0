// The scenes, built in code as the Unity editor would have laid them out, with blank placeholder
// art: every texture is an empty Texture2D named after its field, sized where a script reads it.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class Scenes
{
	/// <summary>
	/// Width and height by field name. Tex gives any name not found here, even after trimming
	/// digits, a 64x64 texture.
	/// </summary>
	static readonly Dictionary<string, int[]> sizes = new Dictionary<string, int[]> {
		{ "imgBg", new[] { 480, 800 } }, { "imgTitleBg", new[] { 480, 400 } }, { "imgWin", new[] { 315, 315 } },
		{ "imgLine", new[] { 352, 8 } }, { "imgLang", new[] { 512, 256 } }, { "imgCredit", new[] { 512, 256 } },
		{ "imgNoNews", new[] { 512, 512 } }, { "imgGoButton", new[] { 429, 139 } }, { "imgBackButton", new[] { 115, 115 } },
		{ "imgConnecting", new[] { 256, 64 } }, { "texLoad", new[] { 512, 128 } }, { "imgGearAnim", new[] { 582, 450 } },
		{ "imgGearBase", new[] { 291, 61 } }, { "imgBarBase", new[] { 316, 51 } }, { "imgBar", new[] { 316, 51 } },
		{ "imgBarCursor", new[] { 59, 59 } }, { "imgTuto", new[] { 512, 512 } }, { "imgCtrl", new[] { 332, 376 } },
		{ "imgLang_P", new[] { 512, 512 } }, { "imgLang_M", new[] { 512, 256 } }, { "imgLang_R", new[] { 360, 49 } },
		{ "imgDistanceNo", new[] { 330, 36 } }, { "imgDistanceAnim", new[] { 280, 430 } }, { "imgTank", new[] { 72, 74 } },
	};
	/// <summary>How many textures each array field holds.</summary>
	static readonly Dictionary<string, int> counts = new Dictionary<string, int> {
		{ "imgLang", 4 }, { "imgCoin", 27 }, { "imgEtherEff", 13 }, { "imgTuto", 9 }, { "imgCtrl", 8 },
	};

	public static Texture2D Tex(string name)
	{
		// Tex tries the exact name first, then the name with its trailing digits removed.
		// "imgLang2" takes imgLang's 512x256, and "imgCoin5" falls through to 64x64 because
		// imgCoin is not listed.
		string key = sizes.ContainsKey(name) ? name : name.TrimEnd("0123456789".ToCharArray());
		int[] wh = sizes.TryGetValue(key, out int[] s) ? s : new[] { 64, 64 };
		return new Texture2D(wh[0], wh[1]) { name = name };
	}

	/// <summary>Gives every empty texture, texture array, skin and sound field of a script its placeholder.</summary>
	static T Fill<T>(T script) where T : Component
	{
		foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance)) {
			// Fields that already hold a value are kept. Only public instance fields of T are
			// visited, so private fields stay null.
			if (f.GetValue(script) != null) continue;
			if (f.FieldType == typeof(Texture2D)) f.SetValue(script, Tex(f.Name));
			else if (f.FieldType == typeof(Texture2D[])) {
				// Every Texture2D[] field must be listed in counts, or this throws
				// KeyNotFoundException. The elements are named field name plus index, so imgCoin
				// holds "imgCoin0" through "imgCoin26".
				Texture2D[] a = new Texture2D[counts[f.Name]];
				for (int i = 0; i < a.Length; i++) a[i] = Tex(f.Name + i);
				f.SetValue(script, a);
			}
			else if (f.FieldType == typeof(GUISkin)) {
				GUISkin skin = new GUISkin { name = f.Name };
				// GUI.Button records the skin's button background name, so the screen output shows
				// each button under its skin field's name.
				skin.button.normal.background = Tex(f.Name);
				f.SetValue(script, skin);
			}
			else if (f.FieldType == typeof(AudioClip)) f.SetValue(script, new AudioClip { name = f.Name });
		}
		return script;
	}

	static GameObject Obj(string name, GameObject parent, float x, float y, float z)
	{
		GameObject go = new GameObject(name);
		// x, y and z are an offset from the parent when one is given; otherwise they are the world
		// position.
		if (parent != null) go.transform.parent = parent.transform;
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	/// <summary>
	/// Only components added through here get placeholder art. Components added with AddComponent
	/// directly, such as csInput, csLex and csCoin, keep their fields as they are.
	/// </summary>
	static T Add<T>(GameObject go) where T : Component, new() { return Fill(go.AddComponent<T>()); }

	static BoxCollider Box(GameObject go, float cx, float cy, float cz, float sx, float sy, float sz, bool trigger)
	{
		BoxCollider b = go.AddComponent<BoxCollider>();
		b.center = new Vector3(cx, cy, cz);
		b.size = new Vector3(sx, sy, sz);
		b.isTrigger = trigger;
		return b;
	}

	/// <summary>
	/// Every scene starts with one. texW comes from the "tex_w" resource, so Register must run
	/// before any scene is built.
	/// </summary>
	static void Wipe()
	{
		csWipe w = Add<csWipe>(Obj("Wipe", null, 0, 0, 0));
		w.texW = (Texture2D)Resources.Load("tex_w");
	}

	static void Menu<T>(string name) where T : Component, new()
	{
		Wipe();
		GameObject go = Obj(name, null, 0, 0, 0);
		Add<T>(go);
		go.AddComponent<AudioSource>();
	}

	/// <summary>
	/// Host.Start calls this before Player.Boot. Each scene is a delegate that builds fresh objects
	/// at every load. Four atlases, main_menu0 through main_menu3, and four DataLang objects are
	/// registered as resources.
	/// </summary>
	public static void Register()
	{
		Player.AddResource("tex_w", Tex("tex_w"));
		for (int i = 0; i < 4; i++) {
			// Atlases are 1024x512 and do not go through Tex, so the sizes table does not apply to
			// them.
			Texture2D atlas = new Texture2D(1024, 512) { name = "main_menu" + i };
			Player.AddResource(atlas.name, atlas);
			GameObject lang = new GameObject("DataLang" + i);
			Add<csDataLang>(lang);
			Player.AddResource(lang.name, lang);
		}
		Player.AddScene("Init", () => { Wipe(); Add<csInit>(Obj("Init", null, 0, 0, 0)); });
		Player.AddScene("Title", () => Menu<csTitle>("Title"));
		Player.AddScene("Score", () => Menu<csScore>("Score"));
		Player.AddScene("Option", () => Menu<csOption>("Option"));
		Player.AddScene("Credit", () => Menu<csCredit>("Credit"));
		Player.AddScene("Game", Game);
	}

	static void Game()
	{
		Wipe();

		// Lex starts at (10,0,10), inside StartRoad's box, which spans x 8..12 and z -10..40 with
		// its top at y 0.
		GameObject lex = Obj("Lex", null, 10, 0, 10);
		Add<csGame>(lex);
		lex.AddComponent<csInput>();
		CharacterController cc = lex.AddComponent<CharacterController>();
		// With center y 0.7 and height 1.4, the capsule spans y 0..1.4, so it starts resting on
		// the road top at y 0.
		cc.center = new Vector3(0, 0.7f, 0);
		cc.radius = 0.4f;
		cc.height = 1.4f;
		lex.AddComponent<AudioSource>();
		GameObject run = Obj("lex_run", lex, 0, 0, 0);
		Animation act = run.AddComponent<Animation>();
		// Clip lengths are in seconds; the scripts play clips by these names.
		act.AddClip("run", 0.6667f, true);
		act.AddClip("jump_start", 0.3f, false);
		act.AddClip("jump_art_time", 0.5f, true);
		act.AddClip("jump_land", 0.3f, false);
		act.AddClip("rolling", 0.8f, false);
		run.AddComponent<csLex>();
		run.AddComponent<AudioSource>();
		Obj("eff_lex_dash", lex, 0, 0, 0).AddComponent<Animation>().AddClip("Take 001", 1f, false);

		Obj("Directional light", null, 0, 10, 0).transform.rotation = Quaternion.Euler(30, 0, 0);
		GameObject cam = Obj("Main Camera", null, 8, 8, 17);
		cam.AddComponent<Camera>();
		cam.AddComponent<csCamera>();
		Obj("EtherCamera", null, 0, 0, 0).AddComponent<Camera>();

		csField field = Add<csField>(Obj("Field", null, 0, 0, 0));
		field.stg1 = Pieces("stg1");
		field.stg2 = Pieces("stg2");
		field.stg3 = new GameObject[0];
		field.obs = new GameObject[5];
		for (int i = 0; i < 5; i++) {
			GameObject o = Obj("obs" + i, null, 0, 0, 0);
			// Obstacles 0 to 2 are ObsDown triggers 0.6 high; obstacle 2 is 2 wide and centred at
			// x -1, so it covers only x -2..0. Obstacles 3 and 4 are solid ObsDead boxes spanning
			// y 0.5..2.5, which a 1.4-tall capsule standing at y 0 runs into.
			if (i < 3) {
				o.tag = "ObsDown";
				Box(o, i == 2 ? -1 : 0, 0.3f, 0, i == 2 ? 2 : 4, 0.6f, 0.5f, true);
			} else {
				o.tag = "ObsDead";
				Box(o, 0, 1.5f, 0, 4, 2, 0.5f, false);
			}
			field.obs[i] = Player.Prefab(o);
		}
		field.coin = new GameObject[3];
		// Coin i gets id i and scores[i] points, so coin2 is worth 500.
		int[] scores = { 100, 200, 500 };
		for (int i = 0; i < 3; i++) {
			GameObject c = Obj("coin" + i, null, 0, 0, 0);
			csCoin coin = c.AddComponent<csCoin>();
			coin.id = i;
			coin.score = scores[i];
			Box(c, 0, 0.5f, 0, 1, 1, 1, true);
			GameObject child = Obj("coin_base", c, 0, 0, 0);
			child.AddComponent<MeshRenderer>().enabled = false;
			Obj("coin_model", child, 0, 0, 0).AddComponent<MeshRenderer>().enabled = false;
			field.coin[i] = Player.Prefab(c);
		}
		GameObject eth = Obj("eth1", null, 0, 0, 0);
		eth.AddComponent<csEther>();
		Box(eth, 0, 0.5f, 0, 1, 1, 1, true);
		field.eth1 = Player.Prefab(eth);

		GameObject road = Obj("StartRoad", null, 10, 0, 15);
		// The road and every piece share layer 8, which a Physics.Raycast mask selects with bit 1
		// << 8 = 256.
		road.layer = 8;
		Box(road, 0, -0.5f, 0, 4, 1, 50, false);

		GameObject boss = Obj("Boss", null, 10, 0, 0);
		Add<csBoss>(boss);
		boss.tag = "ObsDead";
		// The boss's trigger box starts disabled, so it neither blocks nor triggers until a script
		// enables it.
		Box(boss, 0, 1, 0, 4, 2, 1.5f, true).enabled = false;
		Obj("shadow", boss, 0, 0, 0);
		Animation bact = Obj("forsken_04_run", boss, 0, 0, 0).AddComponent<Animation>();
		bact.AddClip("run", 0.6667f, true);
		bact.AddClip("idol", 1f, true);
		bact.AddClip("falling", 1f, true);
		bact.AddClip("land", 0.5f, false);
		bact.AddClip("atkU", 0.6f, false);
		bact.AddClip("atkD", 0.6f, false);

		Add<csCockpit>(Obj("Cockpit", null, 0, 0, 0));
	}

	/// <summary>Road pieces of kinds 0..7: boxes 1 deep with the top at y 0 in a 20x20 cell, road 4 wide.</summary>
	static GameObject[] Pieces(string set)
	{
		GameObject[] pieces = new GameObject[8];
		for (int k = 0; k < 8; k++) {
			GameObject go = Obj(set + "_" + k, null, 0, 0, 0);
			go.layer = 8;
			go.AddComponent<csFldChip>();
			Obj("model", go, 0, 0, 0).AddComponent<MeshRenderer>().enabled = false;
			// Each flag adds a 12-long arm from the cell centre: south z -10..2, north z -2..10,
			// west x -10..2, east x -2..10. Kind 2 joins a south arm and a west arm, and kind 5
			// joins a north arm and an east arm.
			bool south = k == 2 || k == 4 || k == 6, west = k == 2 || k == 3, north = k == 3 || k == 5, east = k == 4 || k == 5;
			// Kinds 0 and 7 are the same straight box the full 20 long.
			if (k == 0 || k == 7) Box(go, 0, -0.5f, 0, 4, 1, 20, false);
			if (k == 1) {
				// Kind 1 has two 6-long stubs at z -10..-4 and 4..10, leaving an 8-long gap whose
				// floor box lies at y -13..-12.
				Box(go, 0, -0.5f, -7, 4, 1, 6, false);
				Box(go, 0, -0.5f, 7, 4, 1, 6, false);
				Box(go, 0, -12.5f, 0, 4, 1, 8, false);
			}
			if (south) Box(go, 0, -0.5f, -4, 4, 1, 12, false);
			if (north) Box(go, 0, -0.5f, 4, 4, 1, 12, false);
			if (west) Box(go, -4, -0.5f, 0, 12, 1, 4, false);
			if (east) Box(go, 4, -0.5f, 0, 12, 1, 4, false);
			// Kind 6 adds a 20-wide box along x across its south arm.
			if (k == 6) Box(go, 0, -0.5f, 0, 20, 1, 4, false);
			pieces[k] = Player.Prefab(go);
		}
		return pieces;
	}
}
