using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

// The session with the document server is kept for the whole process: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestFolders
{
	public static readonly string Root = Path.Combine(Path.GetTempPath(), "zenberix-tests");

	// VizLogger keeps its logs under the user's application data folder; the tests keep theirs apart.
	public static void UseOwnLogFolder()
	{
		Directory.CreateDirectory(Root);
		Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
	}

	// Starts the document server stand-in on a free loopback port, with a new store folder.
	public static DocumentServer.DocumentServer StartServer(out string url, out string store)
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		url = "http://127.0.0.1:" + port;
		store = Path.Combine(Root, "store-" + Guid.NewGuid().ToString("N"));
		string schema = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schema.xml");
		DocumentServer.DocumentServer server = new DocumentServer.DocumentServer("127.0.0.1:" + port, "scanner", "s3cret", schema, store);
		server.Start();
		return server;
	}
}
