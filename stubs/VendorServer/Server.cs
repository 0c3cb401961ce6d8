// Stands in for the vendor's servers. It is a small HTTP server on 127.0.0.1 with a clock of its
// own, and it answers the requests the game's code sends over HTTPUtils:
//   - the connectivity and server-time probe of LoopWrapper (any GET of "/"): status 200, and the
//     Date header carries the server time.
// Every answer has status 200, an empty body and a Date header (RFC 1123) from the server's clock,
// so any other path (an asset download of GetIrisAsset, say) gets an empty body too.
using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace VendorServer
{
	public class Server
	{
		readonly object m_Gate = new object();
		readonly HttpListener m_Listener;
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
			HttpListenerResponse response = context.Response;
			try
			{
				// The probe (GET "/") and every other path get the same answer: status 200, the
				// server time in the Date header, and an empty body.
				response.StatusCode = 200;
				response.ContentType = "text/plain; charset=utf-8";
				response.Headers["Date"] = UtcNow.ToString("r", CultureInfo.InvariantCulture);
				response.ContentLength64 = 0;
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
	}
}
