/*
 * Mirrors the native TEXTMETRIC structure so GDI.GetTextMetrics can fill it by ref from a device
 * context, and wraps each field but tmExternalLeading in a same-named property for callers.
 * Sequential layout makes the field order the marshalling contract, so fields must not be
 * reordered or added.
 */
using System.Runtime.InteropServices;

namespace Brinotro.Win32
{
	/// <summary>
	/// Summary description for TextMetrics.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet=System.Runtime.InteropServices.CharSet.Auto)]
	public struct TextMetric 
	{
		/// <summary>
		/// Height is the sum of Ascent and Descent; InternalLeading is the part of Height above the
		/// glyphs used for accents.
		/// </summary>
		public int tmHeight;
		public int tmAscent;
		public int tmDescent;
		public int tmInternalLeading;
		public int tmExternalLeading;
		public int tmAveCharWidth;
		public int tmMaxCharWidth;
		public int tmWeight;
		public int tmOverhang;
		public int tmDigitizedAspectX;
		public int tmDigitizedAspectY;
		/// <summary>
		/// CharSet.Auto decides how these char fields are marshalled: two bytes each on Unicode
		/// platforms.
		/// </summary>
		public char tmFirstChar;
		public char tmLastChar;
		public char tmDefaultChar;
		public char tmBreakChar;
		/// <summary>
		/// The native fields hold zero for off, and nonzero when the font is italic, underlined or
		/// struck out.
		/// </summary>
		public byte tmItalic;
		public byte tmUnderlined;
		public byte tmStruckOut;
		public byte tmPitchAndFamily;
		public byte tmCharSet;

		#region ACCESSORS
		/// <summary>
		/// Properties read and write the public fields directly; because the struct is a value
		/// type, setting one through a copy leaves the original unchanged.
		/// </summary>
		public int Height			{	get {return tmHeight;}				set {tmHeight = value;}}
		public int Ascent			{	get {return tmAscent;}				set {tmAscent = value;}}
		public int Descent			{	get {return tmDescent;}				set {tmDescent = value;}}
		public int	AveCharWidth	{	get {return tmAveCharWidth;}		set {tmAveCharWidth = value;}}
		public int MaxCharWidth		{	get {return tmMaxCharWidth;}		set {tmMaxCharWidth = value;}}
		public int InternalLeading	{	get {return tmInternalLeading;}		set {tmInternalLeading = value;}}
		public int	DigitizedAspectY{	get {return tmDigitizedAspectY;}	set {tmDigitizedAspectY = value;}}
		public int	DigitizedAspectX{	get {return tmDigitizedAspectX;}	set {tmDigitizedAspectX = value;}}
		public int	Weight			{	get {return tmWeight;}				set {tmWeight = value;}}
		public int	Overhang		{	get {return tmOverhang;}			set {tmOverhang = value;}}
		public char FirstChar		{	get {return tmFirstChar;}			set {tmFirstChar = value;}}
		public char LastChar		{	get {return tmLastChar;}			set {tmLastChar = value;}}
		public char DefaultChar		{	get {return tmDefaultChar;}			set {tmDefaultChar = value;}}
		public char BreakChar		{	get {return tmBreakChar;}			set {tmBreakChar = value;}}
		public byte Italic			{	get {return tmItalic;}				set {tmItalic = value;}}
		public byte Underlined		{	get {return tmUnderlined;}			set {tmUnderlined = value;}}
		public byte StruckOut		{	get {return tmStruckOut;}			set {tmStruckOut = value;}}
		public byte PitchAndFamily	{	get {return tmPitchAndFamily;}		set {tmPitchAndFamily = value;}}
		public byte CharSet			{	get {return tmCharSet;}				set {tmCharSet = value;}}
		#endregion
	}
}
