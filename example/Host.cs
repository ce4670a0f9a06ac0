// The host example: does the Unity player's part. It builds the scenes (Scenes.cs), drives the
// frame loop and feeds the scripts input read from commands, one a line.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

public static class Host
{
	/// <summary>Starts the game as Unity does, at scene Init, on a screen of that size, printing "scene NAME" at each load.</summary>
	public static void Start(int width = 480, int height = 800)
	{
		Player.Reset();
		Screen.width = width;
		Screen.height = height;
		Scenes.Register();
		// onLoad is set before Boot so the load of Init itself is printed as well.
		Player.onLoad = name => Console.WriteLine("scene " + name);
		Player.Boot("Init");
	}

	/// <summary>
	/// Executes one command per line until the reader returns null at the end of input; nothing
	/// stops it early, and an exception from a bad line ends the run.
	/// </summary>
	public static void Run(TextReader input)
	{
		string line;
		while ((line = input.ReadLine()) != null) Command(line);
	}

	public static void Frames(int n)
	{
		for (int i = 0; i < n; i++) Player.Frame();
	}

	public static void Command(string line)
	{
		// Splits on runs of spaces and tabs, so "tap  10   20" gives three words. Blank lines and
		// lines whose first word starts with # do nothing.
		string[] words = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#")) return;
		// Arguments are parsed with the invariant culture, so "1.5" reads the same in every
		// locale. A missing argument throws IndexOutOfRangeException, and text that is not a
		// number throws FormatException.
		Func<int, float> number = i => float.Parse(words[i], CultureInfo.InvariantCulture);
		switch (words[0]) {
		case "frames":
			Frames((int)number(1));
			break;
		case "key":
			// Enum.Parse is case-sensitive and throws on a name that KeyCode lacks. The key is
			// held for N frames, then released for one more frame so the scripts see the release.
			// For example, "key UpArrow 3" runs 4 frames.
			KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), words[1]);
			Input.SetKey(key, true);
			Frames((int)number(2));
			Input.SetKey(key, false);
			Frames(1);
			break;
		case "tap":
			// The pointer is down for one frame and up for one frame at the same point, with y
			// counted from the top of the screen.
			Input.SetPointer(true, number(1), number(2));
			Frames(1);
			Input.SetPointer(false, number(1), number(2));
			Frames(1);
			break;
		case "drag":
			// The step count is at least 1. "drag 0 0 100 0 4" presses at (0,0), moves through x =
			// 25, 50, 75 and 100, then releases at (100,0), for 6 frames in all.
			int n = Math.Max(1, (int)number(5));
			Input.SetPointer(true, number(1), number(2));
			Frames(1);
			for (int i = 1; i <= n; i++) {
				Input.SetPointer(true, number(1) + (number(3) - number(1)) * i / n, number(2) + (number(4) - number(2)) * i / n);
				Frames(1);
			}
			Input.SetPointer(false, number(3), number(4));
			Frames(1);
			break;
		case "android":
			// After this, pointer input also arrives as touches. No command switches back.
			Application.platform = RuntimePlatform.Android;
			break;
		case "tilt":
			// Sets only the yaw of the gyro's attitude, in degrees.
			Input.gyro.attitude = Quaternion.Euler(0f, number(1), 0f);
			break;
		case "background":
			Player.ApplicationPause(true);
			break;
		case "foreground":
			Player.ApplicationPause(false);
			break;
		case "state":
			Console.WriteLine(State());
			break;
		case "screen":
			Console.Write(ScreenText());
			break;
		default:
			Console.WriteLine("unknown command: " + line);
			break;
		}
	}

	/// <summary>The state line: name=value pairs named as in the scripts.</summary>
	public static string State()
	{
		// Uses the invariant culture so that floats such as timeScale print with a '.'.
		return string.Format(CultureInfo.InvariantCulture,
			"scene={0} frame={1} nScore={2} nDistance={3} nEther={4} runWay={5} spdNo={6} downCnt={7} dieFlg={8} pauseFlg={9} timeScale={10} " +
			"hScore={11} hDistance={12} hEther={13} tPlayed={14} tDistance={15} tEther={16} volBGM={17} volSE={18} language={19} tutoSW={20} lookTuto={21} nNewsID={22} nNewsIDRead={23}",
			Player.loadedLevel, Player.frameCount, csCmn.nScore, csCmn.nDistance, csCmn.nEther, csGame.runWay, csGame.spdNo, csGame.downCnt,
			csCmn.dieFlg, csCmn.pauseFlg, Time.timeScale, csCmn.hScore, csCmn.hDistance, csCmn.hEther, csCmn.tPlayed, csCmn.tDistance, csCmn.tEther,
			csCmn.volBGM, csCmn.volSE, csCmn.language, csCmn.tutoSW, csCmn.lookTuto, csCmn.nNewsID, csCmn.nNewsIDRead);
	}

	/// <summary>The last frame's GUI calls, a line each.</summary>
	public static string ScreenText()
	{
		StringBuilder sb = new StringBuilder();
		foreach (GUICall c in GUI.calls) sb.AppendLine(c.ToString());
		return sb.ToString();
	}
}

public static class Program
{
	public static void Main(string[] args)
	{
		Host.Start();
		// Reads commands from the file named by the first argument, or from standard input when
		// there is none.
		using (TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In) Host.Run(input);
	}
}
