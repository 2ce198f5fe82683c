namespace Brinotro.SoftwareUpdate.Client
{
    /// <summary>
    /// The method that will handle an update edition file event.
    /// </summary>
    public delegate void UpdateEditionFileEventHandler(object sender, UpdateEditionFileEventArgs e);
}
