/*
 * Holds two pagination flags, both false at first. A setter acts only when the value differs: it
 * asks the Changing handlers with the flag named, stores the value unless one cancelled, then
 * raises Changed naming the same flag. Paragraph hooks both events to its own OnChanging and
 * OnChanged, so a style edit counts as an edit of its paragraph.
 */
namespace Brinotro.DocumentModel
{
	/// <summary>
	/// How a paragraph is kept on a page: with the paragraph that follows it, and in one piece.
	/// </summary>
	public class ParagraphStyle
	{
		public const bool DefaultKeepWithFollowing = false;
		public const bool DefaultKeepTogether = false;

		private bool _keepWithFollowing = DefaultKeepWithFollowing;
		private bool _keepTogether = DefaultKeepTogether;

		public event CancelParagraphStyleEventHandler Changing;
		public event ParagraphStyleEventHandler Changed;

		public bool KeepWithFollowing
		{
			get { return _keepWithFollowing; }
			set
			{
				// Setting the current value raises no event, and a cancelled change leaves the
				// flag as it was.
				if (_keepWithFollowing != value && OnChanging(ParagraphStyleAttributes.KeepWithFollowing))
				{
					_keepWithFollowing = value;
					OnChanged(ParagraphStyleAttributes.KeepWithFollowing);
				}
			}
		}

		public bool KeepTogether
		{
			get { return _keepTogether; }
			set
			{
				if (_keepTogether != value && OnChanging(ParagraphStyleAttributes.KeepTogether))
				{
					_keepTogether = value;
					OnChanged(ParagraphStyleAttributes.KeepTogether);
				}
			}
		}

		private bool OnChanging(ParagraphStyleAttributes attributes)
		{
			CancelParagraphStyleEventArgs e = new CancelParagraphStyleEventArgs(this, attributes);
			if (Changing != null)
				Changing(this, e);
			return !e.Cancel;
		}

		private void OnChanged(ParagraphStyleAttributes attributes)
		{
			if (Changed != null)
				Changed(this, new ParagraphStyleEventArgs(this, attributes));
		}
	}
}
