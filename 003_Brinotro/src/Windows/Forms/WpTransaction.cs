using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Brinotro.Windows.Forms
{
    /// <summary>
    /// Defines a Transaction for the Undo/Redo System.
    /// </summary>
    public class WpTransaction
    {
        #region Data
        private WpTransaction _owner;
        #endregion

        #region Private Methods
        /// <summary>
        /// Associate this Action as belonging to a Transaction.
        /// </summary>
        internal void AttachToTransaction(WpTransaction transaction)
        {
            // A transaction may belong to only one owner. Attaching it again to the same owner is
            // allowed, but attaching it to a different owner throws.
            if (_owner != null && !object.ReferenceEquals(_owner, transaction))
            {
                throw new InvalidOperationException();
            }
            _owner = transaction;
        }

        /// <summary>
        /// Dissociate this Action from any Transaction.
        /// </summary>
        internal void DetachFromTransaction()
        {
            _owner = null;
        }
        #endregion

        #region Public Data
        /// <summary>
        /// Constructor.
        /// </summary>
        public WpTransaction()
        {
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the Transaction which contains this Action.
        /// </summary>
        public WpTransaction Owner
        {
            get { return _owner; }
        }

        /// <summary>
        /// True when the tree holds no WpAction at any depth. Null entries and empty nested
        /// transactions are ignored.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                foreach (WpTransaction transaction in _items)
                {
                    if (transaction is WpAction)
                        return false;
                    if (transaction != null && !transaction.IsEmpty)
                        return false;
                }
                return true;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Adds a Transaction to this Transaction.
        /// </summary>
        /// <param name="transaction">Transaction to add.</param>
        public void AppendTransaction(WpTransaction transaction)
        {
            // The item is added before it is attached, so when the attach throws the item stays in
            // the list anyway.
            _items.AddLast(transaction);
            transaction.AttachToTransaction(this);
        }

        /// <summary>
        /// Removes all Transaction from this Transaction.
        /// </summary>
        public void ClearTransactions()
        {
            // Detaches every child so each one can be appended to another transaction later.
            while (_items.Count > 0)
            {
                _items.Last.Value.DetachFromTransaction();
                _items.RemoveLast();
            }
        }

        /// <summary>
        /// Redoes all Actions and Transaction in this Transaction. Called by Owner Document.
        /// </summary>
        public virtual void Redo(WordProcessor wordProcessor)
        {
            // Redo runs the children first to last, in the order they were recorded.
            for (LinkedListNode<WpTransaction> t = _items.First; t != null; t = t.Next)
                t.Value.Redo(wordProcessor);
        }

        /// <summary>
        /// Undoes all Actions and Transaction in this Transaction. Called by Owner Document.
        /// </summary>
        public virtual void Undo(WordProcessor wordProcessor)
        {
            // Undo runs in reverse order so later changes are undone before the earlier ones they
            // depend on.
            for (LinkedListNode<WpTransaction> t = _items.Last; t != null; t = t.Previous)
                t.Value.Undo(wordProcessor);
        }
        #endregion

        #region Private Data
        private LinkedList<WpTransaction> _items = new LinkedList<WpTransaction>();
        #endregion
    }
}
