using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace QuabeLix.Utils
{
	/// <summary>
	/// Requests to the program's web services outside an UpdateEngine. Holds one response at a time:
	/// getRequestResult reads the one of the last MakeWebRequest that succeeded.
	/// </summary>
	public class WebUtils
	{
		private static HttpWebResponse response;

		/// <summary>
		/// Posts postData to url through the proxy chosen in the preferences. Returns false, never
		/// throws, when the body is empty or no response comes.
		/// </summary>
		public static bool MakeWebRequest(Uri url, string postData)
		{
			if (postData.Length < 1)
			{
				return false;
			}
			try
			{
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
				if (GlobalPrefs.Proxy_Type == GlobalPrefs.ProxyType.Manual)
				{
					WebProxy proxy = new WebProxy(GlobalPrefs.Proxy_URL + ":" + GlobalPrefs.Proxy_Port.ToString());
					if (GlobalPrefs.Proxy_Login.Trim().Length > 0)
					{
						proxy.Credentials = new NetworkCredential(GlobalPrefs.Proxy_Login, GlobalPrefs.Proxy_Password);
					}
					request.Proxy = proxy;
				}
				request.Timeout = 10000;
				request.Method = "POST";
				request.ContentType = "application/x-www-form-urlencoded";
				byte[] body = Encoding.ASCII.GetBytes(postData);
				request.ContentLength = body.Length;
				using (Stream requestStream = request.GetRequestStream())
				{
					requestStream.Write(body, 0, body.Length);
				}
				if (response != null)
				{
					response.Close();
				}
				response = (HttpWebResponse)request.GetResponse();
				return true;
			}
			catch (WebException ex)
			{
				if (ex.Response != null)
				{
					ex.Response.Close();
				}
				return false;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public static string getRequestResult()
		{
			using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.ASCII))
			{
				return reader.ReadToEnd();
			}
		}

		/// <summary>
		/// Reads a QUABELIX reply: its STATUS, and each PARAM of PARAMS as a row keyed "1", "2"...
		/// holding its ID and text. Malformed XML throws.
		/// </summary>
		public static RequestDataUtils ConvertResult(string xml)
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.LoadXml(xml);
			RequestDataUtils result = new RequestDataUtils();
			if (doc.DocumentElement.Name != "QUABELIX")
			{
				return result;
			}
			XmlNode status = doc.DocumentElement.SelectSingleNode("STATUS");
			if (status != null)
			{
				result.Status = status.InnerText;
			}
			foreach (XmlNode param in doc.DocumentElement.SelectNodes("PARAMS/PARAM[@ID]"))
			{
				Hashtable values = new Hashtable();
				values.Add(param.Attributes["ID"].Value, param.InnerText);
				result.Add((result.Count + 1).ToString(), values);
			}
			return result;
		}
	}
}
