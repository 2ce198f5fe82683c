/*
 * Paints a container control's background and border itself, as a solid BackColor fill or a linear
 * gradient, framed by one of the six handled ControlBorderStyle values. Each property setter
 * stores its value, clamping where needed, and calls Invalidate so that the next OnPaint reads the
 * new state. OnPaint builds one background brush, and a switch on the border style then decides
 * how the fill and the border are drawn. The Flat and Round styles draw through DrawingHelper so
 * the stroke lies inside the control's bounds. The 3D styles use ControlPaint and ignore
 * BorderWidth and BorderColor.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using Brinotro.Drawing;

namespace Brinotro.Windows.Forms
{
    /// <summary>
    /// A ContainerControl with a variable border width and border style.
    /// </summary>
    public class BorderedControl : ContainerControl
    {
        /// <summary>
        /// Angle in degrees passed to LinearGradientBrush; it is read only while
        /// IsGradientBackground is true.
        /// </summary>
        private float _gradientAngle;
        private bool _isGradientBackground;

        private int _borderWidth = 1;
        private int _borderRadius = 5;
        private ControlBorderStyle _borderStyle = ControlBorderStyle.Flat;
        private Color _borderColor = SystemColors.ControlDarkDark;
        private Color _gradientStartColor = SystemColors.ControlDarkDark;
        private Color _gradientEndColor = SystemColors.ControlLightLight;
        /// <summary>
        /// Starts as a Blend with a single factor, which OnPaint leaves off the brush; callers fill
        /// it in place through GradientBlend to shape the gradient.
        /// </summary>
        private Blend _gradientBlend = new Blend();

        public BorderedControl()
            : base()
        {
            // UserPaint with AllPaintingInWmPaint and double buffering lets OnPaint draw the whole
            // surface, background included, into an off-screen buffer, which avoids flicker;
            // ResizeRedraw repaints on every resize, since all the geometry depends on the size.
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.FixedHeight, true);
            this.SetStyle(ControlStyles.FixedWidth, true);
            this.SetStyle(ControlStyles.Opaque, false);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.ContainerControl, true);
            // Lets BackColor take a colour with alpha below 255 without the setter throwing.
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.SetStyle(ControlStyles.ResizeRedraw, true);
        }

        public int BorderWidth
        {
            get { return _borderWidth; }
            set
            {
                if (value != _borderWidth)
                {
                    _borderWidth = value;
                    // Values below 1 are stored as 1, so both 0 and -3 give a one-pixel border.
                    if (_borderWidth < 1) { _borderWidth = 1; }
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// There is no setter: callers edit the returned Blend's Factors and Positions in place,
        /// and the getter triggers no repaint, so such a change shows at the next invalidation.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Blend GradientBlend
        {
            get { return _gradientBlend; }
        }

        public bool IsGradientBackground
        {
            get { return _isGradientBackground; }
            set
            {
                if (value != _isGradientBackground)
                {
                    _isGradientBackground = value;
                    Invalidate();
                }
            }
        }

        public float GradientAngle
        {
            get { return _gradientAngle; }
            set
            {
                if (value != _gradientAngle)
                {
                    _gradientAngle = value;
                    // A solid background does not use the angle, so a repaint is requested only
                    // while the gradient is showing.
                    if (IsGradientBackground)
                    {
                        Invalidate();
                    }
                }
            }
        }

        public Color GradientStartColor
        {
            get { return _gradientStartColor; }
            set
            {
                if (value != _gradientStartColor)
                {
                    _gradientStartColor = value;
                    Invalidate();
                }
            }
        }

        public Color GradientEndColor
        {
            get { return _gradientEndColor; }
            set
            {
                if (value != _gradientEndColor)
                {
                    _gradientEndColor = value;
                    Invalidate();
                }
            }
        }

        public int BorderRadius
        {
            get { return _borderRadius; }
            set
            {
                if (value != _borderRadius)
                {
                    _borderRadius = value;
                    // Clamped like BorderWidth, so values below 1 become 1; OnPaint further caps
                    // the radius at half the height.
                    if (_borderRadius < 1) { _borderRadius = 1; }
                    Invalidate();
                }
            }
        }

        public Color BorderColor
        {
            get { return _borderColor; }
            set
            {
                if (value != _borderColor)
                {
                    _borderColor = value;
                    Invalidate();
                }
            }
        }

        public ControlBorderStyle BorderStyle
        {
            get { return _borderStyle; }
            set
            {
                if (value != _borderStyle)
                {
                    _borderStyle = value;
                    Invalidate();
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // Rectangle at the origin with the control's full outer size; every style fills and
            // frames this same area.
            Rectangle bounds = new Rectangle(0, 0, Bounds.Width, Bounds.Height);
            Brush backgroundBrush;
            if (IsGradientBackground)
            {
                backgroundBrush = new LinearGradientBrush(bounds, _gradientStartColor, _gradientEndColor, _gradientAngle);
                // A Blend of fewer than two factors (new Blend() holds one) is left off the brush,
                // keeping the default linear blend between the two colours.
                if (_gradientBlend.Factors.Length > 1)
                {
                    ((LinearGradientBrush)backgroundBrush).Blend = _gradientBlend;
                }
            }
            else
            {
                backgroundBrush = new SolidBrush(BackColor);
            }

            // Disposes whichever brush was built, gradient or solid, once the border switch has
            // finished.
            using (backgroundBrush)
            {
                // Only the six styles below paint; any other value leaves the surface unpainted by
                // this method.
                switch (_borderStyle)
                {
                    // The 3D styles fill the whole rectangle, then draw the standard system edge
                    // over it, so BorderWidth and BorderColor play no part.
                    case ControlBorderStyle.In:
                        e.Graphics.FillRectangle(backgroundBrush, bounds);
                        ControlPaint.DrawBorder3D(e.Graphics, bounds, Border3DStyle.SunkenOuter);
                        break;
                    case ControlBorderStyle.Out:
                        e.Graphics.FillRectangle(backgroundBrush, bounds);
                        ControlPaint.DrawBorder3D(e.Graphics, bounds, Border3DStyle.RaisedOuter);
                        break;
                    case ControlBorderStyle.Bump:
                        e.Graphics.FillRectangle(backgroundBrush, bounds);
                        ControlPaint.DrawBorder3D(e.Graphics, bounds, Border3DStyle.Bump);
                        break;
                    case ControlBorderStyle.Groove:
                        e.Graphics.FillRectangle(backgroundBrush, bounds);
                        ControlPaint.DrawBorder3D(e.Graphics, bounds, Border3DStyle.Etched);
                        break;
                    // DrawingHelper insets each edge line by half the pen width so the stroke
                    // stays inside bounds: with width 3 on a control 100 pixels wide the offset is
                    // 1, the left line sits at x=1 covering 0..2, and the right line at x=98
                    // covering 97..99.
                    case ControlBorderStyle.Flat:
                        e.Graphics.FillRectangle(backgroundBrush, bounds);
                        using (Pen borderPen = new Pen(_borderColor, _borderWidth))
                        {
                            DrawingHelper.DrawRectangle(e.Graphics, borderPen, bounds);
                        }
                        break;
                    case ControlBorderStyle.Round:
                        // The corner radius is capped at half the height so the top and bottom
                        // arcs fit; BorderRadius 20 on a control 24 pixels high gives 12.
                        int boundedRadius = Math.Min(_borderRadius, Height / 2);
                        // Paints the whole rectangle in the parent's BackColor first, so the areas
                        // outside the rounded corners match the parent; with no parent this step
                        // is skipped.
                        if (this.Parent != null)
                        {
                            e.Graphics.FillRectangle(new SolidBrush(this.Parent.BackColor), bounds );
                        }
                        DrawingHelper.FillRoundedRectangle(e.Graphics, backgroundBrush, bounds, boundedRadius);
                        using (Pen borderPen = new Pen(_borderColor, _borderWidth))
                        {
                            // DrawRoundedRectangle strokes with an inset-aligned copy of the pen,
                            // so the border's outer edge follows the filled shape.
                            DrawingHelper.DrawRoundedRectangle(e.Graphics, borderPen, bounds, boundedRadius);
                        }
                        break;
                }
            }
        }
    }
}
