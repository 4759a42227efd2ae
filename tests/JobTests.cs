/*
 * Drives Player end to end under xUnit: each test writes a catalogue and a copy of the MP3 into
 * its own temp folder, serves them with RingtoneServer on its own port, points the data and phone
 * folders there and captures console output. Tests then issue commands and check the returned
 * screen, MainLogic state, saved files, the log and what the stub activity recorded. Runs are
 * serial because Engine, Console and those folder settings are static.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using com.unity3d.player;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests : IDisposable
{
	/// <summary>
	/// Each new instance takes the next port, and xUnit builds one instance per test, so no two
	/// tests share an address.
	/// </summary>
	static int port = 18080;
	string url = "http://127.0.0.1:" + port++ + "/";
	/// <summary>
	/// Read once from the build output and copied into every test's media folder.
	/// </summary>
	static readonly byte[] tone = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "media", "A tone.mp3"));
	string folder = Directory.CreateTempSubdirectory().FullName;
	StringWriter log = new StringWriter();
	HttpListener server;

	/// <summary>
	/// The files exist before the server starts, and the paths and console are set before Player is
	/// built, so its first frames already see them and log here; the closing wait gives those first
	/// frames a run.
	/// </summary>
	Player Start(string catalogue, int theme_index = 0)
	{
		// The frames hold this pool thread; the server and downloads need others.
		ThreadPool.SetMinThreads(8, 8);
		File.WriteAllText(Path.Combine(folder, "catalogue.tsv"), catalogue);
		File.WriteAllBytes(Path.Combine(Directory.CreateDirectory(Path.Combine(folder, "media")).FullName, "A tone.mp3"), tone);
		server = RingtoneServer.Start(url, folder);
		Application.data_path = Path.Combine(folder, "data");
		android.os.Environment.storage = Path.Combine(folder, "phone");
		Console.SetOut(log);
		Player player = new Player(url, theme_index);
		player.Command("wait");
		return player;
	}

	/// <summary>
	/// One tab-separated row per song: app id, name, artist, about, tags, file; for example,
	/// Rows("13", 1) gives 13, Song 13.1, Artist 1, About 1, tags, A tone.mp3. The server keeps the
	/// rows whose first column is the app id and drops that column.
	/// </summary>
	static string Rows(string app_id, int count, string file = "A tone.mp3")
	{
		return string.Concat(Enumerable.Range(1, count).Select(i => $"{app_id}\tSong {app_id}.{i}\tArtist {i}\tAbout {i}\ttags\t{file}\n"));
	}

	/// <summary>
	/// Opens the use popup on the only song of app 13.
	/// </summary>
	Player Use()
	{
		Player player = Start(Rows("13", 1));
		player.Command("ringtones");
		player.Command("use 1");
		return player;
	}

	void AssertCopyOfTheSong(string path)
	{
		Assert.Equal(Path.Combine(folder, "phone", "media"), Path.GetDirectoryName(path));
		Assert.Equal(tone, File.ReadAllBytes(path));
	}

	public void Dispose()
	{
		server.Close();
	}

	[Fact]
	public void StartLoadsTheListOfTheThemesApp()
	{
		// Both apps are served, but theme 0 lists only app 13's two songs.
		Player player = Start(Rows("13", 2) + Rows("14", 3));
		string screen = player.Command("ringtones");
		Assert.Contains("  1. Song 13.1 - Artist 1 | About 1 |", screen);
		Assert.Contains("  2. Song 13.2 - Artist 2 | About 2 |", screen);
		Assert.DoesNotContain("  3. ", screen);
	}

	[Fact]
	public void EnactThemeGivesTheSceneTheThemesLook()
	{
		Player player = Start(Rows("13", 2) + Rows("14", 1), 1);
		ThemeRules rules = player.theme_rules;
		ThemeDefinition theme = rules.themes[1];
		Assert.Equal(theme.headers, rules.headers[0].color);
		Assert.Same(theme.backgrounds, rules.backgrounds[0].sprite);
		Assert.Same(theme.fonts, rules.fonts[0].font);
		Assert.Equal("Night", rules.name_texts[0].text);
		Assert.Equal(theme.selected_color, rules.selected_color_buttons[0].colors.pressedColor);
		Assert.Equal(theme.progress_color, rules.playing_circle_color.color);
		Assert.Equal("14", player.main_logic.app_id);
		Assert.Equal("Song 14.1", player.main_logic.songs.Single().name);
	}

	[Fact]
	public void RingtonesShowsTheListAndBackOrEscapeReturns()
	{
		Player player = Start(Rows("13", 1));
		Assert.StartsWith("[song list]", player.Command("ringtones"));
		Assert.StartsWith("[main menu]", player.Command("back"));
		player.Command("ringtones");
		Assert.StartsWith("[main menu]", player.Command("escape"));
	}

	[Fact]
	public void PagesHoldAHundredSongs()
	{
		Player player = Start(Rows("13", 150));
		string first = player.Command("ringtones");
		Assert.StartsWith("[song list] theme: Daylight\n  1. Song 13.1 ", first);
		Assert.EndsWith(" 100. Song 13.100 - Artist 100 | About 100 | progress 0.00 time 0.00\n  (Next)\n", first);
		string second = player.Command("next");
		// The second page numbers its 50 cells from 1 again, after (Previous).
		Assert.StartsWith("[song list] theme: Daylight\n  (Previous)\n  1. Song 13.101 ", second);
		Assert.EndsWith(" 50. Song 13.150 - Artist 150 | About 150 | progress 0.00 time 0.00\n", second);
		Assert.Equal(first, player.Command("previous"));
	}

	[Fact]
	public void MoreAppsAndMoreRingtonesOpenTheirAddresses()
	{
		Player player = Start(Rows("13", 1));
		player.Command("moreapps");
		player.Command("moreringtones");
		Assert.Contains("open " + player.main_logic.more_apps_url + "\n", log.ToString());
		Assert.Contains("open http://www.ringtones.example\n", log.ToString());
	}

	[Fact]
	public void AnAppWithNoSongsShowsAnEmptyList()
	{
		// Only app 14 has rows, so theme 0's list holds no cells and the screen is its single
		// header line.
		Player player = Start(Rows("14", 1));
		Assert.Equal("[song list] theme: Daylight\n", player.Command("ringtones"));
	}

	[Fact]
	public void PlayDownloadsSavesAndPlaysTheSongAndASecondTapStopsIt()
	{
		Player player = Start(Rows("13", 2));
		player.Command("ringtones");
		SongCellLogic cell = player.main_logic.songs[0].cell;
		AudioSource source = player.main_logic.GetComponent<AudioSource>();
		player.Command("play 1");
		Assert.Equal(tone, File.ReadAllBytes(Path.Combine(folder, "data", "0.mp3")));
		Assert.Same(player.main_logic.songs[0].clip, source.clip);
		// The progress read right after play must be at least 0.01 and must grow by at least 0.01
		// more over the wait.
		float played = cell.song_time_image.fillAmount;
		player.Command("wait");
		Assert.InRange(played, 0.01f, cell.song_time_image.fillAmount - 0.01f);
		player.Command("play 1");
		Assert.False(source.isPlaying);
		Assert.Equal(0.0f, cell.progress_image.fillAmount + cell.song_time_image.fillAmount);
		player.Command("play 1");
		// Four waits add 120 frames, two seconds at 1/60 s, after which playback is expected to
		// have ended by itself.
		for (int i = 0; i < 4; i++)
		{
			player.Command("wait");
		}
		Assert.False(source.isPlaying);
		Assert.Equal(-1, player.main_logic.to_play_index);
		Assert.Equal(0.0f, cell.song_time_image.fillAmount);
	}

	[Fact]
	public void PlayingAMissingFileLogsTheServersError()
	{
		Player player = Start(Rows("13", 1, "missing.mp3"));
		player.Command("ringtones");
		player.Command("play 1");
		// The stub WWW puts the status code and reason into error; the test expects that text in
		// the log.
		Assert.Contains("404 Not Found\n", log.ToString());
		Assert.Null(player.main_logic.songs[0].clip);
		Assert.False(File.Exists(Path.Combine(folder, "data", "0.mp3")));
		Assert.StartsWith("[main menu]", player.Command("back"));
	}

	[Fact]
	public void UseWaitsForTheSongAndEscapeClosesIt()
	{
		Player player = Start(Rows("13", 1));
		player.Command("ringtones");
		// Called directly, so no frame runs before the check, and the buttons are expected to be
		// off until the song is in.
		player.main_logic.songs[0].cell.UseClicked();
		Assert.All(player.use_canvas.buttons, button => Assert.False(button.interactable));
		Assert.StartsWith("[song list]", player.Command("escape"));
		Assert.False(player.use_canvas.gameObject.activeSelf);
		player.Command("use 1");
		Assert.All(player.use_canvas.buttons, button => Assert.True(button.interactable));
	}

	[Theory]
	[InlineData("ringtone", "Ringtone set!")]
	[InlineData("alarm", "Alarm tone added!")]
	[InlineData("notification", "Notification tone set!")]
	public void UseSetsTheSongAsThePhonesTone(string command, string message)
	{
		Player player = Use();
		string screen = player.Command(command);
		// Each command matches a PluginActivity field name, read by reflection: [0] is the copied
		// path, [1] the title.
		string[] held = (string[])typeof(PluginActivity).GetField(command).GetValue(UnityPlayer.currentActivity);
		AssertCopyOfTheSong(held[0]);
		Assert.Equal("Song 13.1", held[1]);
		Assert.Contains("  [" + message + "]\n", screen);
	}

	[Fact]
	public void ShareHandsTheCopyToTheActivity()
	{
		Player player = Use();
		Song song = player.main_logic.songs[0];
		// Share is called directly; the wait then gives anything it starts 30 frames.
		RingTonePlugin.Instance().Share(song.clip, ".mp3", song.id);
		player.Command("wait");
		AssertCopyOfTheSong(UnityPlayer.currentActivity.shared);
	}
}
