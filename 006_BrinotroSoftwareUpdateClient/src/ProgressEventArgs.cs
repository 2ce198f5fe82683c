namespace Brinotro.SoftwareUpdate.Client
{
    /// <summary>
    /// The method that will handle a progress event.
    /// </summary>
    public delegate void ProgressEventHandler(object sender, ProgressEventArgs e);
}
