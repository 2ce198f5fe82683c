/*
 * Talks to an update server over HTTP, sending each command as a form-encoded POST to the server
 * string plus a command name and parsing the reply into a typed response. There is no lasting
 * socket; the session lives in cookies. Connect creates a fresh CookieContainer, the startsession
 * greeting lets the server set its session cookie, and every later request carries that cookie.
 * IsConnected is true only while the container holds a cookie. The greeting also settles the
 * protocol version used to parse all later replies. Operations report failures through InvokeError
 * and return false, null or an empty list, except Connect, which throws IOException when the
 * greeting fails.
 */
namespace Brinotro.SoftwareUpdate.Net {
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Net;
    using System.IO;
    using System.Reflection;
    using System.Web;
    using Brinotro.SoftwareUpdate.Model;

    /// <summary>
    /// Implementation of <see cref="ICsuClientConnection"/> that
    /// uses HTTP as a transport.
    /// </summary>
    public class HttpCsuClientConnection : CsuClientConnectionBase {
        /// <summary>
        /// Command names, appended by GetUrlForCommand as the last path segment of the request URL.
        /// </summary>
        private const String COMMAND_AVAILABLE_EDITIONS = "availableeditions";
        private const String COMMAND_EDITION_DETAILS = "editiondetails";
        private const String COMMAND_EDITION_FILE = "editionfile";
        private const String COMMAND_END_SESSION = "endsession";
        private const String COMMAND_NOTIFY_LICENSE = "notifylicense";
        private const String COMMAND_PROJECT_DETAILS = "projectdetails";
        private const String COMMAND_START_SESSION = "startsession";

        /// <summary>
        /// Delegates to the two-argument constructor with no owning ConnectionProvider.
        /// </summary>
        public HttpCsuClientConnection(String serverString)
            : this(serverString, null) {
        }

        /// <summary>
        /// Highest protocol version this client can parse; the server's answer is accepted only if
        /// it is this version or lower.
        /// </summary>
        private Version _defaultProtocolVersion = new Version(1, 3);

        /// <summary>
        /// Holds the server's session cookies; replaced on every Connect and cleared on Disconnect.
        /// </summary>
        private CookieContainer _cookies;
        /// <summary>
        /// Sent in the greeting and used to parse every reply. Once a greeting succeeds it takes
        /// the server's version and later Connect calls do not reset it, so a reconnect announces
        /// the version settled earlier.
        /// </summary>
        private Version _protocolVersion;
        private bool _isServerTestMode;

        private List<String> _projectLicenseCodes = new List<String>();
        /// <summary>
        /// Per-item version data from the last successful project selection; this transport fills
        /// it, while the TCP one does not.
        /// </summary>
        private List<ItemVersionInfo> _projectItemVersionInfos = new List<ItemVersionInfo>();
        private String _currentProjectName;

        public HttpCsuClientConnection(String serverString, ConnectionProvider owner)
            : base(serverString, owner) {
            _protocolVersion = _defaultProtocolVersion;
        }

        public override bool IsConnected {
            get {
                // An empty container counts as disconnected, so if the server sets no cookie the
                // connection never appears connected and Disconnect skips the end-session request.
                return _cookies != null && _cookies.Count > 0;
            }
        }

        public override IEnumerable<string> ProjectLicenseCodes {
            get { return _projectLicenseCodes; }
        }

        public override IEnumerable<ItemVersionInfo> ProjectItemVersionInfo {
            get { return _projectItemVersionInfos; }
        }

        public override String CurrentProjectName {
            get { return _currentProjectName; }
        }

        public override void Connect() {
            // A new container on each connect, so no cookie from an earlier session goes out with
            // the greeting.
            _cookies = new CookieContainer();

            // Say hello to the server
            bool isGreeted = GreetServer();
            if (!isGreeted) {
                Disconnect();
                // A failed greeting is reported through InvokeError and also thrown to the caller,
                // whereas the TCP connection only reports it.
                throw new IOException("Unable to connect");
            }
        }

        public override void Disconnect() {
            // Makes repeated calls harmless and sends no end-session request when no session
            // cookie exists.
            if (!IsConnected) {
                return;
            }

            Goodbye();
            // Dropping the container ends the client side of the session whatever the server
            // answered.
            _cookies = null;
        }

        private bool UnderstandsProtocolVersion(Version version) {
            return version <= _defaultProtocolVersion;
        }

        /// <summary>
        /// Posts one command and, when response is not null, lets that object parse the reply body
        /// with the current protocol version; with null the body is never read.
        /// </summary>
        private void SendCommand(String command, Dictionary<string, string> arguments, ref ProtocolResponse response) {
            String url = GetUrlForCommand(command);

            HttpWebRequest request = (HttpWebRequest) HttpWebRequest.Create(url);
            // Sharing the container sends the session cookie with the request and stores any
            // cookies the server sets in its reply.
            request.CookieContainer = _cookies;
            request.AllowAutoRedirect = true;
            request.ContentType = "application/x-www-form-urlencoded";
            request.Method = "POST";
            // The user agent is "Brinotro Software Update/" followed by the client version string.
            request.UserAgent = String.Format("Brinotro Software Update/{0}", GetClientVersionString());

            StringBuilder builder = new StringBuilder();

            // Builds the body as key=value pairs joined by '&' in the dictionary's enumeration
            // order, URL-encoding only the values. For example, ProjectName "A B" with Verify
            // "True" gives "ProjectName=A+B&Verify=True".
            if (arguments != null) {
                foreach (KeyValuePair<string, string> pair in arguments) {
                    if (builder.Length > 0) {
                        builder.Append("&");
                    }
                    builder.Append(pair.Key);
                    builder.Append("=");
                    builder.Append(HttpUtility.UrlEncode(pair.Value));
                }
            }

            // The length given is the body's character count.
            request.ContentLength = builder.Length;

            using (Stream requestStream = request.GetRequestStream()) {
                // Disposing the writer flushes the body and closes the request stream, which must
                // happen before GetResponse sends the request.
                using (StreamWriter writer = new StreamWriter(requestStream)) {
                    writer.Write(builder);
                }

                // GetResponse throws WebException for error HTTP statuses; it propagates to the
                // calling operation's catch block and from there to InvokeError.
                using (HttpWebResponse webresponse = (HttpWebResponse) request.GetResponse()) {
                    if (response != null) {
                        using (HttpWebResponseReader reader = new HttpWebResponseReader(webresponse)) {
                            response.ReadFromHttpResponse(reader, _protocolVersion);
                        }
                    }
                }
            }
        }

        private String GetClientVersionString() {
            String version;
            // Uses the assembly version attribute if one is found, otherwise the application's
            // product version; the result goes out as ClientVersion and in the user agent.
            object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyVersionAttribute), false);
            if (attributes.Length > 0) {
                version = ((AssemblyVersionAttribute) attributes[0]).Version;
            } else {
                version = System.Windows.Forms.Application.ProductVersion;
            }
            return version;
        }

        public override bool InitializeProject(String projectName) {
            try {
                // Both project lists are emptied before the request, so after a failure they stay
                // empty while the previous project name is kept.
                _projectLicenseCodes.Clear();
                _projectItemVersionInfos.Clear();

                Dictionary<String, String> arguments = new Dictionary<string,string>();
                arguments.Add("ProjectName", projectName);

                SelectProjectResponse response = new SelectProjectResponse();
                // The typed variable is kept for reading results after SendCommand, which takes
                // the base type by reference and fills the same object.
                ProtocolResponse response2 = response;
                SendCommand(COMMAND_PROJECT_DETAILS, arguments, ref response2);

                if (response.IsError) {
                    ProtocolError error = response.Error;
                    switch (error) {
                        case ProtocolError.ProjectNotAvailable:
                            // An unknown project is an expected answer: it returns false with no
                            // error event.
                            return false;

                        default:
                            throw new ProtocolException(response.ErrorMessage);
                    }
                }

                // Both lists are filled and the name recorded only after a successful reply.
                _projectLicenseCodes.AddRange(response.LicenseCodes);
                _projectItemVersionInfos.AddRange(response.ItemVersionInfos);
                _currentProjectName = projectName;

                return true;
            } catch (Exception ex) {
                InvokeError(ex);
                return false;
            }
        }

        private string GetUrlForCommand(String command) {
            // Adds a slash only when one is missing, so a server string ending in "/api" and one
            // ending in "/api/" both lead to ".../api/projectdetails".
            return String.Format("{0}{1}{2}", ServerString, ServerString.EndsWith("/") ? "" : "/", command);
        }

        public override bool NotifyLicense(string productCode, string licenseId, bool requiresVerification, out string verificationCode, out bool bRejected) {
            bRejected = false;
            verificationCode = null;

            try {
                Dictionary<String, String> arguments = new Dictionary<string, string>();
                arguments.Add("ProductCode", productCode);
                arguments.Add("LicenseId", licenseId);
                // bool.ToString sends "True" or "False".
                arguments.Add("Verify", requiresVerification.ToString());

                NotifyLicenseResponse response = new NotifyLicenseResponse();
                ProtocolResponse response2 = response;
                SendCommand(COMMAND_NOTIFY_LICENSE, arguments, ref response2);

                // A LicenseRejected answer still hands back the server's verification code, with
                // bRejected set to true.
                if (response.IsSuccess) {
                    verificationCode = response.VerificationCode;
                    return true;
                } else {
                    ProtocolError error = response.Error;
                    switch (error) {
                        case ProtocolError.LicenseRejected:
                            verificationCode = response.VerificationCode;
                            bRejected = true;
                            return false;

                        default:
                            // Other errors are thrown to the catch below, reported there, and
                            // return false with bRejected still false.
                            throw new ProtocolException(response.ErrorMessage);
                    }
                }
            } catch (Exception ex) {
                InvokeError(ex);
                return false;
            }
        }

        private bool GreetServer() {
            try {
                Dictionary<String, String> arguments = new Dictionary<string, string>();
                // On a first connect this is the 1.3 default; it is also the version the greeting
                // reply is parsed with.
                arguments.Add("ProtocolVersion", _protocolVersion.ToString());
                arguments.Add("ClientVersion", GetClientVersionString());
                arguments.Add("ClientId", GetClientIdentifier());
                arguments.Add("MachineName", GetComputerName());
                // Sends the enum member's name as the session mode.
                arguments.Add("SessionMode", IsTestMode() ? SessionMode.Test.ToString() : SessionMode.Standard.ToString());
                arguments.Add("LicenseSummary", GetLicenseSummary());

                ClientGreetingResponse response = new ClientGreetingResponse();
                ProtocolResponse response2 = response;
                SendCommand(COMMAND_START_SESSION, arguments, ref response2);

                if (response.IsError) {
                    throw new ProtocolException(response.ErrorMessage);
                }

                Version serverProtocolVersion = response.ProtocolVersion;

                if (!UnderstandsProtocolVersion(serverProtocolVersion)) {
                    throw new ProtocolException("Client does not understand protocol version " + serverProtocolVersion.ToString());
                }

                // From here on every reply is parsed with the server's version, which may be below
                // the client's default.
                _protocolVersion = serverProtocolVersion;
                _isServerTestMode = response.Mode == SessionMode.Test;

                return true;
            } catch (Exception ex) {
                InvokeError(ex);
            }

            return false;
        }

        private bool Goodbye() {
            try {
                ProtocolResponse response = null;
                // With no response object, SendCommand never reads the body, so only HTTP-level
                // failures count as errors here.
                SendCommand(COMMAND_END_SESSION, null, ref response);
                return true;
            } catch (Exception ex) {
                InvokeError(ex);
                return false;
            }
        }

        /// <summary>
        /// Sends each item's version under the key "ItemVersion[name]", so an item "core" at
        /// Version 2.1 becomes ItemVersion[core]=2.1. DateTime values use the sortable "s" form and
        /// strings pass unchanged. Any other version type, a repeated item name (Dictionary.Add
        /// throws) or a null sequence ends in InvokeError and an empty list.
        /// </summary>
        public override List<UpdateEditionInfo> AvailableEditions(IEnumerable<ItemVersion> itemVersions) {
            try {
                Dictionary<String, String> arguments = new Dictionary<String, String>();
                // The project name comes from the last successful InitializeProject and is null
                // before one.
                arguments.Add("ProjectName", _currentProjectName);
                foreach (ItemVersion iv in itemVersions) {
                    String formattedVersion;
                    if (iv.Version is DateTime) {
                        formattedVersion = ((DateTime) iv.Version).ToString("s");
                    } else if (iv.Version is Version) {
                        formattedVersion = ((Version) iv.Version).ToString();
                    } else if (iv.Version is String) {
                        formattedVersion = (String) iv.Version;
                    } else {
                        throw new ArgumentException("version is not a DateTime or Version");
                    }

                    arguments.Add(String.Format("ItemVersion[{0}]", iv.ItemName),
                                  formattedVersion);
                }

                AvailableEditionsResponse response = new AvailableEditionsResponse();
                ProtocolResponse response2 = response;
                SendCommand(COMMAND_AVAILABLE_EDITIONS, arguments, ref response2);

                if (response.IsError) {
                    throw new ProtocolException(response.ErrorMessage);
                }

                return response.AvailableEditions;

            } catch (Exception ex) {
                InvokeError(ex);
                return new List<UpdateEditionInfo>();
            }
        }

        /// <summary>
        /// Asks for editions newer than a single product version and date, without per-item data.
        /// </summary>
        public override List<UpdateEditionInfo> AvailableEditions(Version currentVersion, DateTime currentDate) {
            try {
                Dictionary<String, String> arguments = new Dictionary<string, string>();
                arguments.Add("ProjectName", _currentProjectName);
                arguments.Add("CurrentVersion", currentVersion.ToString());
                // The sortable "s" pattern gives culture-independent yyyy-MM-ddTHH:mm:ss text with
                // no time zone.
                arguments.Add("CurrentDateTime", currentDate.ToString("s"));

                AvailableEditionsResponse response = new AvailableEditionsResponse();
                ProtocolResponse response2 = response;
                SendCommand(COMMAND_AVAILABLE_EDITIONS, arguments, ref response2);

                if (response.IsError) {
                    throw new ProtocolException(response.ErrorMessage);
                }

                return response.AvailableEditions;

            } catch (Exception ex) {
                InvokeError(ex);
                return new List<UpdateEditionInfo>();
            }
        }

        public override UpdateProjectEdition EditionDetails(Guid editionId) {
            try {
                Dictionary<String, String> arguments = new Dictionary<string, string>();
                arguments.Add("ProjectName", _currentProjectName);
                // Guid.ToString gives the default hyphenated form.
                arguments.Add("EditionId", editionId.ToString());

                EditionDetailsResponse response = new EditionDetailsResponse();
                ProtocolResponse response2 = response;
                SendCommand(COMMAND_EDITION_DETAILS, arguments, ref response2);

                if (response.IsError) {
                    throw new ProtocolException(response.ErrorMessage);
                }

                return response.Edition;

            } catch (Exception ex) {
                InvokeError(ex);
                // Null means failure; the cause has already gone to InvokeError.
                return null;
            }
        }

        public override bool EditionFile(Guid editionId, string fileName, Stream targetStream) {
            try {
                Dictionary<String, String> arguments = new Dictionary<string, string>();
                arguments.Add("ProjectName", _currentProjectName);
                arguments.Add("EditionId", editionId.ToString());
                arguments.Add("FileName", fileName);

                EditionFileResponse response = new EditionFileResponse();
                // Subscribed before the request is sent so progress raised while the body is read
                // is forwarded.
                response.DownloadProgress += new ResponseProgressEventHandler(Response_DownloadProgress);
                // File bytes go into the caller's stream, which this method neither rewinds nor
                // disposes.
                response.FileStream = targetStream;
                ProtocolResponse response2 = response;
                SendCommand(COMMAND_EDITION_FILE, arguments, ref response2);

                if (response.IsError) {
                    throw new ProtocolException(response.ErrorMessage);
                }

                return true;

            } catch (Exception ex) {
                InvokeError(ex);
                return false;
            }
        }

        private void Response_DownloadProgress(object sender, ResponseProgressEventArgs e) {
            // Re-raises the response's byte counts as this connection's own edition-file progress
            // event.
            OnEditionFileProgress(new ConnectionProgressEventArgs(e.BytesReceived, e.TotalBytesToReceive));
        }
    }
}
