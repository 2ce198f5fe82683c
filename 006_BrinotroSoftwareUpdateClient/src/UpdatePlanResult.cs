namespace Brinotro.SoftwareUpdate.Client
{
    /// <summary>
    /// Represents the result of an update.
    /// </summary>
    public enum UpdatePlanResult
    {
        /// <summary>The update was successful.</summary>
        Success, 

        /// <summary>The update has not been initialized</summary>
        NotInitialized, 

        /// <summary>The update requires a reboot.</summary>
        RequireReboot,

        /// <summary>The update failed.</summary>
        Fail,

        /// <summary>The update was interrupted by the user.</summary>
        UserCancel,

        /// <summary>No connection could be made to the update server.</summary>
        NoUpdateServerAvailable
    }
}
