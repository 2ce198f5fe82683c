namespace Brinotro.Windows.Forms
{
    /// <summary>
    /// Action that only holds the selection it was created with; no behaviour is defined here.
    /// </summary>
    public class WpSelectionMarkerAction : WpAction
    {
        private SelectionInfo _selectionInfo;

        public WpSelectionMarkerAction(SelectionInfo selectionInfo)
        {
            _selectionInfo = selectionInfo;
        }
    }
}
