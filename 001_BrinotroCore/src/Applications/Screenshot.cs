namespace Brinotro.Core.Applications
{
	using System;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Windows.Forms;


	/// <summary>
	/// Metadata about a screenshot.
	/// </summary>
	public class Screenshot
	{
		// ======================================================================
		// Attributes.
		// ======================================================================
		private string _caption;
		private Image _image;





		// ======================================================================
		// Initialization.
		// ======================================================================
		public Screenshot() : this (null, null) {}
		public Screenshot(string caption, Image image)
		{
			_caption = caption;
			_image = image;
		}




		// ======================================================================
		// Properties.
		// ======================================================================
		/// <summary> Determines if a valid screenshot is available. </summary>
		public bool HasImage
		{
			get { return (this._image != null); }
		}

		public string Caption
		{
			get { return _caption; }
			set { _caption = value; }
		}

		public Image Image
		{
			get { return _image; }
			set { _image = value; }
		}






		// ======================================================================
		// Statics.
		// ======================================================================
		/// <summary> Takes a picture of the specified screen. </summary>
		public static Screenshot FromDesktop(Screen screen)
		{
			Screenshot sc = new Screenshot();
			sc.Caption = "Desktop";

			// Calculate bitmap properties.
			Point location = new Point(screen.Bounds.X, screen.Bounds.Y);
			Size size = screen.Bounds.Size;
			// A 32-bit ARGB bitmap of the screen's full size is made; a screen not at the origin
			// is copied from its own bounds into the bitmap's top-left.
			Bitmap bitmap = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb);
			using (Graphics graphics = Graphics.FromImage(bitmap))
				graphics.CopyFromScreen(location.X, location.Y, 0, 0, size);

			sc.Image = bitmap;

			return sc;			
		}

		/// <summary> Takes picture of the primary screen. </summary>
		public static Screenshot FromDesktop()
		{
			return FromDesktop(Screen.PrimaryScreen);
		}

		/// <summary> Takes a picture of the specified form. </summary>
		public static Screenshot FromForm(Form form)
		{
			if (form == null)
				throw new ArgumentNullException("form");

			Screenshot sc = new Screenshot();
			sc.Caption = form.Text;

			Bitmap bmp = new Bitmap(form.Bounds.Width, form.Bounds.Height, PixelFormat.Format32bppPArgb);
			// Invoke runs the drawing on the form's UI thread, so this method may be called from a
			// worker thread; it blocks until drawing finishes.
			form.Invoke(new DrawToBitmapHandler(Form_DrawToBitmap), new object[] {form, bmp});

			sc.Image = bmp;

			return sc;
		}

		private static void Form_DrawToBitmap(Form form, Bitmap bitmap)
		{
			form.DrawToBitmap(bitmap, new Rectangle(0, 0, form.Width, form.Height));
		}

		// Delegate class that assists with the DrawToBitmap method.
		private delegate void DrawToBitmapHandler(Form form, Bitmap bitmap);
	}
}
