namespace Brinotro.SoftwareUpdate.Client
{
    /// <summary>
    /// Specifies the results of an install.
    /// </summary>
    public enum InstallResult
    {
        /// <summary>The install was successful.</summary>
        Success,

        /// <summary>Install requires reboot.</summary>
        RequiresReboot,

        /// <summary>Install failed.</summary>
        Failed,

        /// <summary>The update was interrupted by the user.</summary>
        UserCancel
    }
}
