using System;
using System.Collections.Generic;

using Brinotro.SoftwareUpdate.Model;

namespace Brinotro.SoftwareUpdate.Net
{
	/// <summary>
	/// Raised with byte counts while a file response body is received.
	/// </summary>
	public delegate void ResponseProgressEventHandler(object sender, ResponseProgressEventArgs e);

	public enum SessionMode
	{
		/// <summary>
		/// Test mode. Each client should specify a unique identifier, and the
		/// server will always work for each client as if it was the first time the 
		/// client was running.
		/// </summary>
		Test = 0,

		/// <summary>
		/// Standard mode. User name should identify the user. Server will report
		/// general project update information, not customized against an identifier.
		/// </summary>
		Standard = 1
	}

    /// <summary>
    /// SelectProjectResponse casts a numeric attribute to this, so member order gives the wire
    /// values: File 0, RegistryValue 1.
    /// </summary>
    public enum ItemVersionInfoType
    {
        File,
        RegistryValue
    }

  
    /// <summary>
    /// Explicit values keep each number fixed regardless of member order.
    /// </summary>
    public enum ProtocolError
    {
        NoError = 0,
        ProtocolError = 1,
        ProjectNotAvailable = 2,
        ProjectNotSpecified = 3,
        EditionNotAvailable = 4,
        FileNotAvailable = 5,
        NotAuthorized = 6,
        ServerError = 7,
        LicenseRejected = 8
    }

	/// <summary>
	/// Client side of one server connection: project selection, edition listing and downloads,
	/// license notification.
	/// </summary>
	public interface ICsuClientConnection: IDisposable
	{
		// Server-related members
		string ServerString { get; }
		void Connect();
		void Disconnect();
		bool IsConnected { get; }

		// Project-related members
		bool InitializeProject(string projectName);
		string CurrentProjectName { get; }

		// File download

        event ConnectionProgressEventHandler EditionFileProgress;
        /// <summary>
        /// Both overloads fetch the named file of one edition, into a caller-supplied stream or
        /// into a file.
        /// </summary>
        bool EditionFile(Guid editionId, string fileName, System.IO.Stream targetStream);
        bool EditionFile(Guid editionId, string fileName, string targetFileName);

		// Details
		UpdateProjectEdition EditionDetails(Guid editionId);

		// Error handling
		event ConnectionErrorEventHandler Error;

		/// <summary>
		/// Returns a list of license codes the server recognizes for the project
		/// associated with this connection.
		/// </summary>
		IEnumerable<String> ProjectLicenseCodes { get; }
        /// <summary>
        /// Per-item version-check settings of the selected project.
        /// </summary>
        IEnumerable<ItemVersionInfo> ProjectItemVersionInfo { get; }

        /// <summary>
        /// Gets a list of the editions of the project that are available for download,
        /// based on the specified current version.
        /// </summary>
        /// <param name="currentEdition"></param>
        /// <returns></returns>
        List<UpdateEditionInfo> AvailableEditions(Version currentEdition, DateTime currentDate);

        /// <summary>
        /// Gets a list of the editions of the project that are available for download.
        /// </summary>
        /// <returns></returns>
        List<UpdateEditionInfo> AvailableEditions(IEnumerable<ItemVersion> itemVersions);

		/// <summary>
		/// Notifies the server of a license the user is attempting to use.
		/// </summary>
		/// <param name="licenseId">The license id.</param>
		/// <param name="requiresVerification">Specifies whether the server has to verify this license across the network. 
		/// If the parameter is false, the server might reject this license and return bRejected, but will never
		/// respond to the request to verify the license with the noticication provider using network resources.</param>
		/// <param name="verificationCode">If required, the server will generate a unique verification
		/// code for use of this license. This code must be presented as part of each and every request to the server, 
		/// otherwise it will reject all requests.</param>
		/// <param name="bRejected">Specifies if the server rejects the license outright, usually referring
		/// to the user to a page where the license can be purchased.</param>
		/// <returns>True if no communication error with server.</returns>
		bool NotifyLicense(string productCode, string licenseId, bool requiresVerification,
			out string verificationCode, out bool bRejected);
    }
}
