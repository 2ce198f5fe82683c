/*
 * Manages a Win32 system caret for a Windows Forms control, with CaretLib holding the user32 caret
 * calls and Caret tracking size, location, blink rate and visibility. The native caret exists only
 * while the control has focus: GotFocus builds it through RecreateCaret and LostFocus destroys it,
 * and _hasCaret records which state holds. Property setters store their value at once but touch
 * the native caret only when one exists; RecreateCaret then replays size, position, blink rate and
 * visibility onto each new caret.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;

namespace Brinotro.Windows.Forms
{
    /// <summary>
    /// Summary description for CaretLib.
    /// </summary>
    internal class CaretLib
    {
        [DllImport("user32.dll")] public static extern uint GetCaretBlinkTime();
        [DllImport("user32.dll")] public static extern bool SetCaretBlinkTime(uint wMSeconds);
        [DllImport("user32.Dll")] public static extern bool GetCaretPos(ref Point pt);
        [DllImport("user32.dll")] public static extern bool SetCaretPos(int x, int y);
        [DllImport("user32.Dll")] public static extern bool DestroyCaret();
        /// <summary>
        /// A null bitmap makes a solid caret; a width or height of zero makes Windows use the
        /// system border width or height, so the default empty Size still gives a caret shape.
        /// </summary>
        [DllImport("user32.dll")] public static extern bool CreateCaret(IntPtr hwnd, IntPtr hBitmap, int nWidth, int nHeight);
        /// <summary>
        /// Windows counts hides: each HideCaret must be matched by a ShowCaret before the caret
        /// appears again.
        /// </summary>
        [DllImport("user32.dll")] public static extern bool ShowCaret(IntPtr hwnd);
        [DllImport("user32.dll")] public static extern bool HideCaret(IntPtr hwnd);
    }

    /// <summary>
    /// Summary description for Caret.
    /// </summary>
    public class Caret
    {
        System.Windows.Forms.Control _control;
        /// <summary>
        /// True between a CreateCaret call and the next DestroyCaret, that is, while the control
        /// holds focus.
        /// </summary>
        bool _hasCaret;
        Size _size;
        Point _location;
        bool _isVisible;
        uint _blinkRate = 500; //ms

        public Caret(System.Windows.Forms.Control control) : this(control,new Size()) {}
        public Caret(System.Windows.Forms.Control control, Size size) : this(control,size,new Point()) { }
        /// <summary>
        /// No native caret is made here; the first one appears on the control's next GotFocus, so a
        /// control already focused at construction shows none until focus returns.
        /// </summary>
        public Caret( System.Windows.Forms.Control control, Size size, Point location)
        {
            _control = control;
            _control.GotFocus += new EventHandler(control_GotFocus);
            _control.LostFocus += new EventHandler(control_LostFocus);
            _size = size;
            _location = location;
        }

        private void control_LostFocus(object sender, EventArgs e)
        {
            DestroyCaret();
        }

        private void control_GotFocus(object sender, EventArgs e)
        {            
            RecreateCaret();
        }

        public Size Size
        {
            get { return _size; }
            set
            {
                // A size change needs a new native caret, because the size is fixed at creation.
                // Without one (the control has no focus) the size waits for the next focus.
                if (_size != value)
                {
                    _size = value;
                    if (_hasCaret)
                        RecreateCaret();
                }
            }
        }

        public Point Location
        {
            get { return _location; }
            set
            {
                if (_location != value)
                {
                    _location = value;
                    RepositionCaret();
                }
            }
        }

        public uint BlinkRate
        {
            get { return _blinkRate; }
            set
            {
                if (_blinkRate != value)
                {
                    _blinkRate = value;
                    ResetCaretBlinkRate();
                }
            }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            // Setting the same value twice makes no native call, which keeps the show/hide count
            // from drifting.
            set
            {
                if (_isVisible != value)
                {
                    _isVisible = value;
                    ShowCaret();
                }
            }
        }

        protected void ShowCaret()
        {
            if (_hasCaret)
            {
                if (_isVisible)
                {
                    CaretLib.ShowCaret(_control.Handle);
                }
                else
                {
                    CaretLib.HideCaret(_control.Handle);
                }
            }
        }

        protected void RecreateCaret()
        {
            if (_hasCaret)
            {
                DestroyCaret();
            }

            // A new caret starts hidden, which is why visibility is applied again at the end.
            CaretLib.CreateCaret(_control.Handle, IntPtr.Zero, _size.Width, _size.Height);
            _hasCaret = true;

            RepositionCaret();
            ResetCaretBlinkRate();

            if (_isVisible)
            {
                ShowCaret();
            }
        }

        protected void DestroyCaret()
        {
            CaretLib.DestroyCaret();
            _hasCaret = false;
        }

        protected void RepositionCaret()
        {
            if (_hasCaret)
            {
                CaretLib.SetCaretPos(_location.X,_location.Y);
            }
        }

        protected void ResetCaretBlinkRate()
        {
            if (_hasCaret)
            {
                // SetCaretBlinkTime changes the blink rate for the whole system, not just this
                // control.
                CaretLib.SetCaretBlinkTime(_blinkRate);
            }
        }

    }
}
