// Stands in for the vendor's servers. It is a small HTTP server on 127.0.0.1 with a clock of its
// own, and it answers the requests the game's code sends over HTTPUtils:
//   - the connectivity and server-time probe of LoopWrapper (any GET of "/"): status 200, and the
//     Date header carries the server time;
//   - the game portal that LoopWrapper posts leaderboard entries to
//     (POST .../EntryPoint_portal.wsgi, form field op_code = post_leaderboad_entry): the entry is
//     kept, and the answer is the place it took on its leaderboard;
// Every answer has status 200 and a Date header (RFC 1123) from the server's clock. Any other path
// (an asset download of GetIrisAsset, say) gets an empty body.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace VendorServer
{
	public class Server
	{
		// One posted leaderboard entry, as the game portal received it.
		class Entry
		{
			public string credential;
			public string displayName;
			public double score;
		}

		class Board
		{
			public bool ascending;
			public readonly List<Entry> entries = new List<Entry>();
		}

		readonly object m_Gate = new object();
		readonly HttpListener m_Listener;
		readonly Dictionary<string, Board> m_Boards = new Dictionary<string, Board>();
		TimeSpan m_ClockOffset = TimeSpan.Zero;
		Task m_Loop;
		volatile bool m_Stopped;

		Server(HttpListener listener, string baseUrl)
		{
			m_Listener = listener;
			BaseUrl = baseUrl;
		}

		/// <summary>Starts a server on 127.0.0.1 on a free port.</summary>
		public static Server Start()
		{
			for (int attempt = 0; ; attempt++)
			{
				int port = FreePort();
				string baseUrl = "http://127.0.0.1:" + port.ToString(CultureInfo.InvariantCulture);
				HttpListener listener = new HttpListener();
				listener.Prefixes.Add(baseUrl + "/");
				try
				{
					listener.Start();
				}
				catch (HttpListenerException)
				{
					// Another process took the port between the probe and the start: try another.
					listener.Close();
					if (attempt >= 20)
						throw;
					continue;
				}
				Server server = new Server(listener, baseUrl);
				server.m_Loop = Task.Run(server.Serve);
				return server;
			}
		}

		static int FreePort()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		/// <summary>Where the server answers, e.g. "http://127.0.0.1:54321" (no trailing slash).</summary>
		public string BaseUrl { get; private set; }

		/// <summary>The server's clock: the real UTC time plus what Advance has added.</summary>
		public DateTime UtcNow
		{
			get
			{
				lock (m_Gate)
					return DateTime.UtcNow + m_ClockOffset;
			}
		}

		/// <summary>Moves the server's clock (a negative span moves it back).</summary>
		public void Advance(TimeSpan t)
		{
			lock (m_Gate)
				m_ClockOffset += t;
		}

		public void Stop()
		{
			if (m_Stopped)
				return;
			m_Stopped = true;
			try
			{
				m_Listener.Stop();
				m_Listener.Close();
			}
			catch (ObjectDisposedException)
			{
			}
			try
			{
				m_Loop?.Wait(TimeSpan.FromSeconds(5));
			}
			catch (AggregateException)
			{
			}
		}

		async Task Serve()
		{
			while (!m_Stopped)
			{
				HttpListenerContext context;
				try
				{
					context = await m_Listener.GetContextAsync().ConfigureAwait(false);
				}
				catch (Exception)
				{
					// Stopped, or one connection that failed: only a stopped listener ends the loop.
					if (m_Stopped || !m_Listener.IsListening)
						return;
					continue;
				}
				_ = Task.Run(() => Answer(context));
			}
		}

		void Answer(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			HttpListenerResponse response = context.Response;
			try
			{
				string path = request.Url.AbsolutePath;
				string requestBody = string.Empty;
				if (request.HasEntityBody)
				{
					using (StreamReader reader = new StreamReader(request.InputStream, request.ContentEncoding ?? Encoding.UTF8))
						requestBody = reader.ReadToEnd();
				}

				string body;
				string contentType = "text/plain; charset=utf-8";
				lock (m_Gate)
				{
					if (path == "/" && request.HttpMethod == "GET")
					{
						body = "{\"server_time\":\"" + (DateTime.UtcNow + m_ClockOffset).ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture) + "\"}";
						contentType = "application/json";
					}
					else if (path.EndsWith("/EntryPoint_portal.wsgi", StringComparison.Ordinal) && request.HttpMethod == "POST")
					{
						body = Portal(ParseForm(requestBody));
						contentType = "application/json";
					}
					else
					{
						body = string.Empty;
					}
				}

				byte[] bytes = Encoding.UTF8.GetBytes(body);
				response.StatusCode = 200;
				response.ContentType = contentType;
				response.Headers["Date"] = UtcNow.ToString("r", CultureInfo.InvariantCulture);
				response.ContentLength64 = bytes.Length;
				response.OutputStream.Write(bytes, 0, bytes.Length);
			}
			catch (Exception)
			{
				// A client that went away mid-answer: nothing to tell it.
			}
			finally
			{
				try
				{
					response.Close();
				}
				catch (Exception)
				{
				}
			}
		}

		// The game portal. Called with m_Gate held.
		string Portal(Dictionary<string, string> form)
		{
			string opCode = Field(form, "op_code");
			if (opCode != "post_leaderboad_entry")
				return "{\"status\":\"error\",\"error\":\"unknown op_code " + Escape(opCode) + "\"}";

			string name = Field(form, "name");
			double score;
			if (!double.TryParse(Field(form, "score"), NumberStyles.Float, CultureInfo.InvariantCulture, out score))
				return "{\"status\":\"error\",\"error\":\"score is not a number\"}";

			Board board;
			if (!m_Boards.TryGetValue(name, out board))
			{
				board = new Board();
				m_Boards[name] = board;
			}
			board.ascending = Field(form, "sort") == "asc";

			string credential = Field(form, "credential");
			Entry entry = board.entries.Find(e => e.credential == credential);
			if (entry == null)
			{
				entry = new Entry { credential = credential, displayName = Field(form, "display_name"), score = score };
				board.entries.Add(entry);
			}
			else
			{
				entry.displayName = Field(form, "display_name");
				// replace_score_if: "higher" / "lower" keep the better score, anything else replaces.
				string replaceIf = Field(form, "replace_score_if").ToLowerInvariant();
				if (replaceIf == "higher" ? score > entry.score : replaceIf == "lower" ? score < entry.score : true)
					entry.score = score;
			}

			board.entries.Sort((a, b) => board.ascending ? a.score.CompareTo(b.score) : b.score.CompareTo(a.score));
			int rank = board.entries.IndexOf(entry) + 1;
			return "{\"status\":\"ok\",\"name\":\"" + Escape(name) + "\",\"display_name\":\"" + Escape(entry.displayName)
				+ "\",\"score\":" + entry.score.ToString("R", CultureInfo.InvariantCulture)
				+ ",\"rank\":" + rank.ToString(CultureInfo.InvariantCulture)
				+ ",\"total_entries\":" + board.entries.Count.ToString(CultureInfo.InvariantCulture) + "}";
		}

		static string Field(Dictionary<string, string> form, string key)
		{
			string value;
			return form.TryGetValue(key, out value) ? value : string.Empty;
		}

		static Dictionary<string, string> ParseForm(string body)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			foreach (string pair in body.Split('&'))
			{
				if (pair.Length == 0)
					continue;
				int eq = pair.IndexOf('=');
				string key = eq < 0 ? pair : pair.Substring(0, eq);
				string value = eq < 0 ? string.Empty : pair.Substring(eq + 1);
				form[Decode(key)] = Decode(value);
			}
			return form;
		}

		static string Decode(string s)
		{
			return Uri.UnescapeDataString(s.Replace('+', ' '));
		}

		static string Escape(string s)
		{
			StringBuilder sb = new StringBuilder();
			foreach (char c in s ?? string.Empty)
			{
				if (c == '"' || c == '\\')
					sb.Append('\\').Append(c);
				else if (c < ' ')
					sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
				else
					sb.Append(c);
			}
			return sb.ToString();
		}
	}
}
