using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;

namespace Brinotro.Core
{
    /// <summary>
    /// Represents a MRU list.
    /// </summary>
    [ComVisible(false)]
    public class MruList : IEnumerable<string>
    {
        #region private variables
        /// <summary>
        /// Index 0 (First) is the most recent item, and Last is the oldest, which is dropped first.
        /// </summary>
        LinkedList<string> _items = new LinkedList<string>();
        /// <summary>
        /// This field is public, so writing it directly skips the trim that the MaxItemCount setter
        /// does.
        /// </summary>
        public int _maxItemCount = 10;
        #endregion //private variables

        #region public properties
        /// <summary>
        /// Gets or sets the maximum number of items to include on the MRU list.
        /// </summary>
        public int MaxItemCount
        {
            get { return _maxItemCount; }
            set
            {
                _maxItemCount = value;
                // Lowering the limit removes the oldest entries at once; a value of 0 or less
                // empties the list.
                TrimItemsToMaxCount();
            }
        }

        /// <summary>
        /// Gets the number of items currently in the MRU list.
        /// </summary>
        public int Count
        {
            get { return _items.Count; }
        }
        #endregion //public properties

        #region public methods

        /// <summary>
        /// Sets the specified item as the most recently used.
        /// </summary>
        /// <param name="filename">Item to set as the most recently used.</param>
        public void SetMostRecentlyUsed(string filename)
        {
            // Find compares with string equality, which is case-sensitive, so paths that differ
            // only in case are kept as separate entries.
            LinkedListNode<string> node = _items.Find(filename);
            if (node != null)
            {
                _items.Remove(node);
                // The existing node is moved to the front, so no trim is needed because the count
                // does not change.
                _items.AddFirst(node);
            }
            else
            {
                _items.AddFirst(filename);
                TrimItemsToMaxCount();
            }

            OnListChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Removes the specified item from the MRU list.
        /// </summary>
        /// <param name="filename">Item to remove from the MRU list.</param>
        public void RemoveItem(string filename)
        {
            // Only the first matching entry is removed, and ListChanged is raised only if
            // something was actually removed.
            if (_items.Contains(filename))
            {
                _items.Remove(filename);
                OnListChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raised when the MRU list changes.
        /// </summary>
        public event EventHandler ListChanged;

        /// <summary>
        /// Raises the ListChanged event.
        /// </summary>
        /// <param name="e">EventArgs.</param>
        public void OnListChanged(System.EventArgs e)
        {
            if (ListChanged != null)
                ListChanged(this, e);
        }

        /// <summary>
        /// Removes all items from the MRU list.
        /// </summary>
        public void Clear()
        {
            _items.Clear();
            OnListChanged(EventArgs.Empty);
        }
        #endregion //public methods

        #region private methods

        private void TrimItemsToMaxCount()
        {
            while (_items.Count > _maxItemCount)
            {
                _items.Remove(_items.Last);
            }
        }

        #endregion //private methods

        #region static factory methods

        /// <summary>
        /// Static factory method. Reads a MRU list from a file.
        /// </summary>
        /// <param name="filename">File name of the MRU list.</param>
        /// <returns>MruList object.</returns>
        public static MruList ReadMruList(string filename)
        {
            MruList mruList = new MruList();
            if (File.Exists(filename))
            {
                // A missing file gives an empty list instead of throwing.
                mruList.LoadFromFile(filename);
            }
            return mruList;
        }
        #endregion //static factory methods

        #region file methods
        /// <summary>
        /// Populates this MruList object from a file.
        /// </summary>
        /// <param name="filename">File name of the MRU list.</param>
        public void LoadFromFile(string filename)
        {
            using (FileStream stream = File.OpenRead(filename))
            using (StreamReader reader = new StreamReader(stream))
            {
                string line;
                // Lines are appended after any current items, with no check for duplicates and no
                // trim to MaxItemCount.
                while ((line = reader.ReadLine()) != null)
                {
                    _items.AddLast(line);
                }
            }
        }

        /// <summary>
        /// Writes the MRU list out to a file.
        /// </summary>
        /// <param name="filename">File name of the MRU list.</param>
        public void SaveToFile(string filename)
        {
            // OpenWrite does not truncate an existing file, which is why the length is set after
            // writing.
            using (FileStream stream = File.OpenWrite(filename))
            using (StreamWriter writer = new StreamWriter(stream))
            {
                for (LinkedListNode<string> item = _items.First; item != null; item = item.Next)
                {
                    writer.WriteLine(item.Value);
                }

                writer.Flush();

                // Truncate the file in case the file previously had a
                // larger MRU list than we just wrote out.
                stream.SetLength(stream.Position);
            }
        }

        #endregion //file methods

        #region IEnumerable<string> members
        public IEnumerator<string> GetEnumerator()
        {
            return _items.GetEnumerator();
        }
       
        #endregion //IEnumerable<string> members

        #region IEnumerable members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        #endregion
    }
}
