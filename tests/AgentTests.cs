/*
 * Runs the agent and the scanning host as separate processes against a document server started in
 * the constructor, then checks the server's store folder, the scan folder and the job logs read
 * back through VizLogger. Each test gets its own profile key and scan folder, both named with a
 * fresh GUID. A run's log is found by comparing all log paths before and after it, so each run
 * made through RunAgent must close exactly one new log. The dialog test instead runs in process,
 * after setting the link helper's private login fields by reflection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CALROFENFlexAgent;
using Xunit;
using ZenbeRix;

public class AgentTests : IDisposable
{
	readonly DocumentServer.DocumentServer m_server;
	readonly string m_url;
	readonly string m_store;
	readonly string m_profile = "Software\\ZenbeRixTests\\Profile" + Guid.NewGuid().ToString("N");
	readonly string m_scans = Path.Combine(TestFolders.Root, "scans-" + Guid.NewGuid().ToString("N"));

	static AgentTests()
	{
		TestFolders.UseOwnLogFolder();
	}

	/// <summary>
	/// xUnit makes a new instance for each test, so the server, store, profile key and scan folder
	/// are never shared, and Dispose runs after each test.
	/// </summary>
	public AgentTests()
	{
		m_server = TestFolders.StartServer(out m_url, out m_store);
		Directory.CreateDirectory(m_scans);
	}

	public void Dispose()
	{
		m_server.Stop();
		// Passing false lets this step pass for a test that never wrote the profile key.
		Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(m_profile, false);
	}

	/// <summary>
	/// Starts exe from the test output folder under mono, with each argument in double quotes, and
	/// fails the test if it runs past 60 s.
	/// </summary>
	static int Run(string exe, params string[] args)
	{
		ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe) + "\" " +
			string.Join(" ", args.Select(a => "\"" + a + "\"")));
		start.UseShellExecute = false;
		using (Process process = Process.Start(start))
		{
			Assert.True(process.WaitForExit(60000), exe + " did not end");
			return process.ExitCode;
		}
	}

	/// <summary>
	/// The scanning host takes its arguments in this order: key, server URL, account, password,
	/// target folder, target handle, user handle, then the metadata and time-stamp flags.
	/// </summary>
	void WriteProfile(string password, int setMetadata, int useTimeStamp, string account = "scanner")
	{
		Assert.Equal(0, Run("ScanHost.exe", "profile", m_profile, m_url, account, password, "/Scans", "Collection-12", "User-3",
			setMetadata.ToString(), useTimeStamp.ToString()));
	}

	/// <summary>
	/// Each line after the first names an image created with the text "page i": nFiles 2 gives
	/// scan_1.jpg holding "page 1" and scan_2.jpg holding "page 2", and nFiles 0 gives a one-line
	/// job. The job is always job.job, so each call overwrites the last.
	/// </summary>
	string WriteJob(string firstLine, int nFiles, string name = "scan_")
	{
		string jobFile = Path.Combine(m_scans, "job.job");
		List<string> lines = new List<string> { firstLine };
		for (int i = 1; i <= nFiles; i++)
		{
			lines.Add(Path.Combine(m_scans, name + i + ".jpg"));
			File.WriteAllText(lines[i], "page " + i);
		}
		File.WriteAllLines(jobFile, lines);
		return jobFile;
	}

	static HashSet<string> AllLogs()
	{
		VizLogger logger = new VizLogger();
		HashSet<string> logs = new HashSet<string>();
		for (int a = logger.GetNumberOfLogApps() - 1; a >= 0; a--)
		{
			string app = logger.GetAppID(a);
			for (int i = logger.GetNumberOfLogfiles(app) - 1; i >= 0; i--)
			{
				// Entries have the form "app|index|path", so none of these parts may contain '|'.
				logs.Add(app + "|" + i + "|" + logger.GetLogFullPath(app, i));
			}
		}
		return logs;
	}

	// Runs the agent and gives back its exit code and the one job log that the run closed: app, index and full text.
	static int RunAgent(out string app, out int index, out string log, params string[] args)
	{
		// Logs are matched by full path alone, so an old log still counts as old even if its app
		// or index listing changed.
		HashSet<string> before = new HashSet<string>(AllLogs().Select(l => l.Split('|')[2]));
		int exitCode = Run("CALROFENFlexAgent.exe", args);
		// Single throws unless the run closed exactly one new log.
		string[] added = AllLogs().Where(l => !before.Contains(l.Split('|')[2])).Single().Split('|');
		app = added[0];
		index = int.Parse(added[1]);
		log = File.ReadAllText(added[2]);
		return exitCode;
	}

	[Fact]
	public void UploadWithoutMetadataStoresEachFileAndDeletesTheJob()
	{
		WriteProfile("s3cret", 0, 0);
		// The ampersand in the name checks that the title reaches the server escaped as &amp;.
		string jobFile = WriteJob(m_profile, 2, "R&D scan_");
		string app, log;
		int index;
		Assert.Equal(0, RunAgent(out app, out index, out log, jobFile));

		// The store keeps each request as a .xml file beside its upload. Listing order isn't
		// defined, so the requests are sorted before request i is paired with "page i+1".
		string[] requests = Directory.GetFiles(m_store, "*.xml").Select(File.ReadAllText).OrderBy(r => r).ToArray();
		Assert.Equal(2, requests.Length);
		for (int i = 0; i < 2; i++)
		{
			Assert.Contains("<classType>com.xerox.xcm.falcon.Document</classType>", requests[i]);
			Assert.Matches("<title>R&amp;D scan_" + (i + 1) + @"\.jpg</title><summary>[^<]+</summary>", requests[i]);
			Assert.Contains("<parent>Collection-12</parent>", requests[i]);
			Assert.Contains("<owner>User-3</owner>", requests[i]);
			// The filename element is entity-decoded so the stored copy can be found under its
			// real name.
			string stored = Path.Combine(m_store, System.Net.WebUtility.HtmlDecode(
				System.Text.RegularExpressions.Regex.Match(requests[i], "<filename>([^<]+)</filename>").Groups[1].Value));
			Assert.Equal("page " + (i + 1), File.ReadAllText(stored));
		}
		Assert.Empty(Directory.GetFiles(m_scans));
		VizLogger logger = new VizLogger();
		string summary = logger.GetLogSummary(app, index);
		Assert.True(logger.GetSummaryStatus(summary));
		Assert.Equal(2, logger.GetSummaryPages(summary));
	}

	[Fact]
	public void DialogOffersTheClassTypesAndWrapsTheEnteredPropertiesInTheirMixins()
	{
		// The login fields are private statics, hence the reflection. The cached class types are
		// cleared before being fetched again, and each helper call returns "" on success.
		BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static;
		typeof(XDS_LinkHelper).GetField("m_strServerURL", flags).SetValue(null, m_url);
		typeof(XDS_LinkHelper).GetField("m_strAccount", flags).SetValue(null, "scanner");
		typeof(XDS_LinkHelper).GetField("m_strPassword", flags).SetValue(null, "s3cret");
		XDS_LinkHelper.m_dictXDSFlexClassType.Clear();
		Assert.Equal("", typeof(XDS_LinkHelper).GetMethod("XDSFlexLogIn", flags).Invoke(null, null));
		Assert.Equal("", typeof(XDS_LinkHelper).GetMethod("XDSFlexGetDocumentTypes", flags).Invoke(null, null));
		typeof(XDS_LinkHelper).GetMethod("XDSFlexLogOut", flags).Invoke(null, null);

		using (FormDocumentProperties dialog = new FormDocumentProperties(Path.Combine(m_scans, "scan_1.jpg")))
		{
			dialog.Show();
			Assert.Equal(new[] { "Document", "Invoice" }, dialog.m_comboClassType.Items.Cast<string>().OrderBy(s => s));
			Assert.Equal("Document", dialog.m_comboClassType.SelectedItem);
			Assert.Equal(2, dialog.m_panelProperties.Controls.OfType<TextBox>().Count());   // title, summary

			dialog.m_comboClassType.SelectedItem = "Invoice";
			List<TextBox> texts = dialog.m_panelProperties.Controls.OfType<TextBox>().ToList();
			Assert.Equal(4, texts.Count);   // title, summary, customer, keywords: the first two's old controls are gone
			// The title box shows the name without its extension, while the XML below carries
			// scan_1.jpg.
			Assert.Equal("scan_1", texts[0].Text);

			dialog.m_buttonOK.PerformClick();
			Assert.False(dialog.m_bXMLValidated);
			Assert.Equal("Setting the value of property named 'Customer' is required.", dialog.m_labelError.Text);

			texts[2].Text = "ACME";
			// The label Accounts is written as its menu value, accounts.
			dialog.m_panelProperties.Controls.OfType<ComboBox>().Single().SelectedItem = "Accounts";
			dialog.m_buttonOK.PerformClick();
			Assert.True(dialog.m_bXMLValidated);
			Assert.Equal("scan.Invoice", dialog.m_strClassType);
			Assert.Matches("^<com.xerox.xcm.elf.Displayable><title>scan_1.jpg</title><summary>[^<]+</summary></com.xerox.xcm.elf.Displayable>" +
				"<scan.InvoiceDetails><customer>ACME</customer><department>accounts</department></scan.InvoiceDetails>$", dialog.m_strXMLFromControls);
		}
	}

	[Fact]
	public void RefusedLogInFailsTheJobKeepsItsFilesAndRetryRunsItAgain()
	{
		WriteProfile("wrong", 0, 1);
		string jobFile = WriteJob(m_profile, 1);
		string app, log;
		int index;
		Assert.Equal(1, RunAgent(out app, out index, out log, jobFile));
		Assert.Contains("LogIn Error: Wrong account or password.", log);
		// The last non-empty log line is the summary: status False and 0 pages.
		Assert.StartsWith("False,0,", log.Split('\n').Last(l => l.Length > 0));
		Assert.True(File.Exists(jobFile));
		Assert.True(File.Exists(Path.Combine(m_scans, "scan_1.jpg")));
		Assert.Empty(Directory.GetFiles(m_store));

		// Retry from the log, once the profile is right: the job runs again, with a time stamp in the title.
		WriteProfile("s3cret", 0, 1);
		VizLogger logger = new VizLogger();
		Assert.True(logger.CanRetry(app, index));
		Assert.True(logger.LaunchRetry(app, index));
		// The retried run is waited for by polling every 100 ms for up to 30 s, until its success
		// deletes the job file.
		for (int i = 0; i < 300 && File.Exists(jobFile); i++)
		{
			Thread.Sleep(100);
		}
		Assert.False(File.Exists(jobFile));
		// The stamp sits in brackets between the name and .jpg: the date and time down to
		// milliseconds, joined by underscores.
		Assert.Matches(@"<title>scan_1\[\d{4}_\d\d_\d\d_\d\d_\d\d_\d\d_\d{3}\]\.jpg</title>", File.ReadAllText(Directory.GetFiles(m_store, "*.xml").Single()));
	}

	[Fact]
	public void EachFailureClosesTheLogAsFailedWithItsReasonAndKeepsTheFiles()
	{
		string app, log;
		int index;
		WriteProfile("s3cret", 0, 0);

		Assert.Equal(1, RunAgent(out app, out index, out log));
		Assert.Contains("Job file is missing", log);

		Assert.Equal(1, RunAgent(out app, out index, out log, Path.Combine(m_scans, "none.job")));
		Assert.Contains("File not found", log);

		string jobFile = WriteJob(m_profile, 0);
		Assert.Equal(1, RunAgent(out app, out index, out log, jobFile));
		Assert.Contains("must have at least 2 lines", log);

		jobFile = WriteJob(m_profile + "Missing", 1);
		Assert.Equal(1, RunAgent(out app, out index, out log, jobFile));
		Assert.StartsWith("False,0,", log.Split('\n').Last(l => l.Length > 0));

		WriteProfile("s3cret", 0, 0, "");
		Assert.Equal(1, RunAgent(out app, out index, out log, WriteJob(m_profile, 1)));
		Assert.Contains("Account name is required", log);

		WriteProfile("s3cret", 0, 0);
		// With the server stopped the log-in can't connect, yet the failure is still logged as a
		// LogIn Error and the scan stays in place.
		m_server.Stop();
		Assert.Equal(1, RunAgent(out app, out index, out log, WriteJob(m_profile, 1)));
		Assert.Contains("LogIn Error:", log);
		Assert.True(File.Exists(Path.Combine(m_scans, "scan_1.jpg")));
	}
}
