/*
 * Runs the title's news feature against files served from a stubs/news folder, named by the
 * WWW_ROOT environment variable, or from a temp copy whose English news XML can be replaced. The
 * tests check fetching once per language, storing the news id, the unread mark, the dialog with
 * its image cached in the save folder, and the fallbacks for missing or incomplete news. Dispose
 * clears WWW_ROOT after each test, so later tests run with no news served.
 */
using System;
using System.IO;
using Xunit;

public class NewsTests : IDisposable
{
	/// <summary>
	/// The folder under the served root that holds the news files.
	/// </summary>
	const string Dir = "news-host.example/mobile_news/horizon_android/";

	static string Served()
	{
		string dir = AppContext.BaseDirectory;
		while (!Directory.Exists(Path.Combine(dir, "stubs/news"))) dir = Path.GetDirectoryName(dir);
		return Path.Combine(dir, "stubs/news");
	}

	/// <summary>Serves a temp copy of stubs/news, its English news replaced by xml when given.</summary>
	static string Serve(bool copy, string xml = null)
	{
		string root = Served();
		if (copy) {
			// Each copy goes into a new GUID-named temp folder, so a test's rewrites never reach
			// the shared stubs.
			string to = Path.Combine(Path.GetTempPath(), "runner-tests", Guid.NewGuid().ToString("N"));
			foreach (string f in Directory.GetFiles(Path.Combine(root, Dir))) {
				Directory.CreateDirectory(Path.Combine(to, Dir));
				File.Copy(f, Path.Combine(to, Dir, Path.GetFileName(f)));
			}
			root = to;
			if (xml != null) File.WriteAllText(Path.Combine(root, Dir, "en_NEWS.xml"), xml);
		}
		Environment.SetEnvironmentVariable("WWW_ROOT", root);
		return root;
	}

	public void Dispose() { Environment.SetEnvironmentVariable("WWW_ROOT", null); }

	[Fact]
	public void TitleFetchesTheNewsOncePerLanguageStoresItAndMarksItUnread()
	{
		string root = Serve(true);
		Play.Start();
		Play.Cmd("frames 60");
		Assert.Equal("2", Play.State("nNewsID"));
		Assert.Single(Play.Drawn("imgExMark"));
		// The served news is changed to id 5, yet after a visit to Score the id stays 2: news is
		// fetched once per language.
		File.WriteAllText(Path.Combine(root, Dir, "en_NEWS.xml"), "<news><id>5</id></news>");
		Play.Cmd("tap 350 535", "frames 90", "tap 417 740", "frames 90");
		Assert.Equal("Title", Play.State("scene"));
		Assert.Equal("2", Play.State("nNewsID"));
		// Options, the language gear turned to Japanese, back: its news has the lower id 1
		Play.Cmd("tap 424 743", "frames 90", "drag 200 540 260 540 5", "frames 60", "tap 417 740", "frames 90");
		Assert.Equal("0", Play.State("language"));
		// Switching to Japanese fetches its news, whose id 1 is stored even though it is lower,
		// and the unread mark returns.
		Assert.Equal("1", Play.State("nNewsID"));
		Assert.Single(Play.Drawn("imgExMark"));
		Environment.SetEnvironmentVariable("WWW_ROOT", null);
		// Without a server, the restart keeps the stored id and language from the save.
		Play.Start(dataPath: Play.DataPath);
		Play.Cmd("frames 60");
		Assert.Equal("1", Play.State("nNewsID"));
		Assert.Equal(0, csCmn.nNewsLang);
	}

	[Fact]
	public void NewsButtonOpensTheDialogCachesTheImageAndMarksItRead()
	{
		Serve(false);
		Play.Start();
		Play.Cmd("frames 60", "tap 120 535", "frames 5");
		// The dialog opens from under 300 wide to 300 over 30 frames, and opening it marks id 2
		// read and caches the image as news.png.
		Assert.InRange(Play.Drawn("news_en")[0].rect.width, 1, 299);
		Play.Cmd("frames 30");
		Assert.Equal(300, Play.Drawn("news_en")[0].rect.width);
		Assert.Empty(Play.Drawn("imgExMark"));
		Assert.Equal("2", Play.State("nNewsIDRead"));
		Assert.True(File.Exists(Path.Combine(Play.DataPath, "news.png")));
		Play.Cmd("tap 240 510");
		Assert.Contains("OpenURL http://www.game-site.example/news/en/2.html", Play.Out.ToString());
		// Tapping outside the dialog closes it.
		Play.Cmd("tap 350 280", "frames 30");
		Assert.Empty(Play.Drawn("news_en"));
		Play.Start(dataPath: Play.DataPath);
		Play.Cmd("frames 60");
		Assert.Empty(Play.Drawn("imgExMark"));
		Play.Cmd("tap 120 535", "frames 30");
		Assert.Equal(225, Play.Drawn("news")[0].rect.height);
	}

	[Fact]
	public void NewsWithoutUrlGoesToTheSite()
	{
		// This news has no link element, so the dialog's button opens the site instead.
		Serve(true, "<news><id>3</id><image>/news_en.png</image></news>");
		Play.Start();
		Play.Cmd("frames 60", "tap 120 535", "frames 30", "tap 240 510");
		Assert.Contains("OpenURL " + csTitle.strSiteURL, Play.Out.ToString());
	}

	[Theory]
	[InlineData(null)]
	[InlineData("<news><id>3</id>")]
	public void WithoutNewsTheTitleShowsTheNoNewsImageAndStoresNothing(string xml)
	{
		// With null no news is served at all; the other case is XML cut short. Both count as no
		// news.
		if (xml != null) Serve(true, xml);
		Play.Start();
		Play.Cmd("frames 60");
		Assert.Empty(Play.Drawn("imgExMark"));
		Play.Cmd("tap 120 535", "frames 30");
		Assert.Equal(384, Play.Drawn("imgNoNews")[0].rect.width);
		Assert.Empty(Play.Drawn("imgGoButton"));
		Assert.Equal("0", Play.State("nNewsID"));
		Assert.False(File.Exists(Path.Combine(Play.DataPath, "news.png")));
		// The dialog closes and the Score button still works afterwards.
		Play.Cmd("tap 380 200", "frames 30", "tap 350 535", "frames 90");
		Assert.Equal("Score", Play.State("scene"));
	}
}
