using System.Collections.Generic;

namespace Brinotro.DocumentModel
{
	/// <summary>
	/// Named values kept with a document or a paragraph.
	/// </summary>
	public class DocumentAttributes : Dictionary<string, object>
	{
		/// <summary>
		/// The value of the named attribute; null when it is not set.
		/// </summary>
		public new object this[string name]
		{
			get
			{
				object value;
				return TryGetValue(name, out value) ? value : null;
			}
			set { base[name] = value; }
		}

		public IEnumerable<string> GetAttributeNames()
		{
			return new List<string>(Keys);
		}
	}
}
