/*
 * Draws a radio button from two bundled images, checked and unchecked, plus its own label, using
 * an off-screen bitmap. The glyph and focus rectangle go onto the bitmap, which is copied to the
 * screen at half alpha when the control is disabled. The label is then drawn directly, in gray
 * when disabled. The image follows Checked alone, with no hover or pressed look. Text is always
 * laid out with LineLimit and word ellipsis. GetPreferredSize measures text plus glyph width only
 * when AutoSize is on; otherwise it returns the proposed size.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using WD_SmartWare_Upgrader.Utilities;

namespace WD_SmartWare_Upgrader.Controls
{
    /// <summary>
    /// WDRadioButton
    /// </summary>
    [Designer(typeof(WDRadioButton.WDRadioButtonDesigner))]
    public class WDRadioButton : RadioButton
    {
        #region [ Fields ]
        /// <summary>
        /// Used for measuring and drawing the label; fetched once in the constructor.
        /// </summary>
        protected Font _font;
        #endregion

        #region [ Constructor ]

        public WDRadioButton()
        {
            // Only suspends and resumes layout; the style and default settings follow it.
            InitializeComponent();
            // Keeps width and height unchanged when the form auto-scales; with Opaque off the
            // background is painted first, so the transparent BackColor lets the parent show
            // through.
            SetStyle(ControlStyles.FixedHeight, true);
            SetStyle(ControlStyles.FixedWidth, true);
            SetStyle(ControlStyles.Opaque, false);
            this.BackColor = Color.Transparent;
            this.ForeColor = Colors.TextColor;
            _font = FontMgr.RetrieveFont(FontMgr.FontCheckbox);
        }

        #endregion

        #region [ Public Properties ]
        /// <summary>
        /// Assignments are ignored; the font always comes from FontMgr under FontCheckbox.
        /// </summary>
        public Font Font
        {
            get{  return _font;}
            // The value is discarded. Because this property hides Control.Font rather than
            // overriding it, assignments through a base-type reference reach the base font, which
            // this class does not draw with.
            set {}
        }

        #endregion

        #region [ Private Methods ]
        /// <summary>
        /// helper to tell if bottom was set
        /// </summary>
        private static ContentAlignment anyBottom
        {
            // Single-bit ContentAlignment flags ANDed with these masks tell which row or column an
            // alignment lies in.
            get { return ContentAlignment.BottomCenter | ContentAlignment.BottomLeft | ContentAlignment.BottomRight; }
        }

        /// <summary>
        /// helper to tell if middle alignment (vertical direction) was set
        /// </summary>
        private static ContentAlignment anyMiddle
        {
            get { return ContentAlignment.MiddleLeft | ContentAlignment.MiddleCenter | ContentAlignment.MiddleRight; }
        }

        /// <summary>
        /// helper to tell if right alignment was set
        /// </summary>
        private static ContentAlignment anyRight
        {
            get { return ContentAlignment.BottomRight | ContentAlignment.MiddleRight | ContentAlignment.TopRight; }
        }

        /// <summary>
        /// helper to tell if center alignment (horizontal direction) was set
        /// </summary>
        private static ContentAlignment anyCenter
        {
            get { return ContentAlignment.BottomCenter | ContentAlignment.MiddleCenter | ContentAlignment.TopCenter; }
        }
        #endregion

        #region [ Overrides ]

        /// <summary>
        /// OnPaint override
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            // create the bitmap for double buffering            
            var memoryBitmap = new Bitmap(this.ClientRectangle.Width, this.ClientRectangle.Height, PixelFormat.Format32bppPArgb);
            // The glyph and focus rectangle are drawn here so they fade together when the control
            // is disabled.
            var graphics = Graphics.FromImage(memoryBitmap);
            graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            graphics.Clear(Color.Transparent);
            
            StringFormat textStringFormat = new StringFormat();
            textStringFormat.Alignment = StringAlignment.Near;
            textStringFormat.LineAlignment = StringAlignment.Near;
            // Only whole lines are shown, and EllipsisWord trims the last visible line at a word
            // boundary with an ellipsis.
            textStringFormat.FormatFlags = StringFormatFlags.LineLimit;
            textStringFormat.Trimming = StringTrimming.EllipsisWord;
            // Later tests win; Top or Left alignment leaves Near in place.
            if ((TextAlign & anyBottom) != ((ContentAlignment)0)) textStringFormat.LineAlignment = StringAlignment.Far;
            if ((TextAlign & anyMiddle) != ((ContentAlignment)0)) textStringFormat.LineAlignment = StringAlignment.Center;
            if ((TextAlign & anyRight) != ((ContentAlignment)0)) textStringFormat.Alignment = StringAlignment.Far;
            if ((TextAlign & anyCenter) != ((ContentAlignment)0)) textStringFormat.Alignment = StringAlignment.Center;

            // The checked image's size stands for both images in all placement and sizing
            // arithmetic.
            int leftMargin = Properties.Resources.RadioButton_checked_16.Width + 2;
            // Center checkbox image
            Point checkpoint = new Point(0, 0);
            // Bottom and middle rows move the glyph vertically. The center and right columns move
            // it horizontally and drop leftMargin to 0, so the text then spans the full width.
            if ((CheckAlign & anyBottom) != ((ContentAlignment)0))
            {
                checkpoint.Y = this.Height - Properties.Resources.RadioButton_checked_16.Height;
            }
            if ((CheckAlign & anyCenter) != ((ContentAlignment)0))
            {
                // E.g. width 100 and a 16-pixel glyph: (int)(50 - 8) = 42.
                checkpoint.X = (int)(this.Width / 2f - Properties.Resources.RadioButton_checked_16.Width / 2f);
                leftMargin = 0;
            }
            if ((CheckAlign & anyMiddle) != ((ContentAlignment)0))
            {
                checkpoint.Y = (int)(this.Height / 2f - Properties.Resources.RadioButton_checked_16.Height / 2f);
            }
            if ((CheckAlign & anyRight) != ((ContentAlignment)0))
            {
                checkpoint.X = this.Width - Properties.Resources.RadioButton_checked_16.Width;
                leftMargin = 0;
            }

            // Picked from Checked at paint time, so no separate state field is needed; unlike the
            // check box, no one-pixel drop-shadow offset is applied.
            graphics.DrawImage(this.Checked ? Properties.Resources.RadioButton_checked_16 : Properties.Resources.RadioButton_unchecked_16, checkpoint);

            // draw focus if focused
            var drawRectangle = new Rectangle(new Point(leftMargin, 0), new Size(this.Width - leftMargin, this.Height));
            // Covers the whole text area at full control height, not just the measured text.
            if (this.Focused)
            {
                ControlPaint.DrawFocusRectangle(graphics, drawRectangle, Color.White, Color.Black);
            }

            // for graying
            ColorMatrix colorMatrix = new ColorMatrix();
            // Matrix33 scales alpha; 0.5 halves the bitmap's opacity when disabled, and the
            // identity matrix copies it unchanged otherwise.
            if (!this.Enabled) colorMatrix.Matrix33 = 0.5F;
            ImageAttributes imageAtt = new ImageAttributes();
            imageAtt.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

            // Blit the memory based bitmap to the form
            e.Graphics.DrawImage(memoryBitmap, ClientRectangle, 0, 0, this.Width, this.Height, GraphicsUnit.Pixel, imageAtt);


            // The text is drawn after and outside the bitmap, so the alpha matrix never touches
            // it; gray marks the disabled state instead.
            if (this.Enabled)
            {
                using (Brush textBrush = new SolidBrush(this.ForeColor))
                {
                    e.Graphics.DrawString(this.Text, this.Font, textBrush, drawRectangle, textStringFormat);
                }
            }
            else
            {
                e.Graphics.DrawString(this.Text, this.Font, Brushes.Gray, drawRectangle, textStringFormat);
            }

            // Releases the GDI+ objects created above; nothing is kept between paints.
            imageAtt.Dispose();
            textStringFormat.Dispose();
            graphics.Dispose();
            memoryBitmap.Dispose();
        }

        /// <summary>
        /// GetPreferredSize override
        /// </summary>
        public override Size GetPreferredSize(Size proposedSize)
        {
            // With AutoSize off the caller's proposed size comes back unchanged.
            if (this.AutoSize)
            {

                // Same layout settings as OnPaint, so measured and drawn wrapping agree.
                StringFormat textStringFormat = new StringFormat();
                textStringFormat.Alignment = StringAlignment.Near;
                textStringFormat.LineAlignment = StringAlignment.Near;
                textStringFormat.FormatFlags = StringFormatFlags.LineLimit;
                textStringFormat.Trimming = StringTrimming.EllipsisWord;

                // Reading Handle creates the window handle if needed; Pixel units make the
                // measurement match Size.
                using (var graphics = Graphics.FromHwnd(this.Handle))
                {
                    graphics.PageUnit = GraphicsUnit.Pixel;
                    SizeF renderSize = graphics.MeasureString(this.Text, this.Font, proposedSize.Width, textStringFormat);

                    // The glyph width is added unless CheckAlign is a center column, where OnPaint
                    // draws the glyph over the text area rather than beside it.
                    if ((CheckAlign & anyCenter) == 0)
                    {
                        renderSize.Width += Properties.Resources.RadioButton_checked_16.Width;
                    }

                    // E.g. text 60.4 wide with a 16-pixel left glyph: 60.4 + 16 + 2 = 78.4,
                    // rounded up to 79.
                    renderSize.Width += 2;

                    // The height is the measured text height rounded up, but never less than the
                    // glyph height.
                    return new Size((int)Math.Ceiling(renderSize.Width), Math.Max((int)Math.Ceiling(renderSize.Height), Properties.Resources.RadioButton_checked_16.Height));
                }
            }
            else
            {
                return proposedSize;
            }
        }
        #endregion
public class WDRadioButtonDesigner : ControlDesigner
{
    /// <summary>
    /// Hides the four properties the constructor sets itself from the designer's property grid.
    /// </summary>
    protected override void PreFilterProperties(System.Collections.IDictionary properties)
    {
        properties.Remove("Font");
        properties.Remove("ForeColor");
        properties.Remove("BackColor");
        properties.Remove("Padding");
    }
}

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The class holds nothing of its own to release, so only the base cleanup runs.
            base.Dispose(disposing);
        }
        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.ResumeLayout(false);
        }
        #endregion

    }
}
