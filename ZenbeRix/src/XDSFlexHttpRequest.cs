using System;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Xml;

namespace ZenbeRix
{
	/// <summary>
	/// One call to the document server. The session that LogIn opens is kept for the process,
	/// so that the later instances find it, until LogOut ends it.
	/// </summary>
	public class XDSFlexHttpRequest
	{
		private const string SessionPath = "/xcm/v1/shadow/session";
		private const string ObjectPath = "/xcm/v1/shadow/object";
		private const string SchemaPath = "/xcm/v1/shadow/elf/schema/xml";

		private static CookieContainer s_session = new CookieContainer();

		public bool m_bBasicAuthorization;
		public bool m_bLogIn;
		public bool m_bLogOut;
		public string m_strRequestType;
		public string m_strDS_Error;

		private string m_strServerURL;
		private string m_strAccount;
		private string m_strPassword;

		public XDSFlexHttpRequest(string strServerURL, string strAccount, string strPassword)
		{
			m_strServerURL = strServerURL.TrimEnd('/');
			m_strAccount = strAccount;
			m_strPassword = strPassword;
			m_bBasicAuthorization = false;
			m_bLogIn = false;
			m_bLogOut = false;
			m_strRequestType = "GET";
			m_strDS_Error = "";
		}

		public bool LogIn()
		{
			string strBody = string.Format("<login><account>{0}</account><password>{1}</password></login>",
				SecurityElement.Escape(m_strAccount), SecurityElement.Escape(m_strPassword));
			return Send(SessionPath, "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(strBody)) != null;
		}

		public void LogOut()
		{
			Send(SessionPath, null, null);
			s_session = new CookieContainer();
		}

		public string XDSFlex_GetXml(string strPath)
		{
			return Send(strPath, null, null) ?? "";
		}

		public string CreateDocument(string strFile, string strRequestXML)
		{
			try
			{
				XmlDocument request = new XmlDocument();
				request.LoadXml(strRequestXML);
				XmlNode filename = request.SelectSingleNode("//filename");
				string strBoundary = "----" + Guid.NewGuid().ToString("N");

				MemoryStream body = new MemoryStream();
				WriteText(body, string.Format("--{0}\r\nContent-Disposition: form-data; name=\"request\"\r\n" +
					"Content-Type: text/xml; charset=utf-8\r\n\r\n{1}\r\n", strBoundary, strRequestXML));
				WriteText(body, string.Format("--{0}\r\nContent-Disposition: form-data; name=\"file\"; filename=\"{1}\"\r\n" +
					"Content-Type: application/octet-stream\r\n\r\n", strBoundary, filename != null ? filename.InnerText : Path.GetFileName(strFile)));
				byte[] content = File.ReadAllBytes(strFile);
				body.Write(content, 0, content.Length);
				WriteText(body, string.Format("\r\n--{0}--\r\n", strBoundary));

				string strResponse = Send(ObjectPath, "multipart/form-data; boundary=" + strBoundary, body.ToArray());
				if (strResponse == null)
				{
					return "";
				}
				XmlDocument response = new XmlDocument();
				response.LoadXml(strResponse);
				XmlNode handle = response.SelectSingleNode("//handle");
				if (handle == null || handle.InnerText.Length == 0)
				{
					m_strDS_Error = "The server gave no handle for the new document.";
					return "";
				}
				return handle.InnerText;
			}
			catch (Exception ex)
			{
				m_strDS_Error = ex.Message;
				return "";
			}
		}

		public bool AddClassType(string strClassTypeXML)
		{
			return PostSchema(strClassTypeXML);
		}

		public bool DeleteClassType(string strClassTypeXML)
		{
			return PostSchema(strClassTypeXML);
		}

		private bool PostSchema(string strXML)
		{
			return Send(SchemaPath, "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(strXML)) != null;
		}

		private static void WriteText(Stream stream, string strText)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(strText);
			stream.Write(bytes, 0, bytes.Length);
		}

		// Sends m_strRequestType to the path; the response body, or null with m_strDS_Error set.
		private string Send(string strPath, string strContentType, byte[] body)
		{
			try
			{
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(m_strServerURL + strPath);
				request.Method = m_strRequestType;
				request.CookieContainer = s_session;
				if (m_bBasicAuthorization)
				{
					request.Headers[HttpRequestHeader.Authorization] = "Basic " +
						Convert.ToBase64String(Encoding.UTF8.GetBytes(m_strAccount + ":" + m_strPassword));
				}
				if (body != null)
				{
					request.ContentType = strContentType;
					request.ContentLength = body.Length;
					using (Stream stream = request.GetRequestStream())
					{
						stream.Write(body, 0, body.Length);
					}
				}
				using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
				using (StreamReader reader = new StreamReader(response.GetResponseStream()))
				{
					return reader.ReadToEnd();
				}
			}
			catch (WebException ex)
			{
				m_strDS_Error = ex.Message;
				if (ex.Response != null)
				{
					using (ex.Response)
					using (StreamReader reader = new StreamReader(ex.Response.GetResponseStream()))
					{
						string strText = reader.ReadToEnd();
						if (strText.Length > 0)
						{
							m_strDS_Error = strText;
						}
					}
				}
				return null;
			}
			catch (Exception ex)
			{
				m_strDS_Error = ex.Message;
				return null;
			}
		}
	}
}
