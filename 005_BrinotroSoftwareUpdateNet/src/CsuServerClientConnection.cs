/*
 * Talks to an update server over one TCP socket, exchanging command and response pairs. Connect
 * reads host and port from the server string and opens the socket with 60-second timeouts. It
 * wraps the socket in a single NetworkReader that every later response is read from, then sends
 * the greeting that fixes the protocol version for all later traffic. Each public operation writes
 * one command to the socket's stream and reads exactly one response before returning, so calls
 * must not overlap. Failures go to InvokeError and come back as false, null or an empty list
 * rather than being thrown to the caller.
 */
namespace Brinotro.SoftwareUpdate.Net {
    using System;
    using System.Collections.Generic;
    using System.Net.Sockets;
    using System.IO;
    using Brinotro.SoftwareUpdate.Model;


    /// <summary>
    /// Implementation of <see cref="ICsuClientConnection"/> that
    /// uses TCP as a transport.
    /// </summary>
    public class CsuServerClientConnection : CsuClientConnectionBase {
        /// <summary>
        /// Delegates to the two-argument constructor with no owning ConnectionProvider.
        /// </summary>
        public CsuServerClientConnection(String serverString)
            : this(serverString, null) {
        }

        /// <summary>
        /// Highest protocol version this client can read; the server may settle on this version or
        /// a lower one, never a higher one.
        /// </summary>
        private Version _defaultProtocolVersion = new Version(1, 2);

        private TcpClient _tcpClient;
        /// <summary>
        /// Version passed to every command write and response read; it starts at the default and is
        /// replaced by the server's choice in GreetServer.
        /// </summary>
        private Version _protocolVersion;
        /// <summary>
        /// Records whether the server answered the greeting in test mode.
        /// </summary>
        private bool _isServerTestMode;
        /// <summary>
        /// One reader over the socket, created in Connect and used for every response read, so it
        /// must exist before any command is sent.
        /// </summary>
        private NetworkReader _reader;

        /// <summary>
        /// License codes of the project chosen by the last successful InitializeProject; emptied at
        /// the start of each attempt.
        /// </summary>
        private List<String> _projectLicenseCodes = new List<String>();
        private String _currentProjectName;

        public CsuServerClientConnection(String serverString, ConnectionProvider owner)
            : base(serverString, owner) {
            _protocolVersion = _defaultProtocolVersion;
        }

        public override bool IsConnected {
            get {
                // True only after Connect has created the client and while its socket reports
                // connected; Disconnect nulls the client, so this turns false.
                return _tcpClient != null && _tcpClient.Connected;
            }
        }

        public override IEnumerable<string> ProjectLicenseCodes {
            get { return _projectLicenseCodes; }
        }

        public override IEnumerable<ItemVersionInfo> ProjectItemVersionInfo
        {
            // This transport offers no per-item version data and always throws
            // NotSupportedException.
            get { throw new NotSupportedException(); }
        }

        public override String CurrentProjectName {
            get { return _currentProjectName; }
        }

        public override void Connect() {
            // Parse host and port number from the server string, after its csu:// prefix.
            string[] parts = (ServerString.StartsWith("csu://") ? ServerString.Substring(6) : ServerString).Split(':');
            string host = "updates.vendor.example";
            int port = 9200;

            if (parts.Length > 0) {
                host = parts[0];
            }

            if (parts.Length > 1) {
                try {
                    // A port that is not a number is ignored and the default 9200 kept.
                    port = Convert.ToInt32(parts[1]);
                } catch (FormatException) {
                }
            }

            // Establish connection
            _tcpClient = new TcpClient();
            // Send and receive time out after 60 seconds, so a silent server makes a command fail
            // instead of blocking; the exception then reaches InvokeError.
            _tcpClient.ReceiveTimeout = 60000;
            _tcpClient.SendTimeout = 60000;
            // Disables Nagle batching so each short command goes out at once instead of waiting to
            // be coalesced.
            _tcpClient.NoDelay = true;
            _tcpClient.Connect(host, port);

            // Create a reader
            _reader = new NetworkReader(_tcpClient.Client);

            // Say hello to the server
            bool isGreeted = GreetServer();
            // A failed greeting, already reported through InvokeError, closes the socket but does
            // not throw, so callers must check IsConnected afterwards.
            if (!isGreeted) {
                Disconnect();
            }
        }

        public override void Disconnect() {
            // Makes repeated calls harmless and skips the goodbye when there is no live socket.
            if (!IsConnected) {
                return;
            }

            // Tells the server the session is ending before the socket is shut; a failed goodbye
            // is reported but does not stop the shutdown.
            Goodbye();

            // Passing false means the socket cannot be reused; clearing the field makes
            // IsConnected false.
            _tcpClient.Client.Disconnect(false);
            _tcpClient = null;
        }

        private bool UnderstandsProtocolVersion(Version version) {
            // Example: with the 1.2 default, a server offering 1.1 or 1.2 is accepted and 1.3 is
            // rejected.
            return version <= _defaultProtocolVersion;
        }

        public override bool InitializeProject(String projectName) {
            try {
                NetworkStream stream = _tcpClient.GetStream();

                // Cleared before the request so a failed or rejected selection leaves no codes
                // from the previous project.
                _projectLicenseCodes.Clear();

                SelectProjectCommand command = new SelectProjectCommand(projectName);
                command.WriteToStream(stream, _protocolVersion);

                SelectProjectResponse response = new SelectProjectResponse();
                response.ReadFromNetwork(_reader, _protocolVersion);

                if (response.IsError) {
                    ProtocolError error = response.Error;
                    switch (error) {
                        // An unknown project is an expected answer: it returns false without
                        // raising an error event, and the previous project name is kept.
                        case ProtocolError.ProjectNotAvailable:
                            return false;

                        default:
                            // Any other server error is thrown only to be caught below, reported
                            // through InvokeError and turned into false.
                            throw new ProtocolException(response.ErrorMessage);
                    }
                }

                _projectLicenseCodes.AddRange(response.LicenseCodes);
                _currentProjectName = projectName;

                return true;
            } catch (Exception ex) {
                InvokeError(ex);
                return false;
            }
        }

        public override bool NotifyLicense(string productCode, string licenseId, bool requiresVerification, out string verificationCode, out bool bRejected) {
            // Out parameters are set first so every exit, the catch included, hands back defined
            // values.
            bRejected = false;
            verificationCode = null;

            try {
                NetworkStream stream = _tcpClient.GetStream();

                NotifyLicenseCommand command = new NotifyLicenseCommand();
                command.ProductCode = productCode;
                command.LicenseGuid = licenseId;
                command.RequiresVerification = requiresVerification;
                command.WriteToStream(stream, _protocolVersion);

                NotifyLicenseResponse response = new NotifyLicenseResponse();
                response.ReadFromNetwork(_reader, _protocolVersion);

                if (response.IsError) {
                    ProtocolError error = response.Error;
                    switch (error) {
                        case ProtocolError.LicenseRejected:
                            // A rejected license still passes the server's verification code back
                            // to the caller, together with bRejected set to true.
                            verificationCode = response.VerificationCode;
                            bRejected = true;
                            return false;

                        default:
                            throw new ProtocolException(response.ErrorMessage);
                    }
                }

                verificationCode = response.VerificationCode;
                return true;
            } catch (Exception ex) {
                InvokeError(ex);
                return false;
            }
        }

        private bool GreetServer() {
            // The greeting announces protocol 1.2, the application's product version, the client
            // identifier, the machine name, the session mode and the license summary.
            ClientGreetingCommand command = new ClientGreetingCommand(
                new Version(1, 2),
                new Version(System.Windows.Forms.Application.ProductVersion),
                GetClientIdentifier(),
                GetComputerName(),
                IsTestMode() ? SessionMode.Test : SessionMode.Standard,
                GetLicenseSummary()
                );

            try {
                NetworkStream stream = _tcpClient.GetStream();
                // Written with the default version because negotiation has not happened yet; this
                // has to be the first command on a new socket.
                command.WriteToStream(stream, _protocolVersion);

                ClientGreetingResponse response = new ClientGreetingResponse();
                response.ReadFromNetwork(_reader, _protocolVersion);

                if (response.IsError) {
                    throw new ProtocolException(response.ErrorMessage);
                }

                Version serverProtocolVersion = response.ProtocolVersion;

                if (!UnderstandsProtocolVersion(serverProtocolVersion)) {
                    throw new ProtocolException("Client does not understand protocol version " + serverProtocolVersion.ToString());
                }

                // From here on every command and response uses the server's version, which may be
                // lower than the client's default.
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
                GoodbyeCommand command = new GoodbyeCommand();
                // Written without a protocol version and with no response read, since the socket
                // is shut right after.
                command.WriteToStream(_tcpClient.GetStream());
                return true;
            } catch (Exception ex) {
                InvokeError(ex);
                return false;
            }
        }

        public override List<UpdateEditionInfo> AvailableEditions(IEnumerable<ItemVersion> itemVersions) {
            // Item-based edition queries are not offered over this transport and always throw.
            throw new NotSupportedException();
        }
        public override List<UpdateEditionInfo> AvailableEditions(Version currentEdition, DateTime currentDate) {
            AvailableEditionsCommand command = new AvailableEditionsCommand(currentEdition, currentDate);

            try {
                NetworkStream stream = _tcpClient.GetStream();
                command.WriteToStream(stream, _protocolVersion);

                AvailableEditionsResponse response = new AvailableEditionsResponse();
                response.ReadFromNetwork(_reader, _protocolVersion);

                if (response.IsError) {
                    throw new ProtocolException(response.ErrorMessage);
                }

                // An error yields an empty list, the same value as a server reporting no editions;
                // only the error event tells the two apart.
                return response.AvailableEditions;
            } catch (Exception ex) {
                InvokeError(ex);
                return new List<UpdateEditionInfo>();
            }
        }

        public override UpdateProjectEdition EditionDetails(Guid editionId) {
            EditionDetailsCommand command = new EditionDetailsCommand(editionId);

            try {
                NetworkStream stream = _tcpClient.GetStream();
                command.WriteToStream(stream, _protocolVersion);

                EditionDetailsResponse response = new EditionDetailsResponse();
                response.ReadFromNetwork(_reader, _protocolVersion);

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
                NetworkStream stream = _tcpClient.GetStream();

                EditionFileCommand command = new EditionFileCommand(editionId, fileName);
                command.WriteToStream(stream, _protocolVersion);

                EditionFileResponse response = new EditionFileResponse();
                // Subscribed before the read starts so progress raised during the download is
                // forwarded.
                response.DownloadProgress += new ResponseProgressEventHandler(Response_DownloadProgress);
                // File bytes go into the caller's stream, which this method neither rewinds nor
                // disposes.
                response.FileStream = targetStream;
                response.ReadFromNetwork(_reader, _protocolVersion);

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
