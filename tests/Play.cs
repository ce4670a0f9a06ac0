// Drives the game through the host example, as a player would, with a fresh save folder per test.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
	public static StringWriter Out;
	public static string DataPath;
	static Dictionary<FieldInfo, object> initial;

	static object Copy(object v) { return v is Array a ? a.Clone() : v; }

	/// <summary>A new start of the game: the scripts' statics as on a fresh launch, then scene Init.</summary>
	public static void Start(int width = 480, int height = 800, string dataPath = null)
	{
		if (initial == null) {
			initial = new Dictionary<FieldInfo, object>();
			foreach (Type t in typeof(csCmn).Assembly.GetTypes())
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
					if (!f.IsLiteral && !f.IsInitOnly) initial[f] = Copy(f.GetValue(null));
		}
		foreach (KeyValuePair<FieldInfo, object> kv in initial) kv.Key.SetValue(null, Copy(kv.Value));
		DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "runner-tests", Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", DataPath);
		Out = new StringWriter();
		Console.SetOut(Out);
		Host.Start(width, height);
	}

	/// <summary>A new start from a save whose how-to flags are as given.</summary>
	public static void StartSaved(bool lookTuto, bool tutoSW = false, int width = 480, int height = 800)
	{
		Start();
		Cmd("frames 5");
		csCmn.lookTuto = lookTuto;
		csCmn.tutoSW = tutoSW;
		csCmn.Save();
		Start(width, height, DataPath);
	}

	public static void Cmd(params string[] lines) { foreach (string l in lines) Host.Command(l); }

	/// <summary>A value from the host's state line.</summary>
	public static string State(string key)
	{
		return Host.State().Split(' ').Select(p => p.Split('=')).First(p => p[0] == key)[1];
	}

	public static List<GUICall> Drawn(string name) { return GUI.calls.Where(c => c.name == name).ToList(); }
}
