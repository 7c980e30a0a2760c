/*
 * Tests the XDSFlexHttpRequest client against a DocumentServer that each test starts on its own
 * loopback port and store folder, with account scanner and password s3cret. Every call goes
 * through a fresh request object, and results are checked by return value or by m_strDS_Error. The
 * session is held by the server, not by a request object: a POST LogIn on one object lets a later
 * GET on another read the schema. Dispose logs out with a DELETE and then stops the server.
 */
using System;
using System.IO;
using Xunit;
using ZenbeRix;

public class XDSFlexHttpRequestTests : IDisposable
{
	const string SchemaPath = "/xcm/v1/shadow/elf/schema/class/com.xerox.xcm.falcon.Document";
	readonly DocumentServer.DocumentServer m_server;
	readonly string m_url;
	readonly string m_store;

	public XDSFlexHttpRequestTests()
	{
		m_server = TestFolders.StartServer(out m_url, out m_store);
	}

	public void Dispose()
	{
		Request("DELETE", "s3cret").LogOut();
		m_server.Stop();
	}

	/// <summary>
	/// The HTTP method must be set before the call, and the tests pair each call with one method:
	/// POST to log in and create, GET to read, DELETE to log out.
	/// </summary>
	XDSFlexHttpRequest Request(string method, string password)
	{
		XDSFlexHttpRequest request = new XDSFlexHttpRequest(m_url, "scanner", password);
		request.m_strRequestType = method;
		return request;
	}

	/// <summary>
	/// Values are concatenated without escaping, so the class type and filename must not contain
	/// markup.
	/// </summary>
	static string RequestXml(string classType, string filename)
	{
		return "<request><objects><object class=\"com.xerox.xcm.falcon.Document\"><com.xerox.xcm.elf.BaseClassType><classType>" + classType +
			"</classType></com.xerox.xcm.elf.BaseClassType><com.xerox.xcm.elf.ContentBearing><filename>" + filename +
			"</filename></com.xerox.xcm.elf.ContentBearing></object></objects></request>";
	}

	[Fact]
	public void LogInRefusesAWrongPasswordAndTheSchemaNeedsASession()
	{
		XDSFlexHttpRequest wrong = Request("POST", "wrong");
		Assert.False(wrong.LogIn());
		Assert.Equal("Wrong account or password.", wrong.m_strDS_Error);

		XDSFlexHttpRequest outside = Request("GET", "s3cret");
		Assert.Equal("", outside.XDSFlex_GetXml(SchemaPath));
		Assert.Contains("No session", outside.m_strDS_Error);

		Assert.True(Request("POST", "s3cret").LogIn());
		Assert.Contains("<classType name=\"scan.Invoice\">", Request("GET", "s3cret").XDSFlex_GetXml(SchemaPath));
	}

	[Fact]
	public void CreateDocumentStoresTheFileUnderItsRequestedNameAndRefusesUnlistedClassTypes()
	{
		string file = Path.Combine(TestFolders.Root, Guid.NewGuid() + ".jpg");
		byte[] content = new byte[3000];
		new Random(7).NextBytes(content);
		File.WriteAllBytes(file, content);
		Assert.True(Request("POST", "s3cret").LogIn());

		XDSFlexHttpRequest create = Request("POST", "s3cret");
		Assert.StartsWith("Document-", create.CreateDocument(file, RequestXml("scan.Invoice", "page_1.jpg")));
		// The content is saved under the filename named in the request XML, not under the temp
		// file's GUID name, and the request XML is saved beside it with .xml appended.
		Assert.Equal(content, File.ReadAllBytes(Path.Combine(m_store, "page_1.jpg")));
		Assert.Equal(RequestXml("scan.Invoice", "page_1.jpg"), File.ReadAllText(Path.Combine(m_store, "page_1.jpg.xml")));

		XDSFlexHttpRequest unlisted = Request("POST", "s3cret");
		// The first test finds scan.Invoice in schema.xml, but scan.Unknown is not listed there,
		// so the request returns empty and writes no file.
		Assert.Equal("", unlisted.CreateDocument(file, RequestXml("scan.Unknown", "page_2.jpg")));
		Assert.Equal("Unknown class type: scan.Unknown", unlisted.m_strDS_Error);
		Assert.False(File.Exists(Path.Combine(m_store, "page_2.jpg")));
	}

	[Fact]
	public void AfterLogOutRequestsAreRefused()
	{
		Assert.True(Request("POST", "s3cret").LogIn());
		Request("DELETE", "s3cret").LogOut();
		XDSFlexHttpRequest after = Request("GET", "s3cret");
		Assert.Equal("", after.XDSFlex_GetXml(SchemaPath));
		Assert.Contains("No session", after.m_strDS_Error);
	}

	[Fact]
	public void AnUnreachableServerFailsTheLogInWithItsReason()
	{
		// With the server stopped, the connection fails; only a non-empty reason is checked,
		// because its text comes from that failure.
		m_server.Stop();
		XDSFlexHttpRequest request = Request("POST", "s3cret");
		Assert.False(request.LogIn());
		Assert.NotEqual("", request.m_strDS_Error);
	}
}
