namespace Brinotro.SoftwareUpdate.Client
{
    /// <summary>
    /// The method that will handle a file in use event.
    /// </summary>
    public delegate void FileInUseEventHandler(object sender, FileInUseEventArgs e);
}
