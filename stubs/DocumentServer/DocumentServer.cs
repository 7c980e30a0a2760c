// STAND-IN for the document server, which can't be had here. A small HTTP server on a loopback
// address that does the server's part for the agent: log-in with its one account, the schema,
// creating documents in a store folder, and log-out.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

namespace DocumentServer
{
	public class DocumentServer
	{
		const string SessionCookie = "XCMSession";

		readonly HttpListener m_listener = new HttpListener();
		readonly string m_strAccount;
		readonly string m_strPassword;
		readonly string m_strSchemaFile;
		readonly string m_strStore;
		readonly HashSet<string> m_sessions = new HashSet<string>();
		int m_nDocuments;

		public DocumentServer(string strAddress, string strAccount, string strPassword, string strSchemaFile, string strStore)
		{
			m_listener.Prefixes.Add("http://" + strAddress + "/");
			m_strAccount = strAccount;
			m_strPassword = strPassword;
			m_strSchemaFile = strSchemaFile;
			m_strStore = strStore;
			Directory.CreateDirectory(strStore);
			m_nDocuments = Directory.GetFiles(strStore, "*.xml").Length;
		}

		static int Main(string[] args)
		{
			if (args.Length != 5)
			{
				Console.Error.WriteLine("Usage: DocumentServer <127.0.0.1:port> <account> <password> <schema.xml> <store folder>");
				return 2;
			}
			DocumentServer server = new DocumentServer(args[0], args[1], args[2], args[3], args[4]);
			server.Start();
			Console.WriteLine("Listening on http://{0}/", args[0]);
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}

		public void Start()
		{
			m_listener.Start();
			new Thread(() =>
			{
				while (m_listener.IsListening)
				{
					HttpListenerContext context;
					try
					{
						context = m_listener.GetContext();
					}
					catch (Exception)
					{
						continue;
					}
					try
					{
						Serve(context);
					}
					catch (Exception ex)
					{
						Console.Error.WriteLine(ex.Message);
						try { Answer(context, 500, ex.Message); } catch (Exception) { }
					}
				}
			}) { IsBackground = true }.Start();
		}

		public void Stop()
		{
			m_listener.Stop();
		}

		void Serve(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			string path = request.Url.AbsolutePath;
			Cookie cookie = request.Cookies[SessionCookie];
			bool inSession;
			lock (m_sessions) inSession = cookie != null && m_sessions.Contains(cookie.Value);
			Console.WriteLine("{0} {1}", request.HttpMethod, path);

			if (path == "/xcm/v1/shadow/session" && request.HttpMethod == "POST")
			{
				XmlDocument login = new XmlDocument();
				login.LoadXml(new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd());
				if (login.SelectSingleNode("/login/account")?.InnerText != m_strAccount
					|| login.SelectSingleNode("/login/password")?.InnerText != m_strPassword)
				{
					Answer(context, 401, "Wrong account or password.");
					return;
				}
				string session = Guid.NewGuid().ToString("N");
				lock (m_sessions) m_sessions.Add(session);
				context.Response.SetCookie(new Cookie(SessionCookie, session, "/"));
				Answer(context, 200, "<session/>");
			}
			else if (!inSession)
			{
				Answer(context, 401, "No session: log in first.");
			}
			else if (path == "/xcm/v1/shadow/session" && request.HttpMethod == "DELETE")
			{
				lock (m_sessions) m_sessions.Remove(cookie.Value);
				Answer(context, 200, "<session/>");
			}
			else if (path.StartsWith("/xcm/v1/shadow/elf/schema/class/") && request.HttpMethod == "GET")
			{
				Answer(context, 200, File.ReadAllText(m_strSchemaFile));
			}
			else if (path == "/xcm/v1/shadow/object" && request.HttpMethod == "POST")
			{
				CreateDocument(context);
			}
			else
			{
				Answer(context, 404, "Not found: " + request.HttpMethod + " " + path);
			}
		}

		void CreateDocument(HttpListenerContext context)
		{
			Dictionary<string, byte[]> parts = ReadMultipart(context.Request);
			if (!parts.ContainsKey("request") || !parts.ContainsKey("file"))
			{
				Answer(context, 400, "A request and a file are required.");
				return;
			}
			string strRequest = Encoding.UTF8.GetString(parts["request"]);
			XmlDocument request = new XmlDocument();
			request.LoadXml(strRequest);
			string classType = request.SelectSingleNode("//classType")?.InnerText;
			XmlDocument schema = new XmlDocument();
			schema.Load(m_strSchemaFile);
			bool listed = schema.SelectNodes("/classes/mixin[@name='com.xerox.xcm.elf.BaseClassType']/property[@name='classType']/type/menuItems/item/value")
				.Cast<XmlNode>().Any(value => value.InnerText == classType);
			if (!listed)
			{
				Answer(context, 400, "Unknown class type: " + classType);
				return;
			}
			string filename = Path.GetFileName(request.SelectSingleNode("//filename")?.InnerText ?? "");
			if (filename.Length == 0)
			{
				Answer(context, 400, "The request names no file.");
				return;
			}
			File.WriteAllBytes(Path.Combine(m_strStore, filename), parts["file"]);
			File.WriteAllText(Path.Combine(m_strStore, filename + ".xml"), strRequest);
			int n = Interlocked.Increment(ref m_nDocuments);
			Answer(context, 200, "<result><handle>Document-" + n + "</handle></result>");
		}

		// The named parts of a multipart/form-data body.
		static Dictionary<string, byte[]> ReadMultipart(HttpListenerRequest request)
		{
			Dictionary<string, byte[]> parts = new Dictionary<string, byte[]>();
			string contentType = request.ContentType ?? "";
			int at = contentType.IndexOf("boundary=");
			if (at < 0) return parts;
			byte[] delimiter = Encoding.ASCII.GetBytes("\r\n--" + contentType.Substring(at + 9).Trim('"'));
			MemoryStream buffer = new MemoryStream();
			buffer.Write(new byte[] { 13, 10 }, 0, 2);
			request.InputStream.CopyTo(buffer);
			byte[] body = buffer.ToArray();

			int start = IndexOf(body, delimiter, 0);
			while (start >= 0)
			{
				int headerStart = start + delimiter.Length + 2;
				int end = IndexOf(body, delimiter, headerStart);
				if (end < 0) break;
				int headerEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), headerStart);
				if (headerEnd < 0 || headerEnd > end) break;
				string headers = Encoding.UTF8.GetString(body, headerStart, headerEnd - headerStart);
				int nameAt = headers.IndexOf("name=\"");
				if (nameAt >= 0)
				{
					string name = headers.Substring(nameAt + 6, headers.IndexOf('"', nameAt + 6) - nameAt - 6);
					byte[] content = new byte[end - headerEnd - 4];
					Array.Copy(body, headerEnd + 4, content, 0, content.Length);
					parts[name] = content;
				}
				start = end;
			}
			return parts;
		}

		static int IndexOf(byte[] data, byte[] what, int from)
		{
			for (int i = from; i <= data.Length - what.Length; i++)
			{
				int j = 0;
				while (j < what.Length && data[i + j] == what[j]) j++;
				if (j == what.Length) return i;
			}
			return -1;
		}

		static void Answer(HttpListenerContext context, int status, string text)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			context.Response.StatusCode = status;
			context.Response.ContentType = text.StartsWith("<") ? "text/xml; charset=utf-8" : "text/plain; charset=utf-8";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}
	}
}
