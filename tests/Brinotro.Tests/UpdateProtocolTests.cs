using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Brinotro.SoftwareUpdate.Model;
using Brinotro.SoftwareUpdate.Net;
using Xunit;

namespace Brinotro.Tests
{
	/// <summary>
	/// 005's protocol clients against the server stand-in, and their readers at the end of a reply.
	/// </summary>
	[Collection("CSU")]
	public class UpdateProtocolTests
	{
		readonly UpdateServerFixture _server;

		public UpdateProtocolTests(CsuEnvironment env)
		{
			_server = env.Server;
		}

		[Fact]
		public void EachCallerGetsItsOwnConnectionAndDatesCrossCultures()
		{
			ConnectionProvider provider = new ConnectionProvider();
			// Two connections from one provider are separate objects, and the provider still
			// counts both after they are disposed.
			using (ICsuClientConnection first = provider.GetConnection(_server.HttpServer))
			using (ICsuClientConnection second = provider.GetConnection(_server.HttpServer))
			{
				Assert.NotSame(first, second);
				Assert.True(first.InitializeProject("Editor"));
			}
			Assert.Equal(2, provider.ConnectionCount);

			// A csu:// client writes the date that a server in another culture reads.
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			try
			{
				// The command is built under en-GB, which is day-first, and read under en-US,
				// which is month-first; had the date passed through culture formatting, 1 July
				// could come back as 7 January.
				Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
				AvailableEditionsCommand command = new AvailableEditionsCommand(new Version(), new DateTime(2025, 7, 1));
				Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
				Assert.Equal(new DateTime(2025, 7, 1), command.CurrentDate);
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
			}
		}

		[Fact]
		public void ReadersStopAtTheEndOfTheReplyAndKeepWhatTheyBuffered()
		{
			// csu://: the server closes after 3 of the 100 bytes it announced.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			// Port 0 lets the system choose a free port.
			listener.Start();
			using (TcpClient client = new TcpClient())
			{
				client.Connect((IPEndPoint)listener.LocalEndpoint);
				using (TcpClient peer = listener.AcceptTcpClient())
					peer.GetStream().Write(Encoding.ASCII.GetBytes("OK 100\nabc"), 0, 10);
				listener.Stop();
				EditionFileResponse file = new EditionFileResponse { FileStream = new MemoryStream() };
				// The read runs as a task with a 10 s limit, so a reader that waits forever fails
				// the test rather than hanging it.
				Assert.True(Task.Run(() => file.ReadFromNetwork(new NetworkReader(client.Client), new Version(1, 0))).Wait(10000));
				Assert.Equal("Unexpected end of response data", file.ErrorMessage);
				Task<string> line = Task.Run(() => new NetworkReader(client.Client).ReadLine());
				// A new reader on the closed socket throws an IOException, which Wait wraps in an
				// AggregateException.
				Assert.IsType<IOException>(Record.Exception(() => line.Wait(10000)).InnerException);
			}

			// HTTP: a line, then bytes into the middle of a buffer, then the rest.
			int port = UpdateServerFixture.FreePort();
			HttpListener http = new HttpListener();
			http.Prefixes.Add("http://127.0.0.1:" + port + "/");
			http.Start();
			// Serves one request with a fixed body and closes the response.
			Task.Run(() =>
			{
				HttpListenerContext context = http.GetContext();
				byte[] body = Encoding.ASCII.GetBytes("first\nsecond line\nrest");
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			});
			using (HttpWebResponse response = (HttpWebResponse)WebRequest.Create("http://127.0.0.1:" + port + "/").GetResponse())
			using (HttpWebResponseReader reader = new HttpWebResponseReader(response))
			{
				Assert.Equal("first", reader.ReadLine());
				byte[] buffer = new byte[8];
				// After ReadLine has buffered ahead, Read still delivers the next 6 bytes into
				// offset 2 of the 8-byte buffer, and ReadToEnd returns what remains.
				Assert.Equal(6, reader.Read(buffer, 2, 6));
				Assert.Equal("second", Encoding.ASCII.GetString(buffer, 2, 6));
				Assert.Equal(" line\nrest", reader.ReadToEnd());
			}
			http.Stop();
		}
	}
}
