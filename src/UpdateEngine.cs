/*
 * Client for the update server. Most commands build a query URL, send it as a POST with a fixed
 * placeholder body through MakeWebRequest, read the reply with getRequestResult and parse its XML
 * with ConvertResult into a RequestData. The latest response lives in the HttpWResponse field, so
 * getRequestResult is valid only after a successful MakeWebRequest, and one instance cannot serve
 * two requests at once. Cookies are shared by all requests of an instance. A connection failure
 * becomes a CONNECTION_FAIL status, and an unparseable reply becomes QuabeLixServerException;
 * CloudBackup_GetInfo instead goes through WebUtils and returns null on either failure.
 */
using System;
using System.Net;
using System.IO;
using System.Text;
using System.Xml;
using System.Windows.Forms;
using System.Collections;
using QuabeLix.App_Manager;
using QuabeLix.LiveUpdate.Events;
using QuabeLix.LiveUpdate.Exceptions;
using QuabeLix.Utils;
using QuabeLix.Version;

namespace QuabeLix.LiveUpdate
{
  public class UpdateEngine
	{
		/// <summary>
		/// Read on every access, so a changed environment variable affects later requests; when the
		/// variable is unset, the fixed default is used.
		/// </summary>
		private static String URLSERVER { get { return Environment.GetEnvironmentVariable("QUABELIX_UPDATE_SERVER") ?? "https://www.updates.example/en/apprequest"; } }
		private  Uri URL = new Uri(URLSERVER);
		/// <summary>
		/// One container per instance, so cookies set by one reply are sent with every later
		/// request.
		/// </summary>
		private CookieContainer CookieJar = new CookieContainer();
		/// <summary>
		/// Replaced by each successful MakeWebRequest, which first closes the previous response.
		/// </summary>
		private HttpWebResponse HttpWResponse;
		/// <summary>
		/// Raised by ReadFully with the running byte count, offset by initDLPos.
		/// </summary>
		public event EventDownload onProgressDownload;
		/// <summary>
		/// Registration details kept between sendRegistration calls, so the form opens prefilled
		/// with the last accepted values.
		/// </summary>
		private structReg info;


		public UpdateEngine()
		{
		}

		#region CMDs

		/// <summary>
		/// LogIn, LogInCheck and LogInTrial differ only in the cmd value; the last two send an
		/// empty ExtraInfo.
		/// </summary>
		public RequestData LogIn(String AccessCode, String InstallCode, String RegCode, String version,String extraInfo)
		{
			return DoLogInCmd("LOGIN",AccessCode,InstallCode,RegCode,version,extraInfo);
		}
		public RequestData LogInCheck(String AccessCode, String InstallCode, String RegCode, String version)
		{
			return DoLogInCmd("LOGIN_CHECK",AccessCode,InstallCode,RegCode,version,"");
		}
		public RequestData LogInTrial(String AccessCode, String InstallCode, String RegCode, String version)
		{
			return DoLogInCmd("LOGIN_TRIAL",AccessCode,InstallCode,RegCode,version,"");
		}

		/// <summary>
		/// On a failed connection, returns a RequestData with status "CONNECTION_FAIL" instead of
		/// throwing. A reply that cannot be parsed throws QuabeLixServerException carrying the raw
		/// answer.
		/// </summary>
		public RequestData DoLogInCmd(String cmd, String AccessCode, String InstallCode, String RegCode, String version, String extraInfo)
		{
			// VersionInfoHttp is appended with no separator of its own, so its own text decides
			// how it joins the Lang value.
			Uri requestUrl = new Uri(URLSERVER + "?cmd=" + cmd
				+ "&AccessCode=" + AccessCode
				+ "&InstallCode=" + InstallCode
				+ "&RegCode=" + RegCode
				+ "&Version=" + version
				+ "&Lang=" + QuabelixVersion.progLanguage
				+ QuabelixVersion.VersionInfoHttp
				+ "&ExtraInfo=" + extraInfo);

			// The data travels in the query string; the body is a placeholder because
			// MakeWebRequest returns false for empty post data.
			if (!this.MakeWebRequest(requestUrl, "dummPost=test"))
			{
				return new RequestData("CONNECTION_FAIL");
			}

			String answer = this.getRequestResult();
			try
			{
				return this.ConvertResult(answer);
			}
			catch (Exception ex)
			{
				// Wrapping keeps the raw answer in both the message and ServerError, so a caller
				// can see what the server sent.
				throw new QuabeLixServerException(ex.Message, answer);
			}
		}

		public RequestData updateStatus(float version, int subVersion)
		{
			String testFlag = BigBoss.UpdateDebug ? "&TEST=1" : "";
			// XmlGenUtils.XMLCulture, not the user's locale, sets how a value such as 5.2 is
			// written.
			Uri requestUrl = new Uri(URLSERVER + "?cmd=UPDATE_APPS_CHECK"
				+ "&version=" + version.ToString(XmlGenUtils.XMLCulture)
				+ "&SubVersion=" + subVersion.ToString(XmlGenUtils.XMLCulture)
				+ "&Lang=" + QuabelixVersion.progLanguage
				+ testFlag
				+ QuabelixVersion.VersionInfoHttp
				+ "&AccessCode=" + GlobalPrefs.AccessCode);

			if (!this.MakeWebRequest(requestUrl, "dummPost=test"))
			{
				return new RequestData("CONNECTION_FAIL");
			}

			String answer = this.getRequestResult();
			try
			{
				return this.ConvertResult(answer);
			}
			catch (Exception ex)
			{
				throw new QuabeLixServerException(ex.Message, answer);
			}
		}

		public RequestData acceptTransfert(String AccessCode, String InstallCode, String RegCode)
		{
			Uri requestUrl = new Uri(URLSERVER + "?cmd=TRANSFERT_SEND_INFO"
				+ "&AccessCode=" + AccessCode
				+ "&InstallCode=" + InstallCode
				+ "&RegCode=" + RegCode
				+ QuabelixVersion.VersionInfoHttp);

			if (!this.MakeWebRequest(requestUrl, "dummPost=test"))
			{
				return new RequestData("CONNECTION_FAIL");
			}

			String answer = this.getRequestResult();
			try
			{
				return this.ConvertResult(answer);
			}
			catch (Exception ex)
			{
				throw new QuabeLixServerException(ex.Message, answer);
			}
		}

		public RequestData RetrieveInfo(String AccessCode)
		{
			Uri requestUrl = new Uri(URLSERVER + "?cmd=GET_INFO"
				+ "&AccessCode=" + AccessCode
				+ QuabelixVersion.VersionInfoHttp);

			if (!this.MakeWebRequest(requestUrl, "dummPost=test"))
			{
				return new RequestData("CONNECTION_FAIL");
			}

			String answer = this.getRequestResult();
			try
			{
				return this.ConvertResult(answer);
			}
			catch (Exception ex)
			{
				throw new QuabeLixServerException(ex.Message, answer);
			}
		}

		public String sendRegistration(String AccessCode)
		{
			// The using block disposes the form on every path, including the cancel return.
			using (FrmRegistration form = new FrmRegistration(this.info))
			{
				form.ShowDialog();
				// On cancel, no request is made and info keeps its earlier values.
				if (form.DialogResult != DialogResult.OK)
				{
					return "CANCEL_REGISTRATION";
				}

				// Stored before the request, so the next call prefills these values even if
				// sending fails.
				this.info = form.getResult();
			}
			// Free-text fields are escaped; Country, Province, Langue, Newsletter and AccessCode
			// are appended as they are.
			String query = "cmd=REGISTRATION"
				+ "&Address=" + Uri.EscapeDataString(this.info.Address)
				+ "&City=" + Uri.EscapeDataString(this.info.City)
				+ "&Country=" + this.info.Country
				+ "&Email=" + Uri.EscapeDataString(this.info.Email)
				+ "&Name=" + Uri.EscapeDataString(this.info.Name)
				+ "&Phone=" + Uri.EscapeDataString(this.info.Phone)
				+ "&Province=" + this.info.Province
				+ "&Zip=" + Uri.EscapeDataString(this.info.Zip)
				+ "&Langue=" + this.info.Langue.ToString()
				+ "&Newsletter=" + this.info.Newsletter.ToString()
				+ "&AccessCode=" + AccessCode
				+ QuabelixVersion.VersionInfoHttp;

			Uri requestUrl = new Uri(URLSERVER + "?" + query);
			if (!this.MakeWebRequest(requestUrl, "dummPost=test"))
			{
				return "CONNECTION_FAIL";
			}

			String answer = this.getRequestResult();
			RequestData result;
			try
			{
				result = this.ConvertResult(answer);
			}
			catch (Exception ex)
			{
				throw new QuabeLixServerException(ex.Message, answer);
			}
			// Only the status is returned; any parameter tables in the reply are dropped.
			return result.Status;
		}

		/// <summary>
		/// Uses WebUtils rather than this instance's cookies and response, and returns null for a
		/// connection failure and for an unparseable reply alike.
		/// </summary>
		public RequestDataUtils CloudBackup_GetInfo(String accountID, String accountIdClean, String Lang, String version, String sport, String OS, String OSversion, String IpAddress)
		{
			// The query keys differ from the parameter names: OS goes out as Name, OSversion as
			// RegCode and IpAddress as UserID.
			Uri requestUrl = new Uri(URLSERVER + "?cmd=CloudBackup_GetInfo"
				+ "&AccessCode=" + accountID
				+ "&installcode=" + accountIdClean
				+ "&lang=" + Lang
				+ "&Version=" + version
				+ "&ddsport=" + sport
				+ "&Name=" + OS
				+ "&RegCode=" + OSversion
				+ "&UserID=" + IpAddress);

			if (!WebUtils.MakeWebRequest(requestUrl, "dummPost=test"))
			{
				return null;
			}

			String answer = WebUtils.getRequestResult();
			try
			{
				return WebUtils.ConvertResult(answer);
			}
			catch (Exception)
			{
				return null;
			}
		}
		#endregion

		/// <summary>
		/// Returns true only once a response has been received; every exception, including an HTTP
		/// error status raised by GetResponse, gives false.
		/// </summary>
		private bool MakeWebRequest(Uri URL, String postData)
		{
			try
			{
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(URL);
				request.CookieContainer = this.CookieJar;

				// Default uses the system-wide proxy, Manual builds one from URL and port, and any
				// other setting leaves the request's own proxy in place.
				if (GlobalPrefs.Proxy_Type == GlobalPrefs.ProxyType.Default)
				{
					request.Proxy = GlobalProxySelection.Select;
				}
				else if (GlobalPrefs.Proxy_Type == GlobalPrefs.ProxyType.Manual)
				{
					WebProxy proxy = new WebProxy(GlobalPrefs.Proxy_URL + ":" + GlobalPrefs.Proxy_Port.ToString());
					// A blank or whitespace-only login means the proxy gets no credentials.
					if (GlobalPrefs.Proxy_Login.Trim().Length > 0)
					{
						proxy.Credentials = new NetworkCredential(GlobalPrefs.Proxy_Login, GlobalPrefs.Proxy_Password);
					}
					request.Proxy = proxy;
				}

				request.UserAgent = "QuabeLix LiveUpdate Browser";
				request.KeepAlive = true;
				request.Headers.Set("Pragma", "no-cache");
				// 10000 ms, so each blocking step waits at most 10 seconds.
				request.Timeout = 10000;
				request.Method = "POST";
				request.ContentType = "application/x-www-form-urlencoded";

				// This check runs after the request is configured, but nothing has been sent yet.
				if (postData.Length < 1)
				{
					return false;
				}

				byte[] postBytes = Encoding.ASCII.GetBytes(postData);
				// ContentLength must match the bytes written below; ASCII gives one byte per
				// character of the placeholder body.
				request.ContentLength = postBytes.Length;
				using (Stream requestStream = request.GetRequestStream())
				{
					requestStream.Write(postBytes, 0, postBytes.Length);
				}

				// With KeepAlive on, an unclosed response would hold its connection, so the old
				// response is released before it is replaced.
				if (this.HttpWResponse != null)
				{
					this.HttpWResponse.Close();
					this.HttpWResponse = null;
				}
				this.HttpWResponse = (HttpWebResponse)request.GetResponse();
				return true;
			}
			catch (WebException ex)
			{
				// Only a proxy name failure is shown to the user; every other failure returns
				// false silently.
				if (ex.Response != null)
				{
					ex.Response.Close();
				}
				if (ex.Status == WebExceptionStatus.ProxyNameResolutionFailure)
				{
					MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
				return false;
			}
			catch (Exception)
			{
				return false;
			}
		}

		private String getRequestResult()
		{
			// ASCII decoding turns every non-ASCII byte into '?'. Closing the reader also closes
			// the response stream, though the response itself stays open until the next
			// MakeWebRequest.
			StreamReader reader = new StreamReader(this.HttpWResponse.GetResponseStream(), Encoding.ASCII);
			String result = reader.ReadToEnd();
			reader.Close();
			return result;
		}

		/// <summary>
		/// Expects a QUABELIX root element. Any other root, or a root with no children, gives an
		/// empty RequestData with a null Status. Malformed XML or a missing required attribute
		/// throws.
		/// </summary>
		private RequestData ConvertResult(String xml)
		{
			XmlDocument doc = new XmlDocument();
			// With a null resolver, DTDs and external entities in the reply are not fetched.
			doc.XmlResolver = null;
			doc.LoadXml(xml);
			XmlNode root = doc.DocumentElement;
			RequestData result = new RequestData();
			int count = 0;

			// Children other than STATUS and PARAMS are ignored, and a later STATUS overwrites an
			// earlier one.
			if (root.Name == "QUABELIX" && root.HasChildNodes)
			{
				for (XmlNode node = root.FirstChild; node != null; node = node.NextSibling)
				{
					switch (node.Name)
					{
						case "STATUS":
							result.Status = node.InnerText;
							break;
						case "PARAMS":
							// Each PARAMS child is classified by the first attribute present, in
							// the order action, NUMTASK, ID, DATEEXPIRED. In a matched branch, a
							// missing required attribute throws, and the calling command turns
							// that into QuabeLixServerException.
							for (XmlNode param = node.FirstChild; param != null; param = param.NextSibling)
							{
								Hashtable values = new Hashtable();
								if (param.Attributes["action"] != null)
								{
									values.Add("TYPE", param.Attributes["TYPE"].Value);
									values.Add("ID", param.Attributes["ID"].Value);
									values.Add("SIZE", param.Attributes["SIZE"].Value);
									values.Add("Action", param.Attributes["action"].Value);
									values.Add("Filename", param.Attributes["Filename"].Value);
									values.Add("Destination", param.Attributes["Destination"].Value);
									values.Add("Location", param.Attributes["Location"].Value);
									// The value is parsed as an integer and any non-zero number is
									// true: "0" gives false and "2" gives true, while "yes" throws
									// FormatException.
									values.Add("TempFlag", Convert.ToBoolean(int.Parse(param.Attributes["TempFlag"].Value)));
									// count spans all PARAMS blocks, so keys continue "1", "2",
									// "3" across them and never repeat.
									count++;
									result.Add(count.ToString(), values);
								}
								else if (param.Attributes["NUMTASK"] != null)
								{
									values.Add("TYPE", param.Attributes["TYPE"].Value);
									values.Add("NUMTASK", param.Attributes["NUMTASK"].Value);
									values.Add("NUMSUBVERSION", param.Attributes["NUMSUBVERSION"].Value);
									values.Add("DESCRIPTION", param.Attributes["DESCRIPTION"].Value);
									values.Add("PRIORITE", param.Attributes["PRIORITE"].Value);
									count++;
									result.Add(count.ToString(), values);
								}
								else if (param.Attributes["ID"] != null)
								{
									// A single pair maps the ID value to the element's text.
									values.Add(param.Attributes["ID"].Value, param.InnerText);
									count++;
									result.Add(count.ToString(), values);
								}
								else if (param.Attributes["DATEEXPIRED"] != null)
								{
									values.Add(param.Attributes["DATEEXPIRED"].Value, param.InnerText);
									// Both attribute values map to the same inner text; if NAME
									// equals DATEEXPIRED, Add throws on the duplicate key.
									values.Add(param.Attributes["NAME"].Value, param.InnerText);
									count++;
									result.Add(count.ToString(), values);
								}
								else
								{
									// Unmatched elements are only displayed; they take no key and
									// count stays unchanged.
									MessageBox.Show(param.Name + " = " + param.InnerText);
								}
							}
							break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Reads the stream to its end into a buffer that doubles when full, reporting progress
		/// after each chunk, and returns an array of exactly the bytes read. With initialLength 4
		/// and a 6-byte stream: the first read fills 4 bytes, the probe byte makes 5 in an 8-byte
		/// buffer, the next read brings the total to 6, and a 6-byte copy is returned.
		/// </summary>
		private byte[] ReadFully(Stream stream, int initialLength, int initDLPos)
		{
			if (initialLength < 1)
			{
				// Zero or a negative length falls back to a 32768-byte buffer.
				initialLength = 32768;
			}

			byte[] buffer = new byte[initialLength];
			int read = 0;
			try
			{
				int chunk;
				while ((chunk = stream.Read(buffer, read, buffer.Length - read)) > 0)
				{
					read += chunk;
					if (this.onProgressDownload != null)
					{
						this.onProgressDownload(read + initDLPos);
					}

					if (read == buffer.Length)
					{
						// Probing one byte avoids growing the buffer when the stream ends exactly
						// at its size; in that case the full buffer is returned without copying.
						int nextByte = stream.ReadByte();
						if (nextByte == -1)
						{
							return buffer;
						}

						byte[] newBuffer = new byte[buffer.Length * 2];
						Array.Copy(buffer, newBuffer, buffer.Length);
						newBuffer[read] = (byte)nextByte;
						buffer = newBuffer;
						// The probe byte counts toward read but is not reported until the next
						// chunk arrives.
						read++;
					}
				}

				byte[] ret = new byte[read];
				Array.Copy(buffer, ret, read);
				return ret;
			}
			catch (Exception)
			{
				// On any failure, the caller receives the bytes read so far and no error.
				byte[] partial = new byte[read];
				Array.Copy(buffer, partial, read);
				return partial;
			}
		}

		/// <summary>
		/// Pairs a temporary file name with the task table it belongs to.
		/// </summary>
		private struct moveFileInfo
		{
			public String tempFilename;
			public Hashtable infoTask;

			public moveFileInfo(String filename, Hashtable task)
			{
				this.tempFilename = filename;
				this.infoTask = task;
			}
		}
  }
}
