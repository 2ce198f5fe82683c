namespace Brinotro.SoftwareUpdate.Client
{
    /// <summary>
    /// Represents the status of an update in the persistant store.
    /// </summary>
    public enum UpdatePlanPhase
    {
        /// <summary>The update has not been started.</summary>
        NotStarted, 
        /// <summary>The update has been initialized.</summary>
        Initialize, 
        /// <summary>The update has started downloading.</summary>
        Download, 
        /// <summary>The update has started copying.</summary>
        Copy, 
        /// <summary>The update has started executing.</summary>
        ExecuteStarted, 
        /// <summary>The update has completed executing.</summary>
        ExecuteCompleted, 
        /// <summary>The update has started registering.</summary>
        Register, 
        /// <summary>The update has started deleting.</summary>
        Delete, 
        /// <summary>The update has started installing.</summary>
        Install, 
        /// <summary>The update has started post install actions.</summary>
        PostInstall, 
        /// <summary>The update has completed.</summary>
        Complete, 
    }
}
