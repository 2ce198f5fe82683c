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
            // A selection already at these offsets stays as it is, so a caret on a page break,
            // which has no offset of its own, is not moved off it.
            if (wordProcessor.Selection.StartIndex == _selectionInfo.StartIndex && wordProcessor.Selection.EndIndex == _selectionInfo.EndIndex)
                return;
            wordProcessor.Selection.SetSelection(_selectionInfo.StartIndex, _selectionInfo.StartIsAfterChar,
                _selectionInfo.EndIndex, _selectionInfo.EndIsAfterChar);
        }
    }
}
