/*
 * Draws a check box whose box glyph comes from bundled images and whose label is painted by the
 * control itself. A private state value picks one of six glyph images. The constructor and
 * OnCheckedChanged set it to the normal look for the current Checked value. Hover and mouse up
 * switch it to the hot look, and mouse leave restores normal. OnPaint renders the glyph and focus
 * rectangle into an off-screen bitmap, copies it to the screen at half alpha when disabled, then
 * draws the text directly. GetPreferredSize measures the text plus a glyph-width margin, bounded
 * by MinimumSize and MaximumSize.
 */
using System;
using System.Windows.Forms.VisualStyles;
using System.Windows.Forms.Design;
using ContentAlignment = System.Drawing.ContentAlignment;

using System.Drawing;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Windows.Forms;

using WD_SmartWare_Upgrader.Utilities;

namespace WD_SmartWare_Upgrader.Controls
{
    /// <summary>
    /// WDCheckBox
    /// </summary>
    [Designer(typeof(WDCheckBox.WDCheckBoxDesigner))]
    public class WDCheckBox : CheckBox
    {
        #region [ Fields ]

            /// <summary>
            /// Chooses the glyph image in OnPaint; the mouse handlers call Invalidate after
            /// changing it so the new image shows at once.
            /// </summary>
            private CheckBoxState state;
        /// <summary>
        /// Used for both measuring and drawing the label; fetched once in the constructor and never
        /// replaced.
        /// </summary>
        protected Font _font;
        #endregion
        
        #region [ Constructor ]

            public WDCheckBox()
            {
                // Keeps width and height unchanged when the form auto-scales, for example to fit a
                // new font.
                SetStyle(ControlStyles.FixedHeight, true);
                SetStyle(ControlStyles.FixedWidth, true);
                // With Opaque off the background is painted before OnPaint, which together with
                // the transparent BackColor lets the parent show around the glyph and text.
                SetStyle(ControlStyles.Opaque, false);

                // setup defaults
                this.BackColor = Color.Transparent;
                this.ForeColor = Colors.TextColor;

                _font = FontMgr.RetrieveFont(FontMgr.FontCheckbox);

                this.Padding = new Padding(0, 0, 0, 0);
                // OnPaint reads both alignments: CheckAlign places the glyph and TextAlign sets
                // the text StringFormat.
                this.CheckAlign = ContentAlignment.TopLeft;
                this.TextAlign = ContentAlignment.TopLeft;

                // Puts state in step with the initial Checked value before the first paint.
                this.state = (this.Checked ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal);
            }

        #endregion

        #region [ Public Properties ]
        /// <summary>
        /// Assignments are ignored; the font always comes from FontMgr under FontCheckbox.
        /// </summary>
        public Font Font 
        {
            get { return _font; }
            // The value is discarded. Because this property hides rather than overrides
            // Control.Font, assignments made through a Control or CheckBox reference still reach
            // the base font, which OnPaint and GetPreferredSize do not read.
            set { }
        }

        #endregion

        #region [ Protected Methods ]
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            // Runs after the base handler so the new text is already in place; only auto-sized
            // controls get the fixed 1024 by 1024 request, while GetPreferredSize is where a
            // fitted size is computed from the text.
            if (this.AutoSize)
            {
                this.Size = new Size(1024, 1024);
            }
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            if (this.AutoSize)
            {
                this.Size = new Size(1024, 1024);
            }
        }

        protected override void OnCheckedChanged(EventArgs e)
        {
            base.OnCheckedChanged(e);
            // Resets to the normal look for the new value even while the pointer is over the
            // control; the hot look comes back on the next hover or mouse up.
            this.state = (this.Checked ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal);
        }




        #endregion

        #region [ Private Methods ]
        /// <summary>
        /// helper to tell if bottom was set
        /// </summary>
        private static ContentAlignment anyBottom
        {
            // ContentAlignment members are single-bit flags, so ANDing an alignment with one of
            // these masks tests which row or column it lies in; e.g. BottomRight & anyBottom is
            // nonzero and TopLeft & anyBottom is zero.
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

        #region [ New Attributes ]
        /// <summary>
        /// True lays text out with LineLimit, so only whole lines that fit are shown. False uses
        /// NoClip, so text may draw past the layout rectangle.
        /// </summary>
        [DefaultValue(false)]
        public bool MultiLine { get; set; }
        #endregion

        #region [ Overrides ]

        /// <summary>
        /// OnPaint override
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            // create the bitmap for double buffering            
            var memoryBitmap = new Bitmap(this.ClientRectangle.Width, this.ClientRectangle.Height, PixelFormat.Format32bppPArgb);
            // The glyph and focus rectangle go onto this bitmap so they can be faded together as
            // one image when the control is disabled.
            var graphics = Graphics.FromImage(memoryBitmap);
            graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            // Untouched pixels stay fully transparent, so the already painted background shows
            // through when the bitmap is copied.
            graphics.Clear(Color.Transparent);

            StringFormat textStringFormat = new StringFormat();
            textStringFormat.Alignment = StringAlignment.Near;
            textStringFormat.LineAlignment = StringAlignment.Near;
            textStringFormat.FormatFlags = MultiLine ? StringFormatFlags.LineLimit : StringFormatFlags.NoClip;
            // The four tests run in order and later ones win. With single-flag alignments only one
            // vertical and one horizontal test can match, and Top or Left leaves Near in place.
            if ((TextAlign & anyBottom) != ((ContentAlignment)0)) textStringFormat.LineAlignment = StringAlignment.Far;
            if ((TextAlign & anyMiddle) != ((ContentAlignment)0)) textStringFormat.LineAlignment = StringAlignment.Center;
            if ((TextAlign & anyRight) != ((ContentAlignment)0)) textStringFormat.Alignment = StringAlignment.Far;
            if ((TextAlign & anyCenter) != ((ContentAlignment)0)) textStringFormat.Alignment = StringAlignment.Center;

            // By default the text starts two pixels right of the glyph; e.g. a 13-pixel-wide glyph
            // gives a margin of 15.
            int leftMargin = Properties.Resources.checkbox_normal_unchecked.Width + 2;
            // Center checkbox image
            Point checkpoint = new Point(0, 0);
            // A bottom row puts the glyph at the bottom edge and a middle row centers it
            // vertically. The center and right columns move it horizontally and set leftMargin to
            // 0, so the text area then spans the full width under the glyph.
            if ((CheckAlign & anyBottom) != ((ContentAlignment)0))
            {
                checkpoint.Y = this.Height - Properties.Resources.checkbox_normal_unchecked.Height;
            }
            if ((CheckAlign & anyCenter) != ((ContentAlignment)0))
            {
                // E.g. width 100 and a 13-pixel glyph: (int)(50 - 6.5) = 43.
                checkpoint.X = (int)(this.Width / 2f - Properties.Resources.checkbox_normal_unchecked.Width / 2f);
                leftMargin = 0;
            }
            if ((CheckAlign & anyMiddle) != ((ContentAlignment)0))
            {
                checkpoint.Y = (int)(this.Height / 2f - Properties.Resources.checkbox_normal_unchecked.Height / 2f);
            }
            if ((CheckAlign & anyRight) != ((ContentAlignment)0))
            {
                checkpoint.X = this.Width - Properties.Resources.checkbox_normal_unchecked.Width;
                leftMargin = 0;
            }

            // add a little drop shadow
            checkpoint.Offset(0, 1);
            // States without a case, such as the disabled and mixed ones, keep this unchecked
            // normal default.
            Image checkImage = Properties.Resources.checkbox_normal_unchecked;
            switch (state)
            {
                case CheckBoxState.CheckedNormal:
                    checkImage = Properties.Resources.checkbox_normal_checked;
                    break;
                case CheckBoxState.CheckedHot:
                    checkImage = Properties.Resources.checkbox_rollover_checked;
                    break;
                case CheckBoxState.CheckedPressed:
                    checkImage = Properties.Resources.checkbox_pressed_checked;
                    break;
                case CheckBoxState.UncheckedNormal:
                    checkImage = Properties.Resources.checkbox_normal_unchecked;
                    break;
                case CheckBoxState.UncheckedPressed:
                    checkImage = Properties.Resources.checkbox_pressed_unchecked;
                    break;
                case CheckBoxState.UncheckedHot:
                    checkImage = Properties.Resources.checkbox_rollover_unchecked;
                    break;
            }
            graphics.DrawImage(checkImage, checkpoint);

            // draw focus if focused
            var drawRectangle = new Rectangle(new Point(leftMargin, 0), new Size(this.Width - leftMargin, this.Height));

            // Measured against the text area's width so wrapping matches the later DrawString;
            // only the height is used, to fit the focus rectangle to the text.
            SizeF renderSize = graphics.MeasureString(this.Text, this.Font, drawRectangle.Width, textStringFormat);

            if (this.Focused)
            {
                // Spans the text area's full width but only the measured text height, rounded up.
                Rectangle textRect = new Rectangle(drawRectangle.Left, drawRectangle.Top, drawRectangle.Width, (int)Math.Ceiling(renderSize.Height));

                // Drawn into the off-screen bitmap, so it fades with the glyph when the control is
                // disabled.
                ControlPaint.DrawFocusRectangle(graphics, textRect, Color.White, Color.Black);
            }

            // for graying
            ColorMatrix colorMatrix = new ColorMatrix();
            // Matrix33 scales alpha, so 0.5 halves the opacity of every bitmap pixel; an enabled
            // control keeps the default identity matrix and copies the bitmap unchanged.
            if (!this.Enabled) colorMatrix.Matrix33 = 0.5F;
            ImageAttributes imageAtt = new ImageAttributes();
            imageAtt.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

            // Blit the memory based bitmap to the form
            e.Graphics.DrawImage(memoryBitmap, ClientRectangle, 0, 0, this.Width, this.Height, GraphicsUnit.Pixel, imageAtt);

            // The text is drawn straight onto the control after the bitmap, so the matrix never
            // fades it; a disabled control shows it in gray instead.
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

            // Releases all four GDI+ objects created above; none is kept between paints.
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
            // Uses a margin two pixels wider than OnPaint's glyph width plus 2.
            int leftMargin = Properties.Resources.checkbox_normal_unchecked.Width + 4;
            // The wrap width is the larger of Width minus margin and MinimumSize.Width, capped at
            // MaximumSize.Width when that is set; with no maximum the cap is Width minus margin
            // itself. E.g. Width 120, margin 17, minimum 150, maximum 200: min(200, max(103, 150))
            // = 150. proposedSize is not consulted.
            Rectangle drawRectangle = new Rectangle(0, 0, Math.Min(this.MaximumSize.Width > 0 ? this.MaximumSize.Width : this.Width - leftMargin, Math.Max(this.Width - leftMargin, this.MinimumSize.Width)), this.Height);
            using (StringFormat textStringFormat = new StringFormat())
            {
                textStringFormat.Alignment = StringAlignment.Near;
                textStringFormat.LineAlignment = StringAlignment.Near;
                textStringFormat.FormatFlags = MultiLine ? StringFormatFlags.LineLimit : StringFormatFlags.NoClip;

                // Reading Handle creates the window handle if it does not exist yet; PageUnit is
                // set to Pixel so the measurements match Size units.
                using (var graphics = Graphics.FromHwnd(this.Handle))
                {
                    graphics.PageUnit = GraphicsUnit.Pixel;
                    SizeF renderSize = graphics.MeasureString(this.Text, this.Font, drawRectangle.Width, textStringFormat);
                    // The width is the margin plus the measured text width, rounded up, then
                    // raised to MinimumSize.Width and capped like the wrap width. The height is
                    // the truncated text height but at least the glyph height plus 4. E.g. margin
                    // 17, text 80.3 by 15.2, 13-pixel glyph, no limits: 98 by max(15, 17) = 17.
                    return new Size(Math.Min(this.MaximumSize.Width > 0 ? this.MaximumSize.Width : (int)Math.Ceiling(leftMargin + renderSize.Width), Math.Max((int)Math.Ceiling(leftMargin + renderSize.Width), this.MinimumSize.Width)), Math.Max((int)renderSize.Height, Properties.Resources.checkbox_normal_unchecked.Height + 4));
                }
            }
        }

        /// <summary>
        /// OnMouseHover override
        /// </summary>
        protected override void OnMouseHover(EventArgs e)
        {
            base.OnMouseHover(e);

            // Raised only after the pointer rests over the control; the hot image then stays until
            // mouse leave or a Checked change.
            this.state = this.Checked ? CheckBoxState.CheckedHot : CheckBoxState.UncheckedHot;
            this.Invalidate();
        }

        /// <summary>
        /// OnMouseUp override
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // When the base handler's click toggles Checked, OnCheckedChanged resets the look to
            // normal; calling the hover handler restores the hot image for the new value.
            OnMouseHover(e);
        }

        /// <summary>
        /// OnMouseLeave override
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            this.state = this.Checked ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal;
            this.Invalidate();
        }

        #endregion

        /// <summary>
        /// Removes the four properties the constructor sets itself from the designer's property
        /// grid.
        /// </summary>
        public class WDCheckBoxDesigner : ControlDesigner
        {
            protected override void PreFilterProperties(System.Collections.IDictionary properties)
            {
                base.PreFilterProperties(properties);
                properties.Remove("Font");
                properties.Remove("BackColor");
                properties.Remove("ForeColor");
                properties.Remove("Padding");
            }
        }
    }
}
