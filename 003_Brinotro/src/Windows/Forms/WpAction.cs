/*
 * Adds an action's own work to transaction undo and redo: undo runs child transactions first and
 * then reverses this action, and redo runs in the opposite order.
 */
namespace Brinotro.Windows.Forms
{
    public abstract class WpAction : WpTransaction
    {
        protected abstract void UnperformAction(WordProcessor wordProcessor);
        protected abstract void PerformAction(WordProcessor wordProcessor);

        public override void Undo(WordProcessor wordProcessor)
        {
            base.Undo(wordProcessor);
            UnperformAction(wordProcessor);
        }

        public override void Redo(WordProcessor wordProcessor)
        {
            PerformAction(wordProcessor);
            base.Redo(wordProcessor);
        }
    }
}
