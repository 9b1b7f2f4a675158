/*
 * Starts the ApiServer as a separate dotnet process and routes HttpClient's default proxy to it,
 * so the game's web requests land on that local process. Each test plays against the running
 * server, and most then repeat after disposing it to take the failure paths. Served runs host
 * frames at the pace of the real clock because web replies arrive in real time. The server writes
 * uploads to its own data folder, where tests read them back through Stored or by searching for
 * files.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using DrasaRa.Api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The web service stand-in on a free loopback port, reached through the proxy setting.</summary>
public sealed class ApiServer : IDisposable
{
	readonly Process process;
	/// <summary>
	/// Each instance gets its own temporary folder, which Dispose deletes.
	/// </summary>
	public readonly string Data = Directory.CreateTempSubdirectory("api-data").FullName;

	public ApiServer(string usersFile = null)
	{
		ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
		// Port 0 lets the operating system pick a free port, which the server prints on its
		// output.
		foreach (string a in new[] { Path.Combine(AppContext.BaseDirectory, "ApiServer.dll"), "--port", "0", "--data", Data })
			start.ArgumentList.Add(a);
		if (usersFile != null) { start.ArgumentList.Add("--users"); start.ArgumentList.Add(usersFile); }
		process = Process.Start(start);
		string line;
		Match m = Match.Empty;
		// Reads output lines until the listening line appears; if the output ends first, the match
		// stays failed and the assert stops the test.
		while (!m.Success && (line = process.StandardOutput.ReadLine()) != null)
			m = Regex.Match(line, @"Now listening on: (http://127\.0\.0\.1:\d+)");
		Assert.True(m.Success, "the ApiServer did not start");
		// The proxy is a process-wide static, which Dispose resets.
		HttpClient.DefaultProxy = new WebProxy(m.Groups[1].Value);
	}

	/// <summary>
	/// Returns null for a missing file, so callers wait with IsNullOrEmpty.
	/// </summary>
	public string Stored(string path) { string f = Path.Combine(Data, path); return File.Exists(f) ? File.ReadAllText(f) : null; }

	public void Dispose()
	{
		// The proxy is reset before the kill. The kill takes the whole process tree, and the wait
		// for exit comes before the data folder is deleted.
		HttpClient.DefaultProxy = new WebProxy();
		process.Kill(true);
		process.WaitForExit();
		Directory.Delete(Data, true);
	}
}

public class WebTests
{
	static WebSession Session() { return Host.Find("ServerConnector").GetComponent<WebSession>(); }

	/// <summary>Runs frames at the pace of real time (0.02 s each) until the condition holds, as in play.</summary>
	static void Served(Func<bool> condition)
	{
		// Wall-clock limit of 20 seconds; the condition is checked once more after the loop, so a
		// late success still passes.
		DateTime end = DateTime.Now.AddSeconds(20);
		while (!condition() && DateTime.Now < end) { Host.Frame(); System.Threading.Thread.Sleep(20); }
		Assert.True(condition(), "not served in time");
	}

	[Fact]
	public void SignInKeepsTheUserAndAnUnknownUserTakesTheFailurePath()
	{
		using (new ApiServer())
		{
			Harness.Start(1);
			Served(() => Session().GetUser() != null);
			Assert.Equal(("USERNAME_PLACEHOLDER", "Placeholder Learner", 32), (Session().GetUser().GetUsername(), Session().GetUser().GetDisplayName(), Session().GetUser().GetToken().Length));
			Assert.Contains(Host.Logs, l => l.Contains("status code: 200") && l.Contains("display name: Placeholder Learner") && l.Contains("url: http://dev.studio.example/api/users/authenticate"));
			// The first section's load does not stop the copy of the sign-in four seconds later.
			Harness.Run("wait 5");
			// After five seconds, the signed-in user, display name and token are copied into Game
			// and the session ID.
			Assert.Equal(("USERNAME_PLACEHOLDER", "Placeholder Learner", Session().GetUser().GetToken()), (Game.instance.userID, Game.instance.displayName, WELVEVELData.instance.sessionID));
		}
		// An empty users file leaves the user unknown, so sign-in gets 401 and Game keeps its
		// userID of "test".
		string users = Path.GetTempFileName();
		using (new ApiServer(users))
		{
			Harness.Start(1);
			Served(() => Host.Logs.Contains("There was a problem authenticating the User."));
			Assert.Contains(Host.Logs, l => l.Contains("401 Unauthorized"));
			Harness.Run("wait 5");
			Assert.Null(Session().GetUser());
			Assert.Equal("test", Game.instance.userID);
		}
		File.Delete(users);
		Harness.NoScriptThrew();
	}

	[Fact]
	public void StageCompleteUploadsTheSessionLogAndF6PostsTheTestFile()
	{
		using (ApiServer server = new ApiServer())
		{
			Harness.Start(1);
			Harness.GoToSection("TextCards");
			WELVEVELData.instance.Log("tester", "Note", "a,b");
			Game.instance.StageCompleteFeedback();
			string stored = null;
			// The lambda stores the first matching file's text in stored, found anywhere under the
			// data folder.
			Served(() => !string.IsNullOrEmpty(stored = Directory.GetFiles(server.Data, "*_research_Lesson.csv", SearchOption.AllDirectories).Select(File.ReadAllText).FirstOrDefault()));
			Assert.Equal(WELVEVELData.instance.GetWebLog().Split(Environment.NewLine)[0], stored.Split(Environment.NewLine)[0]);
			string note = stored.Split(Environment.NewLine).First(l => l.Contains(",Note,"));
			// A comma inside a logged field is stored as U+201A, so the row still splits into the
			// same columns; the column at index 2 is skipped.
			Assert.Equal(new[] { WELVEVELData.instance.sessionID, "tester", "Note", "a\u201Ab", "Lesson" }, note.Split(',').Where((v, i) => i != 2));
			Assert.Contains("LoadSection", stored);
			Assert.True(Game.instance.acceptInputs);

			Harness.Run("key F6");
			Served(() => !string.IsNullOrEmpty(server.Stored("some/path/file.csv")));
			Assert.Equal("derp", server.Stored("some/path/file.csv"));
		}
		// With the server gone, the upload fails and logs the posting problem; the five frames let
		// it finish.
		Game.instance.StageCompleteFeedback();
		Served(() => Host.Logs.Contains("There was a problem posting a resource to the web server."));
		Harness.Run("frames 5");
		Harness.NoScriptThrew();
	}

	[Fact]
	public void TheMenusTestRequestShowsTheServersTextOrFailsPolitely()
	{
		using (new ApiServer())
		{
			Harness.Start(0);
			Harness.Until(() => Host.Find("Canvas").activeSelf);
			Harness.Run("send SectionLoader TestLogin");
			Served(() => Host.Find("ContinueButton").activeSelf);
			Assert.StartsWith("Web service stand-in reached", Host.Find("DebugWindow").GetComponent<Text>().text);
			// After a successful test request, ContinueLoad loads level 1. After a failed one, it
			// stays on level 0 with LoadingBlock hidden.
			Harness.Run("send SectionLoader ContinueLoad");
			Assert.Equal(1, Application.loadedLevel);
		}
		Harness.Start(0);
		Harness.Until(() => Host.Find("Canvas").activeSelf);
		Harness.Run("send SectionLoader TestLogin");
		Served(() => Host.Find("ContinueButton").activeSelf);
		Assert.Equal("Login failed.\nPlease retry.", Host.Find("DebugWindow").GetComponent<Text>().text);
		Harness.Run("send SectionLoader ContinueLoad");
		Assert.Equal(0, Application.loadedLevel);
		Assert.False(Host.Find("LoadingBlock").activeSelf);
		Harness.NoScriptThrew();
	}

	[Fact]
	public void TheLogRefusesWithoutASessionPulsesOnItsIntervalAndStampsAsItsCommentsSay()
	{
		Host.Reset();
		WELVEVELData data = null;
		Host.Build(() => data = new GameObject("Data").AddComponent<WELVEVELData>());
		// Log refuses and reports an error until a session ID is set.
		Assert.False(data.Log("Early", ""));
		Assert.Contains("ERROR: TRYING TO LOG, BUT NO SESSION ID SET.", Host.Logs);

		// A 0.5 s pulse fires nothing during the first second without a session. Within 2.05 s
		// after the session is set, it fires at 0.5, 1.0, 1.5 and 2.0, giving four events. After
		// RemovePulse, no more events arrive.
		data.AddPulse("Pulse", null, 0.5f);
		Host.RunFor(1f);
		Assert.Empty(Harness.Events());
		data.sessionID = "s";
		data.sessionIDSet = true;
		Host.RunFor(2.05f);
		Assert.Equal(new[] { "Pulse", "Pulse", "Pulse", "Pulse" }, Harness.Events());
		data.RemovePulse("Pulse");
		Host.RunFor(1f);
		Assert.Equal(4, Harness.Events().Length);

		// Four digits, six dot-separated groups of one to three digits, then the machine ID.
		Assert.Matches(@"^\d{4}(\.\d{1,3}){6}\." + data.machineID + "$", WELVEVELData.GenerateGUID());
		DateTime t = new DateTime(2020, 5, 6, 7, 8, 9, DateTimeKind.Utc);
		// The forward conversion gives milliseconds since customEpoch, while the reverse takes
		// seconds. The round trip matches because t holds whole seconds.
		Assert.Equal((t - WELVEVELData.customEpoch).TotalMilliseconds, WELVEVELData.ConvertToEpochTimestamp(t));
		Assert.Equal(t, WELVEVELData.ConvertFromEpochTimestamp((long)(t - WELVEVELData.customEpoch).TotalSeconds));
		Harness.NoScriptThrew();
	}
}
