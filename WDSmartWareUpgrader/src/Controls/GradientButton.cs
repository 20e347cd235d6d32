/*
 * Draws a self-painted, rounded, layered push button whose look for each mouse state is rendered
 * ahead of time into one of three bitmaps, which are then copied to the screen on paint.
 * Subclasses supply a ColorScheme per state. CreateBiptmaps renders each scheme through
 * DrawButton, which stacks a shadow, a solid bottom, a two-band middle layer, a two-band top layer
 * and then the text, each layer shrinking a shared rectangle for the next. Text and size changes
 * rebuild the bitmaps, and the mouse handlers only switch _buttonState and invalidate. OnPaint
 * picks the matching bitmap and halves its opacity when the control is disabled.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms.VisualStyles;
using System.Drawing.Drawing2D;
using WD_SmartWare_Upgrader.Utilities;
using System.Windows.Forms;

namespace WD_SmartWare_Upgrader.Controls
{
    /// <summary>
    /// Attaches GradientButtonDesigner, so the design-time property grid hides the properties it
    /// removes for this class and every subclass.
    /// </summary>
    [System.ComponentModel.Designer(typeof(GradientButtonDesigner))]
    public abstract class GradientButton : Button
    {

        #region ColorScheme

        /// <summary>
        /// Colors for one visual state. SolidColor fills the bottom layer. Each Upper1/Upper2 or
        /// Lower1/Lower2 pair is the start and end of a vertical gradient for the upper or lower
        /// half of the middle or top layer. Text colors the label, and TextEffect colors the copy
        /// drawn one pixel higher underneath it.
        /// </summary>
        protected class ColorScheme
        {
            public Color SolidColor
            {
                get;
                set;
            }

            public Color Text
            {
                get;
                set;
            }

            public Color TextEffect
            {
                get;
                set;
            }

            public Color TopUpper1
            {
                get;
                set;
            }

            public Color TopUpper2
            {
                get;
                set;
            }

            public Color TopLower1
            {
                get;
                set;
            }

            public Color TopLower2
            {
                get;
                set;
            }

            public Color MiddleUpper1
            {
                get;
                set;
            }

            public Color MiddleUpper2
            {
                get;
                set;
            }

            public Color MiddleLower1
            {
                get;
                set;
            }

            public Color MiddleLower2
            {
                get;
                set;
            }
        }

        #endregion ColorScheme

        /// <summary>
        /// Images for the normal, pressed and hot states, owned by this control. CreateBiptmaps
        /// disposes and replaces them, and they stay null while the control has zero width or
        /// height.
        /// </summary>
        protected Bitmap _normal;
        protected Bitmap _pressed;
        protected Bitmap _hot;

        /// <summary>
        /// Read whenever CreateBiptmaps runs, so each subclass must have its schemes non-null
        /// before the first resize, text change or paint that reaches DrawButton.
        /// </summary>
        protected abstract ColorScheme NormalColors { get; }
        protected abstract ColorScheme PressedColors { get; }
        protected abstract ColorScheme RolloverColors { get; }

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Written only by the mouse handlers and read by OnPaint to choose which bitmap to draw.
        /// </summary>
        protected PushButtonState _buttonState = PushButtonState.Normal;

        public GradientButton()
        {
            InitializeComponent();

            //  Support transparent...
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            // Clearing Opaque and using a transparent back color lets the parent show through the
            // pixels outside the rounded outline, which DrawButton leaves transparent.
            SetStyle(ControlStyles.Opaque, false);
            this.BackColor = Color.Transparent;
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            // With AutoSize on, only the width follows the text. The height stays the current
            // Height, and both values are raised to at least MinimumSize.
            if (AutoSize)
            {
                int width = proposedSize.Width;

                // Getting a Graphics for the window needs Handle, so measuring creates the
                // control's handle if it doesn't exist yet.
                using (Graphics g = System.Drawing.Graphics.FromHwnd(Handle))
                {
                    StringFormat stf = new StringFormat();
                    stf.Alignment = StringAlignment.Near;
                    stf.LineAlignment = StringAlignment.Near;
                    stf.FormatFlags = StringFormatFlags.LineLimit;
                    stf.Trimming = StringTrimming.None;
                    g.PageUnit = GraphicsUnit.Pixel;
                    // The proposed width limits the layout width, and 30 pixels are added to the
                    // measured text. Example: text measuring 80.2 pixels gives a ceiling of 81,
                    // plus 30 is 111; with a MinimumSize width of 144, the returned width becomes
                    // 144.
                    width = (int)Math.Ceiling(g.MeasureString(Text, Font, width, stf).Width) + 30;
                }

                return new Size(Math.Max(width, MinimumSize.Width),
                    Math.Max(Height, MinimumSize.Height));
            }
            else
            {
                return base.GetPreferredSize(proposedSize);
            }
        }

        protected override void OnTextChanged(System.EventArgs e)
        {
            base.OnTextChanged(e);
            // The label is baked into the bitmaps, so the new text shows only after they are
            // rebuilt.
            CreateBiptmaps();
            Invalidate();
        }

        protected override void OnSizeChanged(System.EventArgs e)
        {
            base.OnSizeChanged(e);
            // The bitmaps are exactly the control's size, so every resize rebuilds all three.
            CreateBiptmaps();
            Invalidate();
        }

        /// <summary>
        /// Replaces all three state bitmaps with fresh ones at the current size, releasing the old
        /// ones; a button of no width or height has none. Premultiplied ARGB is used because these
        /// images are drawn repeatedly with transparency.
        /// </summary>
        protected void CreateBiptmaps()
        {
            if (null != _normal) _normal.Dispose();
            if (null != _pressed) _pressed.Dispose();
            if (null != _hot) _hot.Dispose();
            _normal = null;
            _pressed = null;
            _hot = null;
            if (0 == Width || 0 == Height)
                return;

            _normal = new Bitmap(Width, Height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
            _pressed = new Bitmap(Width, Height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
            _hot = new Bitmap(Width, Height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);

            // DrawNormal, DrawRollover and DrawPressed each receive their own copy of the full
            // client rectangle, so the shrinking done while layering one state doesn't carry over
            // to the next.
            Rectangle rect = ClientRectangle;
            DrawNormal(_normal, rect);
            DrawRollover(_hot, rect);
            DrawPressed(_pressed, rect);
        }

        protected virtual void DrawNormal(Bitmap bitmap, Rectangle rect)
        {
            DrawButton(bitmap, rect, NormalColors);
        }

        protected virtual void DrawRollover(Bitmap bitmap, Rectangle rect)
        {
            DrawButton(bitmap, rect, RolloverColors);
        }

        protected virtual void DrawPressed(Bitmap bitmap, Rectangle rect)
        {
            DrawButton(bitmap, rect, PressedColors);
        }

        /// <summary>
        /// Paints the layers from the outside in. Each step takes rect by reference and shrinks it,
        /// so the call order decides how far each layer is inset. Example for a 100 by 32 button:
        /// the shadow leaves (3,3,94,26), the bottom layer (4,4,92,24), the middle layer
        /// (5,5,90,22) and the top layer (7,7,86,18). The text is then centered in that last
        /// rectangle.
        /// </summary>
        protected void DrawButton(Bitmap bitmap, Rectangle rect, ColorScheme colors)
        {
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                graphics.SmoothingMode = SmoothingMode.AntiAlias;

                // Starting from transparent keeps the corners and faint shadow edges see-through
                // when OnPaint draws the bitmap over the parent.
                graphics.Clear(Color.Transparent);

                DrawShadowLayer(graphics, ref rect);
                DrawBottomLayer(graphics, ref rect, colors);
                DrawMiddleLayer(graphics, ref rect, colors);
                DrawTopLayer(graphics, ref rect, colors);
                DrawTextShadow(graphics, ref rect, colors);
                DrawText(graphics, ref rect, colors);
            }
        }

        /// <summary>
        /// Makes three nested rounded fills at alpha 5, 7 and 9, each inset one pixel per side from
        /// the last. The overlaps stack, so the shadow darkens toward the inside while the outer
        /// ring stays faint. rect ends 3 pixels smaller on every side.
        /// </summary>
        protected void DrawShadowLayer(Graphics graphics, ref Rectangle rect)
        {
            byte[] a = { 5, 7, 9 };
            for (int i = 0; i < 3; i++)
            {
                using (GraphicsPath outlinePath = GraphicsUtilities.GetRoundPath(rect, 4.0f))
                {
                    Color c = Color.FromArgb(a[i], 0, 0, 0);
                    using (SolidBrush shadowBrush = new SolidBrush(c))
                    {
                        graphics.FillPath(shadowBrush, outlinePath);
                        rect.Inflate(-1, -1);
                    }
                }
            }
        }

        /// <summary>
        /// Fills the whole current outline with SolidColor. The next layer starts one pixel further
        /// in, leaving this color visible as a one-pixel rim.
        /// </summary>
        protected void DrawBottomLayer(Graphics graphics, ref Rectangle rect, ColorScheme colors)
        {
            using (GraphicsPath outlinePath = GraphicsUtilities.GetRoundPath(rect, 2.0f))
            {

                using (SolidBrush solidBrush = new SolidBrush(colors.SolidColor))
                {
                    graphics.FillPath(solidBrush, outlinePath);
                }
                rect.Inflate(-1, -1);
            }
        }

        /// <summary>
        /// Splits rect into an upper and a lower band, each with its own vertical gradient, then
        /// insets rect by one pixel.
        /// </summary>
        protected void DrawMiddleLayer(Graphics graphics, ref Rectangle rect, ColorScheme colors)
        {
            using (GraphicsPath outlinePath = GraphicsUtilities.GetRoundPath(rect, 2.0f))
            {
                // An odd height gives the extra row to the lower band; a height of 25 splits into
                // 12 and 13.
                int h = rect.Height / 2;
                int h2 = rect.Height - h;

                Rectangle r1 = new Rectangle(rect.X, rect.Y, rect.Width, h);
                Rectangle r2 = new Rectangle(rect.X, rect.Y + h, rect.Width, h2);

                using (LinearGradientBrush upperBrush = new LinearGradientBrush(r1, colors.MiddleUpper1, colors.MiddleUpper2, LinearGradientMode.Vertical))
                using (LinearGradientBrush lowerBrush = new LinearGradientBrush(r2, colors.MiddleLower1, colors.MiddleLower2, LinearGradientMode.Vertical))
                using (Region r = new Region(outlinePath))
                using (Region r12 = new Region(outlinePath))
                {
                    // Intersecting the rounded path with each band confines each brush to its half
                    // while keeping the corners round.
                    r.Intersect(r1);
                    r12.Intersect(r2);

                    graphics.FillRegion(upperBrush, r);
                    graphics.FillRegion(lowerBrush, r12);
                }

                rect.Inflate(-1, -1);
            }
        }

        /// <summary>
        /// Works like the middle layer but uses the Top colors and a corner radius of 1. It then
        /// insets by two pixels, and the text is centered in the area that remains.
        /// </summary>
        protected void DrawTopLayer(Graphics graphics, ref Rectangle rect, ColorScheme colors)
        {
            using (GraphicsPath outlinePath = GraphicsUtilities.GetRoundPath(rect, 1))
            {
                int h = rect.Height / 2;
                int h2 = rect.Height - h;

                Rectangle r1 = new Rectangle(rect.X, rect.Y, rect.Width, h);
                Rectangle r2 = new Rectangle(rect.X, rect.Y + h, rect.Width, h2);

                using (LinearGradientBrush upperBrush = new LinearGradientBrush(r1, colors.TopUpper1, colors.TopUpper2, LinearGradientMode.Vertical))
                using (LinearGradientBrush lowerBrush = new LinearGradientBrush(r2, colors.TopLower1, colors.TopLower2, LinearGradientMode.Vertical))
                using (Region r = new Region(outlinePath))
                using (Region r12 = new Region(outlinePath))
                {
                    r.Intersect(r1);
                    r12.Intersect(r2);

                    graphics.FillRegion(upperBrush, r);
                    graphics.FillRegion(lowerBrush, r12);
                }

                rect.Inflate(-2, -2);
            }
        }

        protected void DrawTextShadow(Graphics graphics, ref Rectangle rect, ColorScheme colors)
        {
            // The shadow copy sits one pixel higher, so the label drawn over it by DrawText leaves
            // a one-pixel TextEffect edge along the top of the glyphs.
            RectangleF r = new RectangleF(rect.X, rect.Y - 1, rect.Width, rect.Height);
            using (SolidBrush textBrush = new SolidBrush(colors.TextEffect))
            {
                using (StringFormat stringFormat = new StringFormat())
                {
                    stringFormat.Alignment = StringAlignment.Center;
                    stringFormat.LineAlignment = StringAlignment.Center;
                    stringFormat.FormatFlags = StringFormatFlags.NoWrap;
                    graphics.DrawString(Text, Font, textBrush, r, stringFormat);
                }
            }
        }

        protected void DrawText(Graphics graphics, ref Rectangle rect, ColorScheme colors)
        {
            RectangleF r = new RectangleF(rect.X, rect.Y, rect.Width, rect.Height);
            using (SolidBrush textBrush = new SolidBrush(colors.Text))
            {
                using (StringFormat stringFormat = new StringFormat())
                {
                    stringFormat.Alignment = StringAlignment.Center;
                    stringFormat.LineAlignment = StringAlignment.Center;
                    stringFormat.FormatFlags = StringFormatFlags.NoWrap;
                    graphics.DrawString(Text, Font, textBrush, r, stringFormat);
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The bitmaps are built here if no size or text change has built them yet. If the
            // control still has zero width or height, nothing is painted.
            if (_normal == null || _pressed == null || _hot == null)
            {
                CreateBiptmaps();
                if (null == _normal)
                    return;
            }

            // Create a ColorMatrix and set the elements to change the opacity of the drawn image.
            System.Drawing.Imaging.ColorMatrix m = new System.Drawing.Imaging.ColorMatrix();
            // A new ColorMatrix is the identity. When the control is disabled, only the alpha
            // scale is set to 0.5, which halves the opacity of every pixel of the chosen bitmap.
            if (!this.Enabled)
            {
                // Opacity = 50%
                m[3, 3] = 0.5F;
            }
            using (System.Drawing.Imaging.ImageAttributes attr = new System.Drawing.Imaging.ImageAttributes())
            {
                attr.SetColorMatrix(m, System.Drawing.Imaging.ColorMatrixFlag.Default, System.Drawing.Imaging.ColorAdjustType.Bitmap);

                switch (_buttonState)
                {
                    case PushButtonState.Hot:
                        e.Graphics.DrawImage(_hot, this.ClientRectangle, 0, 0, this.Width, this.Height, GraphicsUnit.Pixel, attr);
                        break;
                    case PushButtonState.Pressed:
                        e.Graphics.DrawImage(_pressed, this.ClientRectangle, 0, 0, this.Width, this.Height, GraphicsUnit.Pixel, attr);
                        break;
                    // Any state other than Hot or Pressed draws the normal image.
                    default:
                        e.Graphics.DrawImage(_normal, this.ClientRectangle, 0, 0, this.Width, this.Height, GraphicsUnit.Pixel, attr);
                        break;
                }
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            Rectangle outterBounds;
            Point innerPaintableBounds;

            Point actualLocation = Location;
            outterBounds = new Rectangle(actualLocation.X, Location.Y, Size.Width, Size.Height);
            // Location is in the parent's coordinates, so the pointer is converted into the same
            // space before the containment test; this relies on Parent being set.
            innerPaintableBounds = Parent.PointToClient(this.PointToScreen(new Point(e.X, e.Y)));

            // Inside the bounds, a held left button shows Pressed and no button shows Hot. Outside
            // the bounds the state is Normal, which covers moving out while a button is still held
            // down.
            if (outterBounds.Contains(innerPaintableBounds))
            {
                if (e.Button == MouseButtons.Left)
                {
                    _buttonState = PushButtonState.Pressed;
                }
                else
                {
                    _buttonState = PushButtonState.Hot;
                }
            }
            else
            {
                _buttonState = PushButtonState.Normal;
            }

            // Repaints on every move, even when the state didn't change.
            Invalidate();
        }

        protected override void OnMouseEnter(System.EventArgs e)
        {
            // Only repaints; the state becomes Hot on the first OnMouseMove.
            base.OnMouseEnter(e);
            Invalidate();
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            base.OnMouseLeave(e);
            _buttonState = PushButtonState.Normal;
            Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            _buttonState = PushButtonState.Pressed;
            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // Returns to Normal even when the button is released over the control; the next mouse
            // move sets Hot again.
            _buttonState = PushButtonState.Normal;
            Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }

    #region GradientButtonDesigner

    public class GradientButtonDesigner : System.Windows.Forms.Design.ControlDesigner
    {
        /// <summary>
        /// Removes these property names from what the designer shows, so they can't be edited in
        /// the property grid. Code can still set them through the Button members.
        /// </summary>
        protected override void PreFilterProperties(System.Collections.IDictionary properties)
        {
            properties.Remove("Appearance");
            properties.Remove("AutoCheck");
            properties.Remove("AutoEllipsis");
            properties.Remove("BackgroundImage");
            properties.Remove("BackgroundImageLayout");
            properties.Remove("BackColor");
            properties.Remove("CheckAlign");
            properties.Remove("Checked");
            properties.Remove("ContextMenuStrip");
            properties.Remove("FlatAppearance");
            properties.Remove("FlatStyle");
            properties.Remove("Font");
            properties.Remove("Image");
            properties.Remove("ImageAlign");
            properties.Remove("ImageIndex");
            properties.Remove("ImageKey");
            properties.Remove("ImageList");
            properties.Remove("ForeColor");
            properties.Remove("TextAlign");
            properties.Remove("TextImageRelation");
            properties.Remove("UseCompatibleTextRendering");
            properties.Remove("UseVisualStyleBackColor");
        }
    }

    #endregion
}
