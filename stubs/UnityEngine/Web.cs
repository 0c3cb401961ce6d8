// Stands in for the Unity engine: WWW (a download that runs in the background: an http(s) URL
// through HttpClient, anything else read as a file path) and WWWForm (fields for a form post).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		static readonly HttpClient s_Client = new HttpClient();

		readonly string m_Url;
		volatile bool m_Done;
		byte[] m_Bytes = new byte[0];
		string m_Error;

		public WWW(string url)
		{
			m_Url = url;
			Task.Run(Load);
		}

		public bool isDone { get { return m_Done; } }

		// Null when the load succeeded.
		public string error { get { return m_Done ? m_Error : null; } }

		public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }

		// The bytes as UTF-8, without a byte order mark.
		public string text
		{
			get
			{
				byte[] b = bytes;
				int start = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, start, b.Length - start);
			}
		}

		async Task Load()
		{
			try
			{
				if (m_Url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) ||
					m_Url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
				{
					using (HttpResponseMessage resp = await s_Client.GetAsync(m_Url).ConfigureAwait(false))
					{
						m_Bytes = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
						if (!resp.IsSuccessStatusCode)
							m_Error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
					}
				}
				else
				{
					string path = m_Url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri(m_Url).LocalPath : m_Url;
					m_Bytes = File.ReadAllBytes(path);
				}
			}
			catch (Exception e)
			{
				m_Bytes = new byte[0];
				m_Error = e.Message;
			}
			m_Done = true;
		}

		// Form-style escaping: spaces become '+', other unsafe characters %XX of their UTF-8 bytes.
		public static string EscapeURL(string s)
		{
			return s == null ? null : WebUtility.UrlEncode(s);
		}
	}

	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

		public WWWForm() { }

		public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }

		// The body of an application/x-www-form-urlencoded post.
		public byte[] data
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				foreach (KeyValuePair<string, string> kv in m_Fields)
				{
					if (sb.Length > 0) sb.Append('&');
					sb.Append(WWW.EscapeURL(kv.Key)).Append('=').Append(WWW.EscapeURL(kv.Value));
				}
				return Encoding.UTF8.GetBytes(sb.ToString());
			}
		}
	}
}
