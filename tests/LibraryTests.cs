/*
 * Exercises the library classes directly in the test process: the job logger writing logs and
 * reading them back, the failed-job helper, the string encryption, the registry settings and the
 * job file parser. Each test keys its data by a fresh GUID (an app name, registry key or job file
 * name), so runs don't see each other's logs or settings.
 */
using System;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using Xunit;
using ZenbeRix;

public class LibraryTests
{
	static LibraryTests()
	{
		TestFolders.UseOwnLogFolder();
	}

	/// <summary>
	/// The second line is a fixed image path that needn't exist.
	/// </summary>
	static string NewJobFile(string firstLine)
	{
		string jobFile = Path.Combine(TestFolders.Root, Guid.NewGuid() + ".job");
		File.WriteAllText(jobFile, firstLine + "\r\n/tmp/scan_1.jpg\r\n");
		return jobFile;
	}

	[Fact]
	public void VizLoggerReadsBackTheJobLogsItWrote()
	{
		string app = "App " + Guid.NewGuid().ToString("N");
		string jobFile = NewJobFile("Software\\Profile");
		VizLogger writer = new VizLogger();
		string logID = writer.NewLog(app, "Agent.exe", jobFile);
		writer.WriteLog(logID, "step one");
		writer.CloseLog(logID, false, 3, "Upload failed.");
		// A log that is still open isn't counted, so the app lists only one log.
		writer.NewLog(app, "Agent.exe", jobFile);   // still open: not listed

		VizLogger reader = new VizLogger();
		Assert.Contains(app, Enumerable.Range(0, reader.GetNumberOfLogApps()).Select(reader.GetAppID));
		Assert.Equal(1, reader.GetNumberOfLogfiles(app));
		string name = reader.GetLogPath(app, 0);
		// The log ID is the app name, a backslash and the log's file name.
		Assert.Equal(logID, app + "\\" + name);
		Assert.Equal(DateTime.Now.ToString("yyyy/MM/dd"), reader.GetLogDate(name));
		Assert.Matches(@"^\d\d:\d\d:\d\d\.\d{3}$", reader.GetLogTime(name));

		string header = reader.GetLogHeader(app, 0);
		Assert.Equal(app, reader.GetHeaderAppID(header));
		Assert.Equal("Agent.exe", reader.GetHeaderAppName(header));
		Assert.Equal(jobFile, reader.GetHeaderAppInvoke(header));
		Assert.Equal(typeof(LibraryTests).Assembly.Location, reader.GetHeaderAppPath(header));
		// Each body line is a stamp, a colon, the text and a CRLF.
		Assert.Matches(@"^[\d_ .]+:step one\r\n$", reader.GetLogBody(app, 0));

		string summary = reader.GetLogSummary(app, 0);
		Assert.False(reader.GetSummaryStatus(summary));
		Assert.Equal(3, reader.GetSummaryPages(summary));
		Assert.Equal("Upload failed.", reader.GetSummaryComment(summary));
		// Retry is offered only while the job file named in the header still exists.
		Assert.True(reader.CanRetry(app, 0));
		File.Delete(jobFile);
		Assert.False(reader.CanRetry(app, 0));

		// No log viewer stands beside the library: the call fails without throwing.
		Assert.False(writer.LaunchLogViewer(app));

		// Under a culture with a decimal comma the elapsed seconds stay one field of the summary.
		CultureInfo culture = Thread.CurrentThread.CurrentCulture;
		// The summary is comma-separated, so under a decimal comma an elapsed 0.02 s written as
		// "0,02" would split into two fields and push the comment along. The assertions show that
		// the field stays whole and reads back as 0.
		Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			string comma = "App " + Guid.NewGuid().ToString("N");
			string commaID = writer.NewLog(comma, "Agent.exe", NewJobFile("Software\\Profile"));
			Thread.Sleep(20);
			writer.CloseLog(commaID, true, 1, "Completed");
			summary = reader.GetLogSummary(comma, 0);
			Assert.Equal("Completed", reader.GetSummaryComment(summary));
			Assert.Equal(0, reader.GetSummaryElapsedSeconds(summary));
		}
		finally
		{
			Thread.CurrentThread.CurrentCulture = culture;
		}
	}

	/// <summary>
	/// Only a failed log whose job file has an empty first line gets the profile key, and the
	/// file's other lines stay as they were. A keyed job or a succeeded one is left alone.
	/// </summary>
	[Fact]
	public void HelperWritesTheProfileIntoFailedJobsWithAnEmptyFirstLine()
	{
		string app = "App " + Guid.NewGuid().ToString("N");
		string emptyFailed = NewJobFile("");
		string keyedFailed = NewJobFile("Software\\Other");
		string emptySucceeded = NewJobFile("");
		VizLogger logger = new VizLogger();
		logger.CloseLog(logger.NewLog(app, "Agent.exe", emptyFailed), false, 0, "failed");
		logger.CloseLog(logger.NewLog(app, "Agent.exe", keyedFailed), false, 0, "failed");
		logger.CloseLog(logger.NewLog(app, "Agent.exe", emptySucceeded), true, 1, "Completed");

		IOT4XDSFlexHelperInterface helper = new CZenbeRix();
		helper.WriteLinkInfoInFailedJobs("Software\\Profile", app);

		Assert.Equal(new[] { "Software\\Profile", "/tmp/scan_1.jpg" }, File.ReadAllLines(emptyFailed));
		Assert.Equal("Software\\Other", File.ReadAllLines(keyedFailed)[0]);
		Assert.Equal("", File.ReadAllLines(emptySucceeded)[0]);
	}

	[Fact]
	public void CryptoProviderDecryptsWhatItEncrypted()
	{
		CryptoProvider crypto = new CryptoProvider();
		string secret = crypto.Encrypt("http://127.0.0.1:8080");
		// The 21 input characters give 42 uppercase hex digits, two per character.
		Assert.Matches("^[0-9A-F]{42}$", secret);
		Assert.Equal("http://127.0.0.1:8080", new CryptoProvider().Decrypt(secret));

		// Key sets another key; Salt undoes an outer encryption with the salt as key.
		CryptoProvider keyed = new CryptoProvider();
		keyed.Key = "another key";
		CryptoProvider salter = new CryptoProvider();
		salter.Key = "salt";
		string salted = salter.Encrypt(keyed.Encrypt("password"));
		Assert.NotEqual(keyed.Encrypt("password"), secret);
		CryptoProvider reader = new CryptoProvider();
		reader.Key = "another key";
		// Decrypt removes the salt layer first and then the keyed one, the reverse of how salted
		// was built.
		reader.Salt = "salt";
		Assert.Equal("password", reader.Decrypt(salted));
	}

	[Fact]
	public void EvernoteRegistryKeepsItsSettingsWithTheSmtpPasswordEncrypted()
	{
		string hive = "Software\\ZenbeRixTests\\" + Guid.NewGuid().ToString("N");
		Registry.CurrentUser.CreateSubKey(hive).Close();
		try
		{
			EvernoteRegistry settings = new EvernoteRegistry(hive);
			settings.SetSMTPPassword("smtp secret");
			settings.SetSMTPHost("127.0.0.1");
			settings.SetNotify(true);
			settings.SetSecure(false);

			EvernoteRegistry again = new EvernoteRegistry(hive);
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(hive))
			{
				// The stored SMTP password differs from the plain text, yet a new settings object
				// reads it back decrypted.
				Assert.NotEqual("smtp secret", key.GetValue("EvernoteEPassword"));
			}
			Assert.Equal("smtp secret", again.GetEPass());
			Assert.Equal("127.0.0.1", again.GetHost());
			Assert.True(again.GetNotify());
			Assert.False(again.GetSecure());
			Assert.False(again.GetStrict());   // never set
			Assert.Equal("", again.GetPassword());   // never set
		}
		finally
		{
			// Runs even when an assertion fails, so no test key is left under the current user's
			// hive.
			Registry.CurrentUser.DeleteSubKeyTree(hive);
		}
	}

	[Fact]
	public void JobParserReadsTheKeyAndTheImageFiles()
	{
		string jobFile = Path.Combine(TestFolders.Root, Guid.NewGuid() + ".job");
		File.WriteAllText(jobFile, "Software\\Profile\r\n/tmp/a.jpg\r\n/tmp/b.jpg\r\n");
		JobParser job = new JobParser(jobFile);
		Assert.Equal("Software\\Profile", job.regKey);
		// The trailing CRLF adds no empty entry to the image list.
		Assert.Equal(new[] { "/tmp/a.jpg", "/tmp/b.jpg" }, job.imageFiles);
	}
}
