// STAND-IN for the scanning host, which can't be had here. It does the host's part only:
// it writes the link profile that the agent reads, calls ZenbeRix through
// IOT4XDSFlexHelperInterface for failed jobs, and reads the job logs through VizLogger as
// the host's log viewer does.
using System;
using Microsoft.Win32;
using ZenbeRix;

namespace ScanHost
{
	class Program
	{
		static int Main(string[] args)
		{
			if (args.Length == 10 && args[0] == "profile")
			{
				CryptoProvider crypto = new CryptoProvider();
				string[] names = { "XDSFlex_ServerURL", "XDSFlex_Account", "XDSFlex_Password", "XDSFlex_TargetFolder", "XDSFlex_TargetHandle", "XDSFlex_UserHandle" };
				using (RegistryKey profile = Registry.CurrentUser.CreateSubKey(args[1]))
				{
					for (int i = 0; i < names.Length; i++)
					{
						profile.SetValue(names[i], crypto.Encrypt(args[i + 2]));
					}
					profile.SetValue("XDSFlex_SetMetadata", int.Parse(args[8]), RegistryValueKind.DWord);
					profile.SetValue("XDSFlex_UseTimeStamp", int.Parse(args[9]), RegistryValueKind.DWord);
				}
				return 0;
			}
			if (args.Length == 3 && args[0] == "helper")
			{
				IOT4XDSFlexHelperInterface helper = new CZenbeRix();
				helper.WriteLinkInfoInFailedJobs(args[1], args[2]);
				return 0;
			}
			if ((args.Length == 1 || args.Length == 2) && args[0] == "logs")
			{
				VizLogger logger = new VizLogger();
				if (args.Length == 2)
				{
					PrintLogs(logger, args[1]);
					return 0;
				}
				int nApps = logger.GetNumberOfLogApps();
				for (int i = 0; i < nApps; i++)
				{
					PrintLogs(logger, logger.GetAppID(i));
				}
				return 0;
			}
			if (args.Length == 3 && args[0] == "retry")
			{
				return new VizLogger().LaunchRetry(args[1], int.Parse(args[2])) ? 0 : 1;
			}
			Console.Error.WriteLine("Usage: ScanHost profile <key> <serverURL> <account> <password> <targetFolder> <targetHandle> <userHandle> <setMetadata 0|1> <useTimeStamp 0|1>");
			Console.Error.WriteLine("       ScanHost helper <profile> <appName>");
			Console.Error.WriteLine("       ScanHost logs [<appName>]");
			Console.Error.WriteLine("       ScanHost retry <appName> <n>");
			return 2;
		}

		static void PrintLogs(VizLogger logger, string appName)
		{
			Console.WriteLine("{0}:", appName);
			int nLogs = logger.GetNumberOfLogfiles(appName);
			for (int i = 0; i < nLogs; i++)
			{
				string name = logger.GetLogPath(appName, i);
				string summary = logger.GetLogSummary(appName, i);
				Console.WriteLine("  {0} | {1} | {2} | {3} | pages {4} | {5} s | {6} | retry {7}", i,
					logger.GetLogDate(name), logger.GetLogTime(name),
					logger.GetSummaryStatus(summary) ? "succeeded" : "failed",
					logger.GetSummaryPages(summary), logger.GetSummaryElapsedSeconds(summary),
					logger.GetSummaryComment(summary), logger.CanRetry(appName, i) ? "yes" : "no");
			}
		}
	}
}
