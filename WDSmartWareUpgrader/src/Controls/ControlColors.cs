/*
 * Bundles seven colors describing one visual state of a control, keeps a table of named presets
 * built once by the static constructor, and paints rounded, gradient-filled surfaces from such a
 * bundle with GDI+. The Paint overloads draw into an offscreen bitmap in a fixed order: a solid
 * rounded background from SolidColor, then either a two-band pass through PaintGradients (B1 to B2
 * over the upper half, B3 to B4 over the lower) or a single B1 to B2 pass through PaintGradient,
 * then text or an image, then an optional focus rectangle. The bitmap is then copied to the target
 * Graphics with its alpha scaled by an opacity factor. Rounded outlines all come from
 * GraphicsUtilities.GetRoundPath, which receives the caller's radius and corners unchanged.
 * Presets are returned by value, so a caller can change its copy without touching the shared
 * table.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace WD_SmartWare_Upgrader.Controls
{
    /// <summary>
    /// Value type, so every assignment or property read yields an independent copy of all seven
    /// colors; any field not set keeps the default Color value.
    /// </summary>
    public struct ControlColors
    {
        /// <summary>
        /// Drawn one pixel above the main text by Paint when useTextEffect is set, so it shows as a
        /// thin edge above the glyphs.
        /// </summary>
        Color _textEffect;
        /// <summary>
        /// Label color for the preset; the text Paint overload draws with its textColor argument
        /// instead of reading this field.
        /// </summary>
        Color _text;
        /// <summary>
        /// Fills and outlines the whole rounded shape before any gradient, so it remains visible as
        /// the outer one-pixel border once the gradients are inset.
        /// </summary>
        Color _solidColor;
        /// <summary>
        /// Top stop of the upper band in PaintGradients, and top stop of the only gradient in
        /// PaintGradient.
        /// </summary>
        Color _B1;
        /// <summary>
        /// Bottom stop of the upper band in PaintGradients, and bottom stop of the only gradient in
        /// PaintGradient.
        /// </summary>
        Color _B2;
        /// <summary>
        /// Top stop of the lower band in PaintGradients; PaintGradient does not read it.
        /// </summary>
        Color _B3;
        /// <summary>
        /// Bottom stop of the lower band in PaintGradients; PaintGradient does not read it.
        /// </summary>
        Color _B4;
        public Color TextEffect
        {
            get { return _textEffect; }
            set { _textEffect = value; }
        }
        public Color Text
        {
            get { return _text; }
            set { _text = value; }
        }
        public Color SolidColor
        {
            get { return _solidColor; }
            set { _solidColor = value; }
        }
        public Color B1
        {
            get { return _B1; }
            set { _B1 = value; }
        }
        public Color B2
        {
            get { return _B2; }
            set { _B2 = value; }
        }
        public Color B3
        {
            get { return _B3; }
            set { _B3 = value; }
        }
        public Color B4
        {
            get { return _B4; }
            set { _B4 = value; }
        }

        /// <summary>
        /// Shared preset table, filled once by the static constructor and exposed only through the
        /// read-only static properties below, which return copies.
        /// </summary>
        static ControlColors _blueNormal;
        static ControlColors _blueRollover;
        static ControlColors _blueActive;
        static ControlColors _bluePressed;
        static ControlColors _blueDisabled;
        static ControlColors _grayNormal;
        static ControlColors _grayRollover;
        static ControlColors _grayPressed;
        static ControlColors _grayDisabled;
        static ControlColors _grayTextBox;
        static ControlColors _tertiaryNormal;
        static ControlColors _tertiaryRollover;
        static ControlColors _tertiaryPressed;
        static ControlColors _tertiaryDisabled;
        static ControlColors _diskGaugeFlagGray;
        static ControlColors _diskGaugeFlagBlue;
        static ControlColors _diskGaugeFlagYellow;
        static ControlColors _diskGaugeNewContent;
        static ControlColors _diskGaugeContentReady;
        static ControlColors _diskGaugeContentBackedUp;
        static ControlColors _diskGaugeContentExcluded;
        static ControlColors _combobox1;
        static ControlColors _combobox2;
        static ControlColors _tableHeader;
        static ControlColors _tableRowSelected;

        /// <summary>
        /// Runs once before the first use of any static member. Colors.TextColor is read here only
        /// once, so a later change to it does not reach the presets that copy it. An alpha of 179
        /// is about 70 percent opacity (179 / 255 is about 0.70), 77 is about 30 percent, 59 about
        /// 23 percent and 102 exactly 40 percent.
        /// </summary>
        static ControlColors()
        {
            #region Blue Normal

            _blueNormal.Text = Color.White;
            _blueNormal.TextEffect = Color.FromArgb(255, 8, 110, 150);
            _blueNormal.SolidColor = Color.FromArgb(179, 72, 118, 152);
            _blueNormal.B1 = Color.FromArgb(255, 101, 199, 233);
            _blueNormal.B2 = Color.FromArgb(255, 57, 165, 200);
            _blueNormal.B3 = Color.FromArgb(255, 7, 141, 185);
            _blueNormal.B4 = Color.FromArgb(255, 89, 175, 211);

            #endregion

            #region Blue Rollover

            _blueRollover.Text = Color.White;
            _blueRollover.TextEffect = Color.FromArgb(255, 8, 110, 150);
            _blueRollover.SolidColor = Color.FromArgb(179, 72, 118, 152);
            _blueRollover.B1 = Color.FromArgb(255, 81, 176, 221);
            _blueRollover.B2 = Color.FromArgb(255, 55, 145, 185);
            _blueRollover.B3 = Color.FromArgb(255, 5, 116, 166);
            _blueRollover.B4 = Color.FromArgb(255, 57, 151, 195);

            #endregion

            #region Blue Active

            _blueActive.Text = Color.White;
            // The active state uses neutral dark gray for its text effect and background instead
            // of the blue used by the other blue presets.
            _blueActive.TextEffect = Color.FromArgb(255, 77, 77, 77);
            _blueActive.SolidColor = Color.FromArgb(179, 77, 77, 77);
            // The three-argument FromArgb overload produces an opaque color, so all four stops
            // here are solid white and both gradient bands come out flat.
            _blueActive.B1 = Color.FromArgb(255, 255, 255);
            _blueActive.B2 = Color.FromArgb(255, 255, 255);
            _blueActive.B3 = Color.FromArgb(255, 255, 255);
            _blueActive.B4 = Color.FromArgb(255, 255, 255);

            #endregion

            #region Blue Pressed

            _bluePressed.Text = Color.White;
            _bluePressed.TextEffect = Color.FromArgb(255, 8, 110, 150);
            _bluePressed.SolidColor = Color.FromArgb(179, 72, 118, 152);
            _bluePressed.B1 = Color.FromArgb(255, 63, 158, 213);
            _bluePressed.B2 = Color.FromArgb(255, 51, 114, 160);
            _bluePressed.B3 = Color.FromArgb(255, 0, 78, 134);
            _bluePressed.B4 = Color.FromArgb(255, 31, 120, 175);

            #endregion

            #region Blue Disabled

            // The disabled blue state differs from Blue Normal only in its text and text effect
            // colors; the background and gradient stops are identical.
            _blueDisabled.Text = Colors.TextColor;
            _blueDisabled.TextEffect = Colors.TextColor;
            _blueDisabled.SolidColor = Color.FromArgb(179, 72, 118, 152);
            _blueDisabled.B1 = Color.FromArgb(255, 101, 199, 233);
            _blueDisabled.B2 = Color.FromArgb(255, 57, 165, 200);
            _blueDisabled.B3 = Color.FromArgb(255, 7, 141, 185);
            _blueDisabled.B4 = Color.FromArgb(255, 89, 175, 211);

            #endregion

            #region Gray Normal

            _grayNormal.Text = Color.White;
            _grayNormal.TextEffect = Color.FromArgb(255, 77, 77, 77);
            _grayNormal.SolidColor = Color.FromArgb(179, 89, 89, 89);
            _grayNormal.B1 = Color.FromArgb(255, 168, 169, 171);
            _grayNormal.B2 = Color.FromArgb(255, 139, 141, 142);
            _grayNormal.B3 = Color.FromArgb(255, 109, 111, 113);
            _grayNormal.B4 = Color.FromArgb(255, 144, 146, 149);

            #endregion

            #region Gray Rollover

            _grayRollover.Text = Color.White;
            _grayRollover.TextEffect = Color.FromArgb(255, 77, 77, 77);
            _grayRollover.SolidColor = Color.FromArgb(179, 89, 89, 89);
            _grayRollover.B1 = Color.FromArgb(255, 141, 142, 145);
            _grayRollover.B2 = Color.FromArgb(255, 109, 109, 111);
            _grayRollover.B3 = Color.FromArgb(255, 73, 73, 73);
            _grayRollover.B4 = Color.FromArgb(255, 112, 113, 116);

            #endregion

            #region Gray Pressed

            _grayPressed.Text = Color.White;
            _grayPressed.TextEffect = Color.FromArgb(255, 77, 77, 77);
            _grayPressed.SolidColor = Color.FromArgb(179, 89, 89, 89);
            _grayPressed.B1 = Color.FromArgb(255, 118, 120, 121);
            _grayPressed.B2 = Color.FromArgb(255, 89, 90, 92);
            _grayPressed.B3 = Color.FromArgb(255, 47, 48, 50);
            _grayPressed.B4 = Color.FromArgb(255, 81, 84, 87);

            #endregion

            #region Gray Disabled

            // Gradient stops match Gray Pressed; only the text color differs.
            _grayDisabled.Text = Colors.TextColor;
            _grayDisabled.TextEffect = Color.FromArgb(255, 77, 77, 77);
            _grayDisabled.SolidColor = Color.FromArgb(179, 89, 89, 89);
            _grayDisabled.B1 = Color.FromArgb(255, 118, 120, 121);
            _grayDisabled.B2 = Color.FromArgb(255, 89, 90, 92);
            _grayDisabled.B3 = Color.FromArgb(255, 47, 48, 50);
            _grayDisabled.B4 = Color.FromArgb(255, 81, 84, 87);

            #endregion

            #region Gray Text Box

            _grayTextBox.Text = Colors.TextColor;
            _grayTextBox.TextEffect = Color.FromArgb(255, 77, 77, 77);
            _grayTextBox.SolidColor = Color.FromArgb(179, 89, 89, 89);
            // All four stops are the same, so both bands render as a flat fill.
            _grayTextBox.B1 = Color.FromArgb(255, 247, 247, 247);
            _grayTextBox.B2 = Color.FromArgb(255, 247, 247, 247);
            _grayTextBox.B3 = Color.FromArgb(255, 247, 247, 247);
            _grayTextBox.B4 = Color.FromArgb(255, 247, 247, 247);

            #endregion

            #region Tertiary Normal

            _tertiaryNormal.Text = Color.FromArgb(255, 77, 77, 77);
            // A translucent white effect under dark text, set one pixel above it by Paint.
            _tertiaryNormal.TextEffect = Color.FromArgb(77, 255, 255, 255);
            _tertiaryNormal.SolidColor = Color.FromArgb(179, 77, 77, 77); 
            _tertiaryNormal.B1 = Color.FromArgb(255, 221, 223, 224);
            _tertiaryNormal.B2 = Color.FromArgb(255, 202, 203, 205);
            _tertiaryNormal.B3 = Color.FromArgb(255, 179, 181, 183);
            _tertiaryNormal.B4 = Color.FromArgb(255, 216, 217, 219); 

            #endregion

            #region Tertiary Rollover

            _tertiaryRollover.Text = Color.FromArgb(255, 77, 77, 77);
            _tertiaryRollover.TextEffect = Color.FromArgb(77, 255, 255, 255);
            _tertiaryRollover.SolidColor = Color.FromArgb(179, 77, 77, 77);
            _tertiaryRollover.B1 = Color.FromArgb(255, 200, 201, 203);
            _tertiaryRollover.B2 = Color.FromArgb(255, 180, 182, 184);
            _tertiaryRollover.B3 = Color.FromArgb(255, 148, 150, 153);
            _tertiaryRollover.B4 = Color.FromArgb(255, 184, 186, 189);

            #endregion

            #region Tertiary Pressed

            // Only B1 and B2 are set; B3 and B4 keep the default Color value, which is what
            // PaintGradients would use for the lower band if this preset were drawn two-tone.
            _tertiaryPressed.Text = Color.White;
            _tertiaryPressed.TextEffect = Color.FromArgb(77, 0, 0, 0);
            _tertiaryPressed.SolidColor = Color.FromArgb(179, 77, 77, 77);
            _tertiaryPressed.B1 = Color.FromArgb(255, 128, 130, 133);
            _tertiaryPressed.B2 = Color.FromArgb(255, 192, 193, 195);

            #endregion

            #region Tertiary Disabled

            // As with Tertiary Pressed, B3 and B4 are left at their default value, so only a
            // single-gradient paint fully uses this preset.
            _tertiaryDisabled.Text = Color.White;
            _tertiaryDisabled.TextEffect = Color.FromArgb(77, 255, 255, 255);
            _tertiaryDisabled.SolidColor = Color.FromArgb(179, 77, 77, 77);
            _tertiaryDisabled.B1 = Color.FromArgb(255, 190, 192, 194);
            _tertiaryDisabled.B2 = Color.FromArgb(255, 129, 131, 134);

            #endregion

            #region Disk Gauge Flag Gray

            _diskGaugeFlagGray.Text = Color.White;
            _diskGaugeFlagGray.TextEffect = Color.FromArgb(77, 0, 0, 0);
            // Fully opaque background, unlike the 179-alpha button backgrounds.
            _diskGaugeFlagGray.SolidColor = Color.FromArgb(255, 77, 77, 77);
            _diskGaugeFlagGray.B1 = Color.FromArgb(255, 167, 169, 171);
            _diskGaugeFlagGray.B2 = Color.FromArgb(255, 139, 141, 142);
            _diskGaugeFlagGray.B3 = Color.FromArgb(255, 110, 112, 114);
            _diskGaugeFlagGray.B4 = Color.FromArgb(255, 142, 144, 147);

            #endregion

            #region Disk Gauge Flag Blue

            _diskGaugeFlagBlue.Text = Color.White;
            _diskGaugeFlagBlue.TextEffect = Color.FromArgb(77, 0, 0, 0);
            _diskGaugeFlagBlue.SolidColor = Color.FromArgb(255, 77, 77, 77);
            _diskGaugeFlagBlue.B1 = Color.FromArgb(255, 102, 197, 230);
            _diskGaugeFlagBlue.B2 = Color.FromArgb(255, 68, 167, 203);
            _diskGaugeFlagBlue.B3 = Color.FromArgb(255, 15, 140, 185);
            _diskGaugeFlagBlue.B4 = Color.FromArgb(255, 86, 172, 208);   

            #endregion

            #region Disk Gauge Flag Yellow

            _diskGaugeFlagYellow.Text = Color.FromArgb(255, 51, 51, 51);
            _diskGaugeFlagYellow.TextEffect = Color.FromArgb(179, 255, 255, 255);
            _diskGaugeFlagYellow.SolidColor = Color.FromArgb(255, 77, 77, 77);
            _diskGaugeFlagYellow.B1 = Color.FromArgb(255, 252, 226, 91); 
            _diskGaugeFlagYellow.B2 = Color.FromArgb(255, 250, 204, 104);
            _diskGaugeFlagYellow.B3 = Color.FromArgb(255, 247, 172, 26); 
            _diskGaugeFlagYellow.B4 = Color.FromArgb(255, 250, 208, 4); 

            #endregion

            #region Disk Gauge New Content Used

            // Disk gauge content presets set no Text or TextEffect, so those fields stay at their
            // default value; their SolidColor is translucent white.
            _diskGaugeNewContent.SolidColor = Color.FromArgb(102, 255, 255, 255);
            _diskGaugeNewContent.B1 = Color.FromArgb(255, 253, 221, 51);
            _diskGaugeNewContent.B2 = Color.FromArgb(255, 251, 189, 69);
            _diskGaugeNewContent.B3 = Color.FromArgb(255, 250, 172, 24);
            _diskGaugeNewContent.B4 = Color.FromArgb(255, 253, 212, 0);  

            #endregion

            #region Disk Gauge Content Ready

            _diskGaugeContentReady.SolidColor = Color.FromArgb(59, 255, 255, 255);
            _diskGaugeContentReady.B1 = Color.FromArgb(255, 178, 211, 225);
            _diskGaugeContentReady.B2 = Color.FromArgb(255, 144, 189, 204);
            _diskGaugeContentReady.B3 = Color.FromArgb(255, 125, 177, 195);
            _diskGaugeContentReady.B4 = Color.FromArgb(255, 159, 212, 229);

            #endregion

            #region Disk Gauge Content Backed Up

            _diskGaugeContentBackedUp.SolidColor = Color.FromArgb(59, 255, 255, 255);
            _diskGaugeContentBackedUp.B1 = Color.FromArgb(255, 117, 189, 218);
            _diskGaugeContentBackedUp.B2 = Color.FromArgb(255, 47, 157, 195);
            _diskGaugeContentBackedUp.B3 = Color.FromArgb(255, 9, 140, 185);
            _diskGaugeContentBackedUp.B4 = Color.FromArgb(255, 63, 184, 226);     

            #endregion

            #region Disk Gauge Content Excluded

            _diskGaugeContentExcluded.SolidColor = Color.FromArgb(59, 255, 255, 255);
            _diskGaugeContentExcluded.B1 = Color.FromArgb(255, 162, 164, 168);
            _diskGaugeContentExcluded.B2 = Color.FromArgb(255, 131, 132, 134);
            _diskGaugeContentExcluded.B3 = Color.FromArgb(255, 109, 111, 113);
            _diskGaugeContentExcluded.B4 = Color.FromArgb(255, 145, 147, 150);  

            #endregion

            #region Combo Box

            _combobox1.Text = Color.FromArgb(255, 77, 77, 77);
            _combobox1.TextEffect = Color.FromArgb(255, 219, 219, 219);
            _combobox1.SolidColor = Color.FromArgb(255, 77, 77, 77);
            _combobox1.B1 = Color.FromArgb(255, 231, 231, 231);
            _combobox1.B2 = Color.FromArgb(255, 215, 215, 217);
            _combobox1.B3 = Color.FromArgb(255, 197, 199, 200);
            _combobox1.B4 = Color.FromArgb(255, 228, 229, 230);  

            #endregion

            #region Combo Box 2

            _combobox2.Text = Color.FromArgb(255, 77, 77, 77);
            _combobox2.TextEffect = Color.FromArgb(255, 219, 219, 219);
            _combobox2.SolidColor = Color.FromArgb(255, 77, 77, 77);
            _combobox2.B1 = Color.FromArgb(255, 220, 221, 222);
            _combobox2.B2 = Color.FromArgb(255, 202, 203, 205);
            _combobox2.B3 = Color.FromArgb(255, 180, 182, 184);
            _combobox2.B4 = Color.FromArgb(255, 213, 214, 215);   

            #endregion

            #region Table Header

            // Table presets set only SolidColor and the four gradient stops.
            _tableHeader.SolidColor = Color.FromArgb(255, 179, 179, 179);
            _tableHeader.B1 = Color.FromArgb(255, 248, 248, 249);
            _tableHeader.B2 = Color.FromArgb(255, 234, 235, 236);
            _tableHeader.B3 = Color.FromArgb(255, 231, 232, 233);
            _tableHeader.B4 = Color.FromArgb(255, 253, 253, 253); 

            #endregion

            #region Table Row Selected

            _tableRowSelected.SolidColor = Color.FromArgb(255, 148, 206, 227);
            _tableRowSelected.B1 = Color.FromArgb(255, 161, 209, 226);
            _tableRowSelected.B2 = Color.FromArgb(255, 132, 181, 197);
            // B2 and B3 are the same, so the two bands join without a visible step at the midline.
            _tableRowSelected.B3 = Color.FromArgb(255, 132, 181, 197);
            _tableRowSelected.B4 = Color.FromArgb(255, 154, 198, 218);   

            #endregion
        }

        /// <summary>
        /// Each static property returns a copy of its preset, so changes a caller makes to the
        /// result never reach the shared table.
        /// </summary>
        public static ControlColors TableHeader
        {
            get { return _tableHeader; }
        }
        public static ControlColors TableRowSelected
        {
            get { return _tableRowSelected; }
        }
        public static ControlColors ComboBox1
        {
            get { return _combobox1; }
        }
        public static ControlColors ComboBox2
        {
            get { return _combobox2; }
        }
        public static ControlColors GaugeContentExcluded
        {
            get { return _diskGaugeContentExcluded; }
        }
        public static ControlColors GaugeContentBackedUp
        {
            get { return _diskGaugeContentBackedUp; }
        }
        public static ControlColors GaugeContentReady
        {
            get { return _diskGaugeContentReady; }
        }
        public static ControlColors GaugeNewContent
        {
            get { return _diskGaugeNewContent; }
        }
        public static ControlColors GaugeFlagBlue
        {
            get { return _diskGaugeFlagBlue; }
        }

        public static ControlColors GaugeFlagGray
        {
            get
            {
                return _diskGaugeFlagGray;
            }
        }
        public static ControlColors GaugeFlagYellow
        {
            get { return _diskGaugeFlagYellow; }
        }
        public static ControlColors BlueNormal
        {
            get { return _blueNormal; }
        }
        public static ControlColors BlueRollover
        {
            get { return _blueRollover; }
        }
        public static ControlColors BlueActive
        {
            get { return _blueActive; }
        }
        public static ControlColors BluePressed
        {
            get { return _bluePressed; }
        }
        public static ControlColors BlueDisabled
        {
            get { return _blueDisabled; }
        }
        public static ControlColors GrayNormal
        {
            get { return _grayNormal; }
        }
        public static ControlColors GrayRollover
        {
            get { return _grayRollover; }
        }
        public static ControlColors GrayPressed
        {
            get { return _grayPressed; }
        }
        public static ControlColors GrayDisabled
        {
            get { return _grayDisabled; }
        }
        public static ControlColors GrayTextBox
        {
            get { return _grayTextBox; }
        }
        public static ControlColors TertiaryNormal
        {
            get { return _tertiaryNormal; }
        }
        public static ControlColors TertiaryRollover
        {
            get { return _tertiaryRollover; }
        }
        public static ControlColors TertiaryPressed
        {
            get { return _tertiaryPressed; }
        }
        public static ControlColors TertiaryDisabled
        {
            get { return _tertiaryDisabled; }
        }

        /// <summary>
        /// Paints the two-band gradient clipped to path: rect is split at its midline, the upper
        /// part is filled B1 to B2 and the lower part B3 to B4, and whiteBrush, if given, is
        /// painted over both clipped parts. Example with rect Y 0 and Height 20: top spans 0 to
        /// 10.5, bottom starts at 10 with height 9.5 and ends at 19.5, so the bands overlap by half
        /// a pixel. Any exception is caught and ignored, leaving whatever was already drawn.
        /// </summary>
        public static void PaintGradients(System.Drawing.Graphics graphics, ControlColors drawColors, GraphicsPath path, Rectangle rect, Brush whiteBrush) 
        {
            try
            {
                // Half the height plus 0.5, so the upper band reaches slightly past the midline.
                RectangleF top = new RectangleF(
                rect.X,
                rect.Y,
                rect.Width,
                (rect.Height / 2.0f) + 0.5f
                );

                // Starts 0.5 above the upper band's bottom edge and takes the remaining height,
                // which is why the bands overlap by half a pixel.
                RectangleF bottom = new RectangleF(
                rect.X,
                top.Bottom - 0.5f,
                rect.Width,
                rect.Height - top.Height
                );

                // Region built from the path; it is clipped to the top rectangle only when that
                // rectangle has a positive size, and otherwise stays the whole path shape, which
                // is what the overlay below would then cover.
                using (Region rgnTop = new Region(path))
                {
                    // A gradient brush needs a rectangle of positive size, so an empty band is
                    // skipped instead of creating the brush.
                    if (top.Width > 0 && top.Height > 0)
                    {
                        using (System.Drawing.Drawing2D.LinearGradientBrush topBrush = new System.Drawing.Drawing2D.LinearGradientBrush(top, drawColors.B1, drawColors.B2, LinearGradientMode.Vertical))
                        {
                            // Clipping to the top rectangle first confines the B1 to B2 fill to
                            // the upper part of the shape.
                            rgnTop.Intersect(top);
                            graphics.FillRegion(topBrush, rgnTop);
                        }
                    }

                    using (Region rgnBottom = new Region(path))
                    {
                        if (bottom.Width > 0 && bottom.Height > 0)
                        {
                            using (System.Drawing.Drawing2D.LinearGradientBrush bottomBrush = new System.Drawing.Drawing2D.LinearGradientBrush(bottom, drawColors.B3, drawColors.B4, LinearGradientMode.Vertical))
                            {
                                rgnBottom.Intersect(bottom);
                                graphics.FillRegion(bottomBrush, rgnBottom);
                            }

                            // The overlay is drawn only when the lower band exists and a brush was
                            // supplied; Paint passes translucent white on the first two-tone pass
                            // and null on the second.
                            if (whiteBrush != null)
                            {
                                // Copies the clipped upper region so that Union below changes the
                                // copy and leaves rgnTop unchanged.
                                using (Region rgnFinal = new Region(rgnTop.GetRegionData()))
                                {
                                    rgnFinal.Union(rgnBottom);
                                    graphics.FillRegion(whiteBrush, rgnFinal);
                                }
                            }
                        }
                    }
                }
            }
            catch 
            { 
            }
        }

        /// <summary>
        /// Same two-band split and overlay as the path overload, but clipped to a region. Both
        /// halves work on copies made from GetRegionData, so rgn itself is not altered. Unlike the
        /// path overload there is no size check and no try/catch, so an exception from building a
        /// brush or filling reaches the caller.
        /// </summary>
        public static void PaintGradients(Graphics graphics, ControlColors drawColors, Region rgn, Rectangle rect, Brush whiteBrush)
        {
             RectangleF top = new RectangleF(
                rect.X,
                rect.Y,
                rect.Width,
                (rect.Height / 2.0f) + 0.5f
                );

            RectangleF bottom = new RectangleF(
                rect.X,
                top.Bottom - 0.5f,
                rect.Width,
                rect.Height - top.Height
                );

            // Copy of the caller's region; the Intersect below changes only this copy.
            using (Region rgnTop = new Region(rgn.GetRegionData()))
            {
    
                using (System.Drawing.Drawing2D.LinearGradientBrush topBrush = new System.Drawing.Drawing2D.LinearGradientBrush(top, drawColors.B1, drawColors.B2, LinearGradientMode.Vertical))
                {
                    rgnTop.Intersect(top);
                    graphics.FillRegion(topBrush, rgnTop);
                }

                // A second fresh copy of rgn, since rgnTop has already been clipped to the top
                // band.
                using (Region rgnBottom = new Region(rgn.GetRegionData()))
                {
                    using (System.Drawing.Drawing2D.LinearGradientBrush bottomBrush = new System.Drawing.Drawing2D.LinearGradientBrush(bottom, drawColors.B3, drawColors.B4, LinearGradientMode.Vertical))
                    {
                        rgnBottom.Intersect(bottom);
                        graphics.FillRegion(bottomBrush, rgnBottom);
                    }

                    if (whiteBrush != null)
                    {
                        // Union of the two clipped halves, built on a copy so rgnTop is unchanged.
                        using (Region rgnFinal = new Region(rgnTop.GetRegionData()))
                        {
                            rgnFinal.Union(rgnBottom);
                            graphics.FillRegion(whiteBrush, rgnFinal);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Single B1 to B2 gradient over rect. The intersect is applied to a copy of rgn, so the
        /// caller's region is left as it was.
        /// </summary>
        public static void PaintGradient(Graphics graphics, ControlColors drawColors, Region rgn, Rectangle rect)
        {
            using (Region rgnTop = new Region(rgn.GetRegionData()))
            {
                // The gradient spans the full rect, so B1 sits at its top edge and B2 at its
                // bottom; B3 and B4 are not read.
                using (System.Drawing.Drawing2D.LinearGradientBrush topBrush = new System.Drawing.Drawing2D.LinearGradientBrush(rect, drawColors.B1, drawColors.B2, LinearGradientMode.Vertical))
                {
                    rgnTop.Intersect(rect);
                    graphics.FillRegion(topBrush, rgnTop);
                }
            }
        }

        /// <summary>
        /// Single B1 to B2 gradient filling path, then the outline is stroked with a pen built on
        /// the same brush so the antialiased edge pixels match the fill color at each height. Paint
        /// relies on this for its one-tone look.
        /// </summary>
        public static void PaintGradient(Graphics graphics, ControlColors drawColors, GraphicsPath path, Rectangle rect)
        {
            using (System.Drawing.Drawing2D.LinearGradientBrush topBrush = new System.Drawing.Drawing2D.LinearGradientBrush(rect, drawColors.B1, drawColors.B2, LinearGradientMode.Vertical))
            {
                graphics.FillPath(topBrush, path);
                using (Pen outlinePen = new Pen(topBrush))
                    graphics.DrawPath(outlinePen, path);
            }
        }

        /// <summary>
        /// Fills a rounded rectangle built from bounds, radius and corners with the caller's brush;
        /// the path is disposed here, while br stays the caller's to dispose.
        /// </summary>
        public static void PaintLayer(Graphics graphics, Rectangle bounds, LinearGradientBrush br, float radius, GraphicsUtilities.RectangleCorners corners)
        {
            using (GraphicsPath path = GraphicsUtilities.GetRoundPath(bounds, radius, corners))
            {
                graphics.FillPath(br, path);
            }
        }
  
        /// <summary>
        /// Renders one control face with a text label. clientRect sets both the bitmap size and
        /// where it lands on g, so a zero width or height makes the Bitmap constructor throw. The
        /// drawing order matters, because each step paints over the one before it. Text is drawn
        /// with textColor, and the effect color comes from drawColors.TextEffect.
        /// </summary>
        public static void Paint(Graphics g, ControlColors drawColors, Color textColor, GraphicsUtilities.RectangleCorners corners, Rectangle clientRect, bool Focused, Font font, string text, bool useTextEffect, float radius, float opacity, bool twoTone)
        {
            // Offscreen 32-bit premultiplied ARGB bitmap, so that opacity can be applied to the
            // finished picture in a single DrawImage call at the end.
            using (Bitmap bmp = new Bitmap(clientRect.Width, clientRect.Height, PixelFormat.Format32bppPArgb))
            using (Graphics gfx = Graphics.FromImage(bmp))
            {
                gfx.PixelOffsetMode = PixelOffsetMode.HighQuality;
                gfx.SmoothingMode = SmoothingMode.AntiAlias;

                // Starts as an identity matrix; setting element [3,3] multiplies every pixel's
                // alpha by opacity. For example, 0.5 turns an opaque pixel into one with roughly
                // half alpha, while 1 leaves the image as drawn.
                ColorMatrix cm = new ColorMatrix();
                cm[3, 3] = opacity;

                // Starts transparent, so corners outside the rounded path stay see-through once
                // the bitmap is composited onto g.
                gfx.Clear(Color.Transparent);

                // Drawing happens in bitmap coordinates, so the origin is (0,0) whatever
                // clientRect's position is.
                Rectangle rect = new Rectangle(0, 0, clientRect.Width, clientRect.Height);
                using (GraphicsPath path = GraphicsUtilities.GetRoundPath(rect, radius, corners))
                {
                    // Filling and then stroking the full-size path with SolidColor leaves a
                    // one-pixel border once the gradients are drawn one pixel further in.
                    using (SolidBrush bgBrush = new SolidBrush(drawColors.SolidColor))
                    using (Pen bgPen = new Pen(bgBrush))
                    {
                        gfx.FillPath(bgBrush, path);
                        gfx.DrawPath(bgPen, path);
                    }

                    // Two passes, each inset by another pixel. Example 100 by 30: the first pass
                    // uses (1,1,98,29), with the height extended back down to the bitmap's bottom
                    // edge, and gets the white overlay; the second uses (2,2,96,27) without
                    // overlay and covers most of the first. What remains visible of the first pass
                    // is a lightened one-pixel rim just inside the border.
                    if (twoTone)
                    {
                        rect.Inflate(-1, -1);
                        Rectangle upper = new Rectangle(rect.Left, rect.Top, rect.Width, rect.Height + 1);
                        using (GraphicsPath tpUpper = GraphicsUtilities.GetRoundPath(upper, radius, corners))
                        {
                            // About 23 percent opaque white, laid over the first pass only.
                            using (SolidBrush whiteBrush = new SolidBrush(Color.FromArgb(59, 255, 255, 255)))
                                PaintGradients(gfx, drawColors, tpUpper, upper, whiteBrush);
                        }

                        // Moves the second pass one more pixel inward, leaving that rim of the
                        // lightened first pass showing.
                        rect.Inflate(-1, -1);
                        upper = new Rectangle(rect.Left, rect.Top, rect.Width, rect.Height + 1);
                        using (GraphicsPath tpLower = GraphicsUtilities.GetRoundPath(upper, radius, corners))
                        {
                            PaintGradients(gfx, drawColors, tpLower, upper, null);
                        }
                    }
                    else
                    {
                        // One-tone face: a single B1 to B2 gradient, one pixel inside the border.
                        rect.Inflate(-1, -1);
                        try
                        {
                            using (GraphicsPath Lowerpath = GraphicsUtilities.GetRoundPath(rect, radius, corners))
                            {
                                PaintGradient(gfx, drawColors, Lowerpath, rect);
                            }
                        }
                        catch
                        {
                            // On any failure the inset rect is widened by one pixel on each side
                            // and tried again, for example (1,1,98,28) becomes (0,1,100,28); an
                            // exception from this second attempt is not caught.
                            rect.Inflate(1, 0);
                            using (GraphicsPath Lowerpath = GraphicsUtilities.GetRoundPath(rect, radius, corners))
                            {
                                PaintGradient(gfx, drawColors, Lowerpath, rect);
                            }
                        }
                    }
                }

                // Null or empty text skips the label; rect here is the last inset rectangle, so
                // the text is centred inside the border.
                if (!String.IsNullOrEmpty(text))
                {
                    RectangleF rectF = new RectangleF(rect.X, rect.Y, rect.Width, rect.Height);
                    // The effect is drawn one pixel higher than the main text, so it shows above
                    // the glyphs.
                    rectF.Offset(0, -1);
                    using (StringFormat sf = new StringFormat())
                    {
                        sf.Alignment = StringAlignment.Center;
                        sf.LineAlignment = StringAlignment.Center;
                        // Shows an ampersand-prefixed character as an underlined access key rather
                        // than printing the ampersand.
                        sf.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;

                        #region Draw Text Effect

                        if (useTextEffect)
                        {
                            using (Brush effectB = new SolidBrush(drawColors.TextEffect))
                            {
                                gfx.DrawString(text, font, effectB, rectF, sf);
                            }
                        }
                        // Moves the layout box back to its original position, whether or not the
                        // effect was drawn.
                        rectF.Offset(0, 1);
                        #endregion

                        #region Draw Text

                        using (Brush brush = new SolidBrush(textColor))
                        {
                            gfx.DrawString(text, font, brush, rectF, sf);
                        }

                        #endregion
                    }
                }

                // The focus rectangle sits two more pixels inside the last inset rect, in
                // alternating white and black.
                if (Focused)
                {
                    rect.Inflate(-2, -2);
                    ControlPaint.DrawFocusRectangle(gfx, rect, Color.White, Color.Black);
                }

                using (ImageAttributes ia = new ImageAttributes())
                {
                    // The matrix is applied to bitmap drawing only; this is what scales alpha by
                    // opacity.
                    ia.SetColorMatrix(cm, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

                    // The source is the whole bitmap in pixels and the destination is clientRect,
                    // which has the same size, so it copies 1:1 at clientRect's position.
                    g.DrawImage(bmp, clientRect, 0, 0, bmp.Width, bmp.Height, GraphicsUnit.Pixel, ia);
                }
            }
        }

        /// <summary>
        /// Image version of Paint: same background, gradient passes, focus rectangle and opacity
        /// compositing, with the image drawn in place of a label. The one-tone branch has no retry,
        /// so an exception from PaintGradient reaches the caller.
        /// </summary>
        public static void Paint(Graphics g, ControlColors drawColors, GraphicsUtilities.RectangleCorners corners, Rectangle clientRect, bool Focused, Font font, Image image, bool useTextEffect, float radius, float opacity, bool twoTone)
        {
            // As in the text overload, clientRect must have a positive width and height for this
            // bitmap.
            using (Bitmap bmp = new Bitmap(clientRect.Width, clientRect.Height, PixelFormat.Format32bppPArgb))
            using (Graphics gfx = Graphics.FromImage(bmp))
            {
                gfx.PixelOffsetMode = PixelOffsetMode.HighQuality;
                gfx.SmoothingMode = SmoothingMode.AntiAlias;

                ColorMatrix cm = new ColorMatrix();
                cm[3, 3] = opacity;

                gfx.Clear(Color.Transparent);

                Rectangle rect = new Rectangle(0, 0, clientRect.Width, clientRect.Height);
                using (GraphicsPath path = GraphicsUtilities.GetRoundPath(rect, radius, corners))
                {
                    using (SolidBrush bgBrush = new SolidBrush(drawColors.SolidColor))
                    using (Pen bgPen = new Pen(bgBrush))
                    {
                        gfx.FillPath(bgBrush, path);
                        gfx.DrawPath(bgPen, path);
                    }

                    if (twoTone)
                    {
                        rect.Inflate(-1, -1);
                        Rectangle upper = new Rectangle(rect.Left, rect.Top, rect.Width, rect.Height + 1);
                        using (GraphicsPath tpUpper = GraphicsUtilities.GetRoundPath(upper, radius, corners))
                        {
                            using (SolidBrush whiteBrush = new SolidBrush(Color.FromArgb(59, 255, 255, 255)))
                                PaintGradients(gfx, drawColors, tpUpper, upper, whiteBrush);
                        }

                        rect.Inflate(-1, -1);
                        upper = new Rectangle(rect.Left, rect.Top, rect.Width, rect.Height + 1);
                        using (GraphicsPath tpLower = GraphicsUtilities.GetRoundPath(upper, radius, corners))
                        {
                            PaintGradients(gfx, drawColors, tpLower, upper, null);
                        }
                    }
                    else
                    {
                        // Single gradient one pixel inside the border; failures are not caught
                        // here.
                        rect.Inflate(-1, -1);
                        using (GraphicsPath Lowerpath = GraphicsUtilities.GetRoundPath(rect, radius, corners))
                        {
                            PaintGradient(gfx, drawColors, Lowerpath, rect);
                        }
                    }
                }

                // The image is stretched to fill the last inset rect (one pixel in for one-tone,
                // two pixels in for two-tone), covering the gradient beneath it; a null image
                // makes DrawImage throw.
                gfx.DrawImage(image, rect);

                // Drawn after the image so the focus rectangle stays visible on top of it.
                if (Focused)
                {
                    rect.Inflate(-2, -2);
                    ControlPaint.DrawFocusRectangle(gfx, rect, Color.White, Color.Black);
                }

                using (ImageAttributes ia = new ImageAttributes())
                {
                    ia.SetColorMatrix(cm, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

                    // Composites the finished bitmap onto g at clientRect with alpha scaled by
                    // opacity.
                    g.DrawImage(bmp, clientRect, 0, 0, bmp.Width, bmp.Height, GraphicsUnit.Pixel, ia);
                }

            }
        }
    }
}
