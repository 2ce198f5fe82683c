/*
 * stubs/SmtpSink: a stand-in for a mail server, not part of the product. It receives mail over
 * SMTP on 127.0.0.1 and stores each message, as received after DATA, in a file of its own
 * (<folder>/<n>.eml, with the envelope sender and recipients as the first lines), for tries and
 * tests of the licence verification e-mail.
 *
 *   SmtpSink.exe <port> <folder>
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SmtpSink
{
	public class Program
	{
		readonly string _folder;
		int _count;

		public Program(string folder)
		{
			_folder = folder;
			Directory.CreateDirectory(folder);
		}

		public static int Main(string[] args)
		{
			if (args.Length < 2)
			{
				Console.Error.WriteLine("usage: SmtpSink.exe <port> <folder>");
				return 2;
			}
			new Program(args[1]).Start(Convert.ToInt32(args[0]));
			Console.WriteLine("Receiving mail on 127.0.0.1:{0} into {1}", args[0], args[1]);
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}

		public void Start(int port)
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			new Thread(() =>
			{
				while (true)
				{
					TcpClient client = listener.AcceptTcpClient();
					new Thread(() => Serve(client)) { IsBackground = true }.Start();
				}
			}) { IsBackground = true }.Start();
		}

		void Serve(TcpClient client)
		{
			using (client)
			using (StreamReader reader = new StreamReader(client.GetStream(), Encoding.ASCII))
			using (StreamWriter writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
			{
				StringBuilder envelope = new StringBuilder();
				writer.WriteLine("220 localhost SMTP sink ready");
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					string verb = line.Split(' ')[0].ToUpperInvariant();
					switch (verb)
					{
						case "HELO":
						case "EHLO":
							writer.WriteLine("250 localhost");
							break;
						case "MAIL":
							envelope.Clear();
							envelope.AppendLine(line);
							writer.WriteLine("250 OK");
							break;
						case "RCPT":
							envelope.AppendLine(line);
							writer.WriteLine("250 OK");
							break;
						// The envelope is kept after the message is stored, so a second DATA
						// without a new MAIL reuses the earlier sender and recipients. An RFC 5321
						// server instead ends the mail transaction and clears the sender and
						// recipients once it accepts the message.
						case "DATA":
							writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
							StringBuilder message = new StringBuilder(envelope.ToString()).AppendLine();
							while ((line = reader.ReadLine()) != null && line != ".")
								message.AppendLine(line.StartsWith("..") ? line.Substring(1) : line);
							string file = Path.Combine(_folder, Interlocked.Increment(ref _count) + ".eml");
							File.WriteAllText(file + ".part", message.ToString());
							File.Move(file + ".part", file);
							writer.WriteLine("250 OK stored");
							break;
						case "QUIT":
							writer.WriteLine("221 Bye");
							return;
						case "RSET":
							envelope.Clear();
							writer.WriteLine("250 OK");
							break;
						case "NOOP":
							writer.WriteLine("250 OK");
							break;
						default:
							writer.WriteLine("502 Command not implemented");
							break;
					}
				}
			}
		}
	}
}
