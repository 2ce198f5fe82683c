/*
 * Exercises the core I/O helpers against real files in a temporary folder: an indexed file built
 * from a small item source, a field-collection XML file, path helpers with a most-recently-used
 * list, and exception and feedback reports. The constructor creates the folder and Dispose deletes
 * it with everything in it, and xUnit makes a new instance for each test, so each test gets its
 * own folder. Every test writes with one API, reads back with its counterpart and checks that the
 * values survive the round trip.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Brinotro.Core;
using Brinotro.Core.Applications;
using Brinotro.Core.Expressions;
using Brinotro.Core.IO;
using Xunit;

namespace Brinotro.Tests
{
	public class CoreIOTests : IDisposable
	{
		/// <summary>
		/// A GUID in "N" format (32 hex digits, no hyphens) makes the folder name unique for each
		/// instance, so repeated or parallel runs do not collide.
		/// </summary>
		readonly string _dir = Path.Combine(Path.GetTempPath(), "brinotro-" + Guid.NewGuid().ToString("N"));

		public CoreIOTests() { Directory.CreateDirectory(_dir); }
		/// <summary>
		/// The recursive delete removes everything the test wrote, whether the test passed or
		/// failed.
		/// </summary>
		public void Dispose() { Directory.Delete(_dir, true); }

		/// <summary>
		/// Acts as the item source when the index is built and as the reader when it is opened:
		/// three integers, one index named "name", and each item stored as its 4 raw bytes. A key
		/// is a fixed prefix with a non-ASCII letter plus the item as two digits, so 3 gets "03"
		/// and sorts before 7 and 11 because of the zero padding.
		/// </summary>
		class Numbers : IIndexable<int>, IIndexedReader<int>
		{
			public ICollection<string> IndexNames { get { return new[] { "name" }; } }
			/// <summary>
			/// BitConverter uses the machine's byte order, and Read decodes with the same class, so
			/// the stored bytes read back as the same integer on this machine.
			/// </summary>
			public void WriteItem(int item, Stream stream) { stream.Write(BitConverter.GetBytes(item), 0, 4); }
			public ICollection<string> KeysOfItem(string indexName, int item) { return new[] { "k\u00e9" + item.ToString("00") }; }
			public IEnumerator<int> GetEnumerator() { return new[] { 7, 3, 11 }.AsEnumerable().GetEnumerator(); }
			IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
			public int Read(Stream stream) { byte[] b = new byte[4]; stream.Read(b, 0, 4); return BitConverter.ToInt32(b, 0); }
		}

		[Fact]
		public void IndexedFileSeeksAndMovesOverValueTypes()
		{
			string file = Path.Combine(_dir, "data.bin");
			// CreateIndex enumerates the items as 7, 3, 11. The order checked below, 3, 7, 11,
			// shows that the index is sorted by key and not by insertion order.
			IndexedFile<int>.CreateIndex(file, new Numbers());
			using (IndexedFile<int> f = IndexedFile<int>.Open(file, new Numbers()))
			{
				// Seek returns true on a matching key and makes that entry current.
				Assert.True(f.Seek("k\u00e907"));
				Assert.Equal(7, f.CurrentItem);
				// MoveFirst goes to the smallest key, the one ending in "03", which is item 3.
				f.MoveFirst();
				Assert.Equal("k\u00e903", f.CurrentKey);
				Assert.Equal(3, f.CurrentItem);
				f.MoveNext();
				Assert.Equal(7, f.CurrentItem);
				f.MoveLast();
				Assert.Equal(11, f.CurrentItem);
				f.MovePrevious();
				Assert.Equal("k\u00e907", f.CurrentKey);
				// The same key with the accent as a combining mark sorts as equal, so it is found.
				System.Threading.Tasks.Task<bool> seek = System.Threading.Tasks.Task.Run(() => f.Seek("ke\u030111"));
				// The seek runs on a worker task with a 10-second wait, so a hang fails the test
				// instead of blocking the run. Result is read only after Wait has returned true.
				Assert.True(seek.Wait(10000) && seek.Result);
				Assert.Equal(11, f.CurrentItem);
			}
		}

		[Fact]
		public void FieldCollectionFileKeepsTypesAndFullNumbers()
		{
			string file = Path.Combine(_dir, "fields.xml");
			// Fields turns the double into a NumberField and the string into a TextField.
			FieldCollection fields = ExpressionTests.Fields("N", 1234.56, "T", "text");
			BooleanField b = new BooleanField("B");
			b.SetValue(true);
			fields.Add(b);
			XmlFileFieldCollectionSerializer.WriteFieldCollectionFile(fields, file);
			FieldCollection back = XmlFileFieldCollectionSerializer.ReadFieldCollectionFile(file);
			Assert.IsType<NumberField>(back["N"]);
			// Getting exactly 1234.56 back shows the number is stored with all of its digits, not
			// rounded.
			Assert.Equal(1234.56, back["N"].AsDouble());
			Assert.Equal("text", back["T"].AsString());
			Assert.True(back["B"].AsBoolean());
			// Without overwrite, the file that is there stays.
			Assert.Throws<IOException>(() => XmlFileFieldCollectionSerializer.WriteFieldCollectionFile(new FieldCollection(), file, false));
			// Reading the file again after the refused write shows that the failed call neither
			// replaced nor truncated it.
			Assert.Equal("text", XmlFileFieldCollectionSerializer.ReadFieldCollectionFile(file)["T"].AsString());
		}

		[Fact]
		public void PathsAndMruList()
		{
			// Both paths share /a/b, so the result goes one step up out of x and then down into c.
			// The result uses backslash separators even though the input uses forward slashes.
			Assert.Equal(@"..\c\f.txt", PathHelper.FullPathToRelativePath("/a/b/c/f.txt", "/a/b/x/g.txt"));
			Assert.True(PathHelper.IsRelativePath(@"..\c"));

			string file = Path.Combine(_dir, "mru.txt");
			// The file does not exist yet, and the list read from it is still usable and empty, as
			// the two-entry result later shows.
			MruList mru = MruList.ReadMruList(file);
			mru.SetMostRecentlyUsed("one");
			mru.SetMostRecentlyUsed("two");
			// Using "one" again moves it to the front rather than adding a duplicate, so the saved
			// order is one, two.
			mru.SetMostRecentlyUsed("one");
			mru.SaveToFile(file);
			mru = MruList.ReadMruList(file);
			Assert.Equal(new[] { "one", "two" }, mru.ToArray());
			mru.RemoveItem("one");
			Assert.Equal(new[] { "two" }, mru.ToArray());
		}

		/// <summary>
		/// Runs inside the second application domain, where GetEntryAssembly returns null. The
		/// report constructor must still fill in system information there.
		/// </summary>
		static void ReportWithoutEntryAssembly()
		{
			Assert.Null(System.Reflection.Assembly.GetEntryAssembly());
			Assert.Equal(Environment.ProcessorCount, new ExceptionReport().SystemInformation.NumberOfProcessors);
		}

		[Fact]
		public void ReportsSaveAndLoad()
		{
			Exception thrown;
			// The exception is thrown and caught rather than just constructed, so it carries a
			// stack trace like a real failure.
			try { throw new InvalidOperationException("broken"); }
			catch (Exception e) { thrown = e; }
			ExceptionReport report = new ExceptionReport(thrown) { UserDescription = "clicked" };
			string file = Path.Combine(_dir, "report.xml");
			report.Save(file);
			ExceptionReport back = new ExceptionReport();
			back.Load(file);
			Assert.Equal("broken", back.Exception.Message);
			Assert.Equal("clicked", back.UserDescription);
			Assert.Equal(Environment.ProcessorCount, back.SystemInformation.NumberOfProcessors);
			// A second domain has no managed entry assembly, as a process started by a host has none.
			AppDomain domain = AppDomain.CreateDomain("no entry assembly", null, new AppDomainSetup { ApplicationBase = CsuEnvironment.BinDir });
			// DoCallBack takes a delegate to run in the other domain, which is why the check is a
			// static method with no captured state. Unloading in finally releases the domain even
			// when the assertion fails.
			try { domain.DoCallBack(ReportWithoutEntryAssembly); }
			finally { AppDomain.Unload(domain); }

			CustomerFeedbackReport feedback = new CustomerFeedbackReport { CustomerName = "Ann", Comments = "fine" };
			// A 4×3 bitmap. Reading its height of 3 back after loading shows that the image data
			// itself is stored.
			feedback.Screenshots.Add(new Screenshot("shot", new Bitmap(4, 3)));
			feedback.AttachedFiles.Add(new ReportFile("a.txt", new byte[] { 1, 2 }));
			file = Path.Combine(_dir, "feedback.xml");
			feedback.Save(file);
			CustomerFeedbackReport fb = new CustomerFeedbackReport();
			fb.Load(file);
			Assert.Equal("Ann", fb.CustomerName);
			Assert.Equal(3, fb.Screenshots[0].Image.Height);
			Assert.Equal(new byte[] { 1, 2 }, fb.AttachedFiles[0].Data);
		}
	}
}
