namespace Brinotro.SoftwareUpdate
{
    /// <summary>
    /// The method that will handle a process event.
    /// </summary>
    public delegate void ProcessEventHandler(object sender, ProcessEventArgs e);
}
