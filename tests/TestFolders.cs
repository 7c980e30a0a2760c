using System;
using System.IO;

static class TestFolders
{
	public static readonly string Root = Path.Combine(Path.GetTempPath(), "zenberix-tests");

	// VizLogger keeps its logs under the user's application data folder; the tests keep theirs apart.
	public static void UseOwnLogFolder()
	{
		Directory.CreateDirectory(Root);
		Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
	}
}
