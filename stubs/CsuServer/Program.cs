/*
 * stubs/CsuServer: a stand-in for the update server, which is not part of the product. It serves
 * one folder of update projects to the project's own clients on 127.0.0.1, over the HTTP protocol
 * of 005's HttpCsuClientConnection and over the TCP protocol through 005's own server halves
 * (ProtocolCommand.ReadFromNetwork and each response's WriteToStream).
 *
 *   CsuServer.exe <folder> <http port> [<tcp port>]
 *
 * The folder holds one folder per project, named as the project:
 *   <project>/project.txt   "Key=Value" lines:
 *                           LicenseCodes=<product codes the project lists, separated by spaces>
 *                           Item=<item type: 0 file, 1 registry>|<item name>|<AvailabilityCheckType number>
 *                                (one line an item whose version the client reports)
 *                           ClientVersionFile=<name>
 *   <project>/*.xml         the project's editions, as 004's UpdateEditionSerializer writes them
 *   <project>/...           each edition's files under their SourceFileName, beside the edition
 *                           file, stored as sent (gzip where the edition says so)
 *
 * An edition is offered when it is enabled, newer than the version or date the client reports
 * and available to it (UpdateProjectEdition.IsAvailableTo). As the stand-in of a licensing
 * server it always refuses: an edition that requires licence codes is always offered as
 * unavailable, whatever licences the client's summary lists, and NOTIFYLICENSE is answered with
 * LicenseRejected, so no code is ever handed out.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using Brinotro.SoftwareUpdate.Model;
using Brinotro.SoftwareUpdate.Net;

namespace CsuServer
{
	public class Program
	{
		static readonly Version ServerVersion = new Version(1, 0);
		static readonly Version HttpProtocol = new Version(1, 3);
		static readonly Version TcpProtocol = new Version(1, 2);

		readonly string _root;

		public Program(string root)
		{
			_root = root;
		}

		public static int Main(string[] args)
		{
			if (args.Length < 2)
			{
				Console.Error.WriteLine("usage: CsuServer.exe <folder> <http port> [<tcp port>]");
				return 2;
			}
			Program server = new Program(Path.GetFullPath(args[0]));
			server.StartHttp(Convert.ToInt32(args[1]));
			if (args.Length > 2)
				server.StartTcp(Convert.ToInt32(args[2]));
			Console.WriteLine("Serving {0} on 127.0.0.1", server._root);
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}

		#region Projects

		class Project
		{
			public string Folder;
			public string ClientVersionFile = "";
			public List<string> LicenseCodes = new List<string>();
			public List<string[]> Items = new List<string[]>();
		}

		Project LoadProject(string name)
		{
			if (String.IsNullOrEmpty(name) || name.IndexOfAny(new[] { '/', '\\' }) >= 0 || name.StartsWith("."))
				return null;
			Project project = new Project { Folder = Path.Combine(_root, name) };
			string file = Path.Combine(project.Folder, "project.txt");
			if (!File.Exists(file))
				return null;
			foreach (string line in File.ReadAllLines(file))
			{
				int eq = line.IndexOf('=');
				if (eq < 0)
					continue;
				string key = line.Substring(0, eq).Trim(), value = line.Substring(eq + 1).Trim();
				if (key == "LicenseCodes")
					project.LicenseCodes.AddRange(value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
				else if (key == "Item")
					project.Items.Add(value.Split('|'));
				else if (key == "ClientVersionFile")
					project.ClientVersionFile = value;
			}
			return project;
		}

		List<UpdateProjectEdition> Editions(Project project)
		{
			List<UpdateProjectEdition> editions = new List<UpdateProjectEdition>();
			foreach (string file in Directory.GetFiles(project.Folder, "*.xml"))
				editions.Add(UpdateEditionSerializer.LoadFromFile(file));
			return editions;
		}

		UpdateProjectEdition FindEdition(Project project, Guid guid)
		{
			return project == null ? null : Editions(project).Find(e => e.Guid == guid);
		}

		/// <summary>
		/// The editions newer than the reported values (a Version or a DateTime each); with no
		/// value reported, every enabled edition. Those that require licence codes are unavailable.
		/// </summary>
		List<UpdateEditionInfo> AvailableEditions(Project project, List<object> reported)
		{
			List<UpdateEditionInfo> result = new List<UpdateEditionInfo>();
			foreach (UpdateProjectEdition edition in Editions(project))
			{
				object current = reported.Find(v => edition.VersionCheckType == VersionCheckType.Date ? v is DateTime : v is Version);
				bool newer = current == null || (current is DateTime ? (DateTime)current < edition.Date : (Version)current < edition.Version);
				if (!edition.IsEnabled || !newer || (current != null && !edition.IsAvailableTo(current)))
					continue;
				result.Add(UpdateEditionInfo.FromUpdateProjectEdition(edition, (edition.RequiredLicenseCodes ?? "").Trim(' ', ',', ';').Length > 0));
			}
			return result;
		}

		#endregion

		#region HTTP

		public void StartHttp(int port)
		{
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add(String.Format("http://127.0.0.1:{0}/", port));
			listener.Start();
			new Thread(() =>
			{
				while (listener.IsListening)
				{
					HttpListenerContext context = listener.GetContext();
					ThreadPool.QueueUserWorkItem(_ => ServeHttp(context));
				}
			}) { IsBackground = true }.Start();
		}

		void ServeHttp(HttpListenerContext context)
		{
			HttpListenerResponse response = context.Response;
			try
			{
				string body;
				using (StreamReader reader = new StreamReader(context.Request.InputStream))
					body = reader.ReadToEnd();
				NameValueCollection form = HttpUtility.ParseQueryString(body);
				string command = context.Request.Url.AbsolutePath.TrimEnd('/');
				command = command.Substring(command.LastIndexOf('/') + 1);
				Project project = LoadProject(form["ProjectName"]);

				switch (command)
				{
					case "startsession":
						response.Cookies.Add(new Cookie("CsuSession", Guid.NewGuid().ToString("N"), "/"));
						WriteHttp(response, ProtocolError.NoError, null, new List<string> { HttpProtocol.ToString(), ServerVersion.ToString(), form["SessionMode"] == "Test" ? "Test" : "Standard" });
						break;
					case "projectdetails":
						if (project == null)
						{
							WriteHttp(response, ProtocolError.ProjectNotAvailable, "No such project", null);
							break;
						}
						List<string> lines = new List<string> { ProtocolHelper.EncodeAttributeLine(new List<string> { project.ClientVersionFile, project.LicenseCodes.Count.ToString(), project.Items.Count.ToString() }) };
						project.LicenseCodes.ForEach(code => lines.Add(ProtocolHelper.EncodeAttribute(code)));
						project.Items.ForEach(item => lines.Add(ProtocolHelper.EncodeAttributeLine(new List<string>(item))));
						WriteHttpBody(response, String.Join("\n", lines.ToArray()) + "\n");
						break;
					case "notifylicense":
						WriteHttp(response, ProtocolError.LicenseRejected, "The licence was not accepted", null);
						break;
					case "availableeditions":
						if (project == null)
						{
							WriteHttp(response, ProtocolError.ProjectNotAvailable, "No such project", null);
							break;
						}
						List<object> reported = new List<object>();
						foreach (string key in form.AllKeys)
						{
							if (key != null && key.StartsWith("ItemVersion["))
								reported.Add(ParseVersionOrDate(form[key]));
						}
						if (form["CurrentVersion"] != null)
							reported.Add(new Version(form["CurrentVersion"]));
						if (form["CurrentDateTime"] != null)
							reported.Add(DateTime.Parse(form["CurrentDateTime"]));
						reported.RemoveAll(v => v == null);
						AvailableEditionsResponse editions = new AvailableEditionsResponse();
						editions.AvailableEditions.AddRange(AvailableEditions(project, reported));
						string rendered = RenderOverTcp(editions, HttpProtocol);
						WriteHttpBody(response, rendered.Substring(rendered.StartsWith("OK ") ? 3 : 2));
						break;
					case "editiondetails":
					case "editionfile":
						UpdateProjectEdition edition = FindEdition(project, new Guid(form["EditionId"]));
						if (edition == null)
						{
							WriteHttp(response, ProtocolError.EditionNotAvailable, "No such edition", null);
							break;
						}
						MemoryStream data = new MemoryStream();
						if (command == "editiondetails")
							UpdateEditionSerializer.SaveToStream(edition, data);
						else if (EditionFilePath(edition, form["FileName"]) == null)
						{
							WriteHttp(response, ProtocolError.FileNotAvailable, "No such file", null);
							break;
						}
						else
							data = new MemoryStream(File.ReadAllBytes(EditionFilePath(edition, form["FileName"])));
						response.ContentType = "application/octet-stream";
						response.ContentLength64 = data.Length;
						data.WriteTo(response.OutputStream);
						break;
					case "endsession":
						break;
					default:
						response.StatusCode = 404;
						break;
				}
			}
			catch (Exception ex)
			{
				Console.Error.WriteLine(ex);
				WriteHttp(response, ProtocolError.ServerError, ex.Message, null);
			}
			finally
			{
				response.Close();
			}
		}

		static object ParseVersionOrDate(string value)
		{
			Version version;
			DateTime date;
			if (Version.TryParse(value, out version))
				return version;
			if (DateTime.TryParse(value, out date))
				return date;
			return null;
		}

		/// <summary>
		/// The edition file's path, or null when the edition does not list it or it is missing.
		/// </summary>
		static string EditionFilePath(UpdateProjectEdition edition, string sourceFileName)
		{
			if (!edition.Files.Exists(f => f.SourceFileName == sourceFileName))
				return null;
			string path = Path.Combine(edition.EditionDirectory, sourceFileName);
			return File.Exists(path) ? path : null;
		}

		static void WriteHttp(HttpListenerResponse response, ProtocolError result, string message, List<string> attributes)
		{
			response.ContentType = "text/csu-response";
			response.Headers["X-Csu-Result-Code"] = result.ToString();
			if (message != null)
				response.Headers["X-Csu-Error-Message"] = message;
			if (attributes != null)
				WriteHttpBody(response, ProtocolHelper.EncodeAttributeLine(attributes) + "\n");
		}

		static void WriteHttpBody(HttpListenerResponse response, string body)
		{
			response.ContentType = "text/csu-response";
			response.Headers["X-Csu-Result-Code"] = ProtocolError.NoError.ToString();
			byte[] bytes = Encoding.UTF8.GetBytes(body);
			response.ContentLength64 = bytes.Length;
			response.OutputStream.Write(bytes, 0, bytes.Length);
		}

		/// <summary>
		/// Writes a response through 005's own TCP writer over a loopback socket and gives back
		/// what it wrote, so the HTTP body carries the same lines.
		/// </summary>
		static string RenderOverTcp(ProtocolResponse response, Version protocolVersion)
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			try
			{
				using (TcpClient reader = new TcpClient())
				{
					reader.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
					using (TcpClient writer = listener.AcceptTcpClient())
					{
						Thread write = new Thread(() =>
						{
							response.WriteToStream(writer.GetStream(), protocolVersion);
							writer.Client.Shutdown(SocketShutdown.Send);
						});
						write.Start();
						string text = new StreamReader(reader.GetStream(), Encoding.UTF8).ReadToEnd();
						write.Join();
						return text;
					}
				}
			}
			finally
			{
				listener.Stop();
			}
		}

		#endregion

		#region TCP

		public void StartTcp(int port)
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			new Thread(() =>
			{
				while (true)
				{
					TcpClient client = listener.AcceptTcpClient();
					new Thread(() => ServeTcp(client)) { IsBackground = true }.Start();
				}
			}) { IsBackground = true }.Start();
		}

		void ServeTcp(TcpClient client)
		{
			using (client)
			{
				NetworkStream stream = client.GetStream();
				NetworkReader reader = new NetworkReader(client.Client);
				Project project = null;
				try
				{
					while (true)
					{
						ProtocolCommand command = ProtocolCommand.ReadFromNetwork(reader, TcpProtocol);
						ProtocolResponse response;
						if (command is GoodbyeCommand)
							return;
						else if (command is ClientGreetingCommand)
							response = new ClientGreetingResponse { ProtocolVersion = TcpProtocol, ServerVersion = ServerVersion, Mode = ((ClientGreetingCommand)command).Mode };
						else if (command is SelectProjectCommand)
						{
							project = LoadProject(((SelectProjectCommand)command).ProjectName);
							if (project == null)
								response = new GenericErrorResponse(ProtocolError.ProjectNotAvailable, "No such project");
							else
							{
								SelectProjectResponse select = new SelectProjectResponse { ClientVersionFile = project.ClientVersionFile };
								select.LicenseCodes.AddRange(project.LicenseCodes);
								response = select;
							}
						}
						else if (command is NotifyLicenseCommand)
							response = new GenericErrorResponse(ProtocolError.LicenseRejected, "The licence was not accepted");
						else if (project == null)
							response = new GenericErrorResponse(ProtocolError.ProjectNotSpecified, "No project selected");
						else if (command is AvailableEditionsCommand)
						{
							AvailableEditionsCommand available = (AvailableEditionsCommand)command;
							AvailableEditionsResponse editions = new AvailableEditionsResponse();
							editions.AvailableEditions.AddRange(AvailableEditions(project, new List<object> { available.CurrentVersion, available.CurrentDate }));
							response = editions;
						}
						else if (command is EditionDetailsCommand || command is EditionFileCommand)
						{
							object id = command is EditionFileCommand ? ((EditionFileCommand)command).EditionVersion : ((EditionDetailsCommand)command).EditionVersion;
							UpdateProjectEdition edition = id is Guid ? FindEdition(project, (Guid)id) : null;
							if (edition == null)
								response = new GenericErrorResponse(ProtocolError.EditionNotAvailable, "No such edition");
							else if (command is EditionDetailsCommand)
								response = new EditionDetailsResponse { Edition = edition };
							else
							{
								string path = EditionFilePath(edition, ((EditionFileCommand)command).FileName);
								response = path == null ? (ProtocolResponse)new GenericErrorResponse(ProtocolError.FileNotAvailable, "No such file")
									: new EditionFileResponse { FileStream = File.OpenRead(path) };
							}
						}
						else
							response = new GenericErrorResponse(ProtocolError.ProtocolError, "Unsupported command");

						response.WriteToStream(stream, TcpProtocol);
						if (response is EditionFileResponse)
							((EditionFileResponse)response).FileStream.Close();
					}
				}
				catch (Exception ex)
				{
					Console.Error.WriteLine(ex.Message);
				}
			}
		}

		#endregion
	}
}
