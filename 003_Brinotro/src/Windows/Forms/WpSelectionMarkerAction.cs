namespace Brinotro.Windows.Forms
{
    /// <summary>
    /// Action that holds the selection it was created with and puts it back, both when it is
    /// performed and when it is undone.
    /// </summary>
    public class WpSelectionMarkerAction : WpAction
    {
        private SelectionInfo _selectionInfo;

        public WpSelectionMarkerAction(SelectionInfo selectionInfo)
        {
            _selectionInfo = selectionInfo;
        }
        protected override void PerformAction(WordProcessor wordProcessor)
        {
            RestoreSelection(wordProcessor);
        }
        protected override void UnperformAction(WordProcessor wordProcessor)
        {
            RestoreSelection(wordProcessor);
        }
        private void RestoreSelection(WordProcessor wordProcessor)
        {
            wordProcessor.Selection.SetSelection(_selectionInfo.StartIndex, _selectionInfo.StartIsAfterChar,
                _selectionInfo.EndIndex, _selectionInfo.EndIsAfterChar);
        }
    }
}
