using System;
using System.IO;
using System.Collections.Generic;
using System.Text;

namespace Brinotro.Core.IO {
	/// <summary>
	/// Provides indexed access to a data file
	/// </summary>
	/// <remarks>
	/// <para>IndexedFile is the primary class within the Brinotro IndexedFile framework. It provides
	/// fast access to a previously generated data and index file.</para>
	/// 
	/// <para>IndexedFile requires two input streams: one for the data file and another for the index
	/// file. Once opened, however, it handles access to the file data, and allows users to manipulate
	/// files at a high level.</para>
	/// </remarks>
	public class IndexedFile<T> : IDisposable {
		// Internal-use members for working with the data and index files
		Stream _indexStream = null;
		/// <summary>
		/// Both streams are owned by this object once opened and are closed by Dispose.
		/// </summary>
		Stream _dataStream = null;

		long _indexDataPosition;
		int _indexKeyLength;
		long _indexEntryCount;
		/// <summary>
		/// -1 means no current entry, which is the end-of-file state.
		/// </summary>
		long _currentIndexEntry = -1L;
		long _currentKeyPosition = -1L;

		string _currentKey;
		bool _currentIsBeginningOfSeries = false;
		T _currentItem = default(T);

		IIndexedReader<T> _reader = null;

		#region IDisposable Members

		/// <summary>
		/// Disposes the current IndexedFile
		/// </summary>
		public void Dispose() {
			if (_indexStream != null)
				_indexStream.Dispose();

			if (_dataStream != null)
				_dataStream.Dispose();
		}

		#endregion

		#region Private Properties

		/// <summary>
		/// Gets the length in bytes of the current index file header
		/// </summary>
		/// <value>The length in bytes of the current index file header</value>
		long IndexHeaderLength {
			get {
				// Not used by the reading code, which works out positions from the stored offsets
				// instead.
				return 13;
			}
		}

		/// <summary>
		/// Gets the maximum length of a key in the current index
		/// </summary>
		/// <value>The maximum length of a key in the current index</value>
		int IndexKeyLength {
			get {
				return _indexKeyLength;
			}
		}

		/// <summary>
		/// Gets the total number of entries in the current index
		/// </summary>
		/// <value>The total number of entries in the current index</value>
		long IndexEntryCount {
			get {
				return _indexEntryCount;
			}
		}

		/// <summary>
		/// Gets the current index entry
		/// </summary>
		/// <value>The current index entry</value>
		long CurrentIndexEntry {
			get {
				return _currentIndexEntry;
			}
		}

		#endregion

		#region Public Properties
		/// <summary>
		/// Gets the names of all indexes available on the current file
		/// </summary>
		/// <value>The names of all indexes available on the current file</value>
		public ICollection<string> AvailableIndexes {
			get {
				return _availableIndexes.Keys;
			}
		}

		string _selectedIndexName;

		/// <summary>
		/// Gets or sets the name of the currently selected index
		/// </summary>
		/// <value>The name of the currently selected index</value>
		public string SelectedIndexName {
			get {
				return _selectedIndexName;
			}
			set {
				// Setting the same name again does nothing, so the cursor keeps its place. Any
				// other name rereads the header and goes to the first entry. An unknown name
				// throws KeyNotFoundException.
				if (_selectedIndexName != value)
					SelectIndex(value);
			}
		}

		/// <summary>
		/// Gets the current key of the index
		/// </summary>
		/// <value>The current key of the index</value>
		public string CurrentKey {
			get {
				return _currentKey;
			}
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Selectes another index on the current file.
		/// </summary>
		/// <remarks>This sets the <see cref="SelectedIndexName"/> proeprty and performs initial
		/// header operations. Typical callers should set the <see cref="SelectedIndexName"/> property</remarks>
		/// <param name="indexName">The index name.</param>
		void SelectIndex(string indexName) {
			_selectedIndexName = indexName;
			ReadIndexHeader();

			MoveFirst();
		}

		void GoToIndexEntry(long entryNumber) {
			// Clears the cached state first, so an out-of-range entry leaves no stale key or item
			// behind.
			_currentKey = null;
			_currentIsBeginningOfSeries = false;
			_currentItem = default(T);
			_currentKeyPosition = -1;

			if (entryNumber >= 0 && entryNumber < _indexEntryCount) {
				// Each entry is keyLength bytes of UTF-8 key, then a 1-byte bool, then an 8-byte
				// offset, which is keyLength+9 bytes.
				_indexStream.Seek(_indexDataPosition + (entryNumber * (IndexKeyLength + 9)), SeekOrigin.Begin);

				BinaryReader reader = new BinaryReader(_indexStream);
				_currentKey = Encoding.UTF8.GetString(reader.ReadBytes(_indexKeyLength));

				int end;
				// Keys are padded with '\0' to the fixed width when written. This strips the
				// padding.
				if ((end = _currentKey.IndexOf('\0')) >= 0)
					_currentKey = _currentKey.Substring(0, end);

				_currentIsBeginningOfSeries = reader.ReadBoolean();
				_currentKeyPosition = reader.ReadInt64();
				_currentIndexEntry = entryNumber;
			} else
				_currentIndexEntry = -1;
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Seek a specific key in the specified index of the current file
		/// </summary>
		/// <param name="key">The key to search for</param>
		/// <param name="indexName">The name of the index to search</param>
		/// <returns>If the key is found, true. False, otherwise.</returns>
		public bool Seek(string key, string indexName) {
			SelectedIndexName = indexName;
			return Seek(key);
		}

		/// <summary>
		/// Seek a specific key in the selected index of the current file
		/// </summary>
		/// <param name="key">The key to search for</param>
		/// <returns>If the key is found, true. False, otherwise.</returns>
		public bool Seek(string key) {
			// A cursor at the end restarts the search from entry 0. Otherwise the search starts
			// from wherever the cursor already is.
			if (CurrentIndexEntry < 0)
				GoToIndexEntry(0);

			// low and high are exclusive bounds of the range still open. Each miss halves the
			// distance to the bound on the far side.
			long low = -1;
			long high = _indexEntryCount;

			// Keys are compared as the index was sorted, so a key equal under that comparison is
			// found.
			while (CurrentIndexEntry >= 0) {
				int comparison = _currentKey.CompareTo(key);
				if (comparison == 0) {
					break;
				} else if (comparison > 0) {
					// This moves halfway back toward low. For example, at entry 8 with low = 2,
					// the next entry is 8 - ceil(6/2) = 5.
					long possible = CurrentIndexEntry - (long)Math.Ceiling((CurrentIndexEntry - (low > 0 ? low : 0)) / 2.0);

					// If no new entry lies inside the bounds, the key is missing and the cursor is
					// set to the end.
					if (possible != CurrentIndexEntry && possible > low && possible < high) {
						high = CurrentIndexEntry;
						GoToIndexEntry(possible);
					} else
						GoToIndexEntry(-1);
				} else {
					// This moves halfway up toward high, capped at the last entry. For example, at
					// entry 5 with high = 8, the next entry is 5 + ceil(3/2) = 7.
					long possible = CurrentIndexEntry + (long)Math.Ceiling(((high < _indexEntryCount ? high : _indexEntryCount - 1) - CurrentIndexEntry) / 2.0);

					if (possible != CurrentIndexEntry && possible > low && possible < high) {
						low = CurrentIndexEntry;
						GoToIndexEntry(possible);
					} else
						GoToIndexEntry(-1);
				}
			}

			// When a key matches, the cursor sits on a matching entry, which need not be the first
			// of its series.
			return CurrentIndexEntry >= 0;
		}

		/// <summary>
		/// Gets a flag indicating whether the index pointer is at the end
		/// </summary>
		/// <value>A <see cref="Boolean"/> value indicating whether or not the index pointer is at the end</value>
		public bool IsEndOfFile { get { return CurrentIndexEntry < 0; } }

		/// <summary>
		/// Moves to the first key in the index
		/// </summary>
		public void MoveFirst() {
			GoToIndexEntry(0);
		}

		/// <summary>
		/// Moves to the last key in the index
		/// </summary>
		public void MoveLast() {
			GoToIndexEntry(IndexEntryCount - 1);
		}

		/// <summary>
		/// Moves to the next key in the index
		/// </summary>
		public void MoveNext() {
			if (!IsEndOfFile)
				GoToIndexEntry(CurrentIndexEntry + 1);
		}

		/// <summary>
		/// Moves to the previous key in the index
		/// </summary>
		public void MovePrevious() {
			if (!IsEndOfFile)
				GoToIndexEntry(CurrentIndexEntry - 1);
		}

		/// <summary>
		/// Gets the data on the record associated with the current index pointer
		/// </summary>
		/// <value>A <typeparamref name="T"/> respresenting the current data record referenced
		/// within the index</value>
		public T CurrentItem {
			get {
				// The record is read lazily and cached until the cursor moves. A T that reads as
				// its default (null, or zero for a value type) is read again on each access.
				if (EqualityComparer<T>.Default.Equals(_currentItem, default(T)) && !IsEndOfFile) {
					_dataStream.Seek(_currentKeyPosition, SeekOrigin.Begin);
					_currentItem = _reader.Read(_dataStream);
				}

				return _currentItem;
			}
		}

		#endregion

		#region IO methods for reading/writing files
		Dictionary<string, long> _availableIndexes = new Dictionary<string, long>();

		void ReadFileHeader() {
			_indexStream.Seek(0, SeekOrigin.Begin);
			BinaryReader reader = new BinaryReader(_indexStream);

			// Layout: "IDX", three version chars, an Int32 index count, then per index a
			// length-prefixed name and an Int64 header offset.
			if (new String(reader.ReadChars(3)) != "IDX")
				throw new InvalidDataException("Stream is not an index stream");

			reader.ReadChars(3); // read version
			int indexCount = reader.ReadInt32();

			for (int i = 0; i < indexCount; i++) {
				string indexName = reader.ReadString();
				long indexDataPosition = reader.ReadInt64();

				// A repeated index name throws ArgumentException.
				_availableIndexes.Add(indexName, indexDataPosition);
			}
		}

		void ReadIndexHeader() {
			_indexStream.Seek(_availableIndexes[_selectedIndexName], SeekOrigin.Begin);
			BinaryReader reader = new BinaryReader(_indexStream);

			_indexKeyLength = reader.ReadInt32();
			_indexEntryCount = reader.ReadInt64();
			// Entries begin right after the Int32 key length and the Int64 count.
			_indexDataPosition = _indexStream.Position;
		}

		/// <summary>
		/// Opens an IndexedFile from the specified input streams
		/// </summary>
		/// <param name="dataStream">An input <see cref="Stream"/> to read record data</param>
		/// <param name="indexStream">An input <see cref="Stream"/> to read index data</param>
		/// <param name="reader">The reader used to read records from the data stream</param>
		/// <returns>A <see cref="IndexedFile{T}"/></returns>
		public static IndexedFile<T> Open(Stream dataStream, Stream indexStream, IIndexedReader<T> reader) {
			if (reader == null)
				throw new ArgumentNullException("reader");

			IndexedFile<T> file = new IndexedFile<T>();

			file._reader = reader;
			file._dataStream = dataStream;
			file._indexStream = indexStream;

			file.ReadFileHeader();

			// Select the first index by default
			IEnumerator<string> indexNames = file.AvailableIndexes.GetEnumerator();
			// If the file has no indexes, Current is null, and selecting it throws when the header
			// is read.
			indexNames.MoveNext();
			file.SelectedIndexName = indexNames.Current;

			return file;
		}

		/// <summary>
		/// Opens an IndexedFile from the specified file set.
		/// </summary>
		/// <remarks>
		/// <para>Opening a file by name is the conventional method of opening an IndexedFile</para>
		/// <para>This method opens the record file, then opens the index file with the same name
		/// and an .idx extension.</para>
		/// </remarks>
		/// <param name="dataFilename">The record data filename to open</param>
		/// <param name="reader">The reader used to read records from the data file</param>
		/// <returns>An <see cref="IndexedFile{T}"/> object referring to the opened index pair</returns>
		public static IndexedFile<T> Open(string dataFilename, IIndexedReader<T> reader) {
			return Open(
				new FileStream(dataFilename, FileMode.Open, FileAccess.Read, FileShare.Read),
				new FileStream(Path.ChangeExtension(dataFilename, ".idx"), FileMode.Open, FileAccess.Read, FileShare.Read),
				reader);
		}
		#endregion

		#region Indexing
		/// <summary>
		/// Creates an index from the specified filename.
		/// </summary>
		/// <param name="filename">The data filename to write; the index is written beside it with an .idx extension</param>
		/// <param name="items">A <see cref="IIndexable{T}"/> object to index</param>
		public static void CreateIndex(string filename, IIndexable<T> items) {
			// OpenOrCreate does not truncate by itself. Each write below trims the file to its
			// current end.
			FileStream dataStream = new FileStream(filename, FileMode.OpenOrCreate, FileAccess.Write);
			FileStream indexStream = new FileStream(Path.ChangeExtension(filename, ".idx"), FileMode.OpenOrCreate, FileAccess.Write);

			try {
				CreateIndex(dataStream, indexStream, items);
			} finally {
				dataStream.Dispose();
				indexStream.Dispose();
			}
		}

		/// <summary>
		/// Creates an index based on the specified input streams
		/// </summary>
		/// <param name="dataStream">A seekable input/output <see cref="Stream"/> to write checkbook data to</param>
		/// <param name="indexStream">A seekable input/output <see cref="Stream"/> to write index data to</param>
		/// <param name="items">A <see cref="IIndexable{T}"/> object to index</param>
		/// <remarks>
		/// <para>The index function requires two input streams: one to write actual checkbook
		/// data to and another to write index data to.</para>
		///
		/// <para>Records are written to the dataStream, and then indexed by each index specified in the
		/// items.IndexNames collection. Each index is then hierarchally written out to the indexStream.</para>
		///
		/// <para>The total size of both data structures is calculated and written out at the
		/// appropriate time.</para>
		///
		/// <para>It is the responsibility of the caller to close the streams after operation.</para>
		/// </remarks>
		public static void CreateIndex(Stream dataStream, Stream indexStream, IIndexable<T> items) {
			// For each index, a sorted map from key to the offsets of its records. The sort order
			// here is what makes the binary search in Seek work.
			Dictionary<string, SortedDictionary<string, List<long>>> dict = new Dictionary<string, SortedDictionary<string, List<long>>>();
			Dictionary<string, int> maxKeyLength = new Dictionary<string, int>();

			foreach (string indexName in items.IndexNames) {
				dict.Add(indexName, new SortedDictionary<string, List<long>>());
				maxKeyLength.Add(indexName, 0);
			}

			// Write data
			foreach (T item in items) {
				long startPos = dataStream.Position;

				foreach (string indexName in dict.Keys) {
					ICollection<string> keys = items.KeysOfItem(indexName, item);

					// Items with no keys are filed under "". The returned collection must allow
					// Add.
					if (keys.Count == 0)
						keys.Add("");

					foreach (string key in keys) {
						// The key width is counted in UTF-8 bytes, as the keys are written.
						maxKeyLength[indexName] = Math.Max(maxKeyLength[indexName], Encoding.UTF8.GetByteCount(key));

						if (!dict[indexName].ContainsKey(key))
							dict[indexName].Add(key, new List<long>());

						dict[indexName][key].Add(startPos);
					}
				}

				items.WriteItem(item, dataStream);
				dataStream.Flush();
				// Trims leftover bytes that an older, longer file may still hold.
				dataStream.SetLength(dataStream.Position);
			}

			// Write Index Headers and index length
			BinaryWriter writer = new BinaryWriter(indexStream);

			writer.Write(new char[] { 'I', 'D', 'X' });
			writer.Write(new char[] { '1', '.', '0' });
			writer.Write(dict.Keys.Count); // number of indexes

			Dictionary<string, long> indexRelationPositions = new Dictionary<string, long>();

			foreach (string indexName in dict.Keys) {
				writer.Write(indexName);
				writer.Flush();

				indexStream.Flush();

				// Remembers where this index's offset slot sits, so it can be filled in once its
				// data is written.
				indexRelationPositions.Add(indexName, indexStream.Position);

				writer.Write((long)0); // file pointer
			}

			writer.Flush();
			indexStream.Flush();

			foreach (string indexName in dict.Keys) {
				SortedDictionary<string, List<long>> index = dict[indexName];
				long indexStart = indexStream.Position;

				// Goes back to fill in the slot, then returns to write the index body.
				indexStream.Seek(indexRelationPositions[indexName], SeekOrigin.Begin);
				writer.Write(indexStart); // set file pointer
				writer.Flush();

				indexStream.Flush(); // flush data
				indexStream.Seek(indexStart, SeekOrigin.Begin);

				int keyLength = maxKeyLength[indexName];
				writer.Write(keyLength);
				writer.Flush();

				indexStream.Flush();
				long pCount = indexStream.Position;
				writer.Write((long)0); // set e count later
				long count = 0;

				foreach (string key in index.Keys) {
					bool isBeginning = true;

					foreach (long p in index[key]) {
						// Every record under a key gets its own entry. Only the first is flagged
						// as the start of the series.
						byte[] keyBytes = new byte[keyLength];
						Encoding.UTF8.GetBytes(key, 0, key.Length, keyBytes, 0);
						writer.Write(keyBytes);
						writer.Write(isBeginning);
						writer.Write(p);

						isBeginning = false;
						count++;
					}

					writer.Flush();
				}
				indexStream.Flush();
				indexStart = indexStream.Position;

				// Goes back to fill in the entry count, which is only known after all keys are
				// written.
				indexStream.Seek(pCount, SeekOrigin.Begin);
				writer.Write(count);
				writer.Flush();
				indexStream.Flush();
				indexStream.Seek(indexStart, SeekOrigin.Begin);
			}

			indexStream.Flush();
			// Trims anything left over from an older, larger index file.
			indexStream.SetLength(indexStream.Position);
		}
		#endregion
	}
}
