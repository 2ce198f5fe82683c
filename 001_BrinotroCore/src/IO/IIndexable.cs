/*
 * Items that can be written to a stream and keyed under named indexes, plus a reader that rebuilds
 * an item from a stream.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Resources;

namespace Brinotro.Core.IO
{
    #region IIndexable

    public interface IIndexable<T> : IEnumerable<T>
    {
        ICollection<string> IndexNames { get; }
        void WriteItem(T item, Stream stream);
        ICollection<string> KeysOfItem(string indexName, T item);
    }

    #endregion

    #region IIndexedReader

    public interface IIndexedReader<T>
    {
        T Read(Stream stream);
    }

    #endregion
}
