/*
 * Builds its own color schemes and the standard font, and draws its pressed state differently from
 * the other button kinds. DrawPressed replaces the middle layer and the two-band top layer with a
 * single gradient from DrawTopLayerEx. The pressed scheme also uses a different Text color from
 * normal and rollover. Its TextEffect colors carry an explicit alpha. The MinimumSize setter keeps
 * the requested width and fixes only the height.
 */
using System.Drawing;
using WD_SmartWare_Upgrader.Utilities;

namespace WD_SmartWare_Upgrader.Controls
{
    public class TertiaryButton : GradientButton
    {
        /// <summary>
        /// Assigned only in this constructor, after the GradientButton constructor has run, and
        /// reused by every bitmap rebuild.
        /// </summary>
        protected ColorScheme _normalColors;
        protected ColorScheme _pressedColors;
        protected ColorScheme _rolloverColors;

        #region Constructors

        /// <summary>
        /// Sets up colors 
        /// </summary>
        public TertiaryButton()
        {
            //  Apply default properties
            this.Font = FontMgr.RetrieveFont(FontMgr.FontButtonStandard);

            //  Set up normal colors...
            _normalColors = new ColorScheme();

            _normalColors.Text = Color.FromArgb(77, 77, 77);
            // The four-argument FromArgb takes alpha first, so this text effect is partly
            // transparent, at alpha 77 of 255.
            _normalColors.TextEffect = Color.FromArgb(77, 255, 255, 255);

            _normalColors.TopUpper1 = Color.FromArgb(220, 221, 222);
            _normalColors.TopUpper2 = Color.FromArgb(201, 203, 204);
            _normalColors.TopLower1 = Color.FromArgb(178, 180, 182);
            _normalColors.TopLower2 = Color.FromArgb(214, 215, 216);

            _normalColors.MiddleUpper1 = Color.FromArgb(230, 231, 231);
            _normalColors.MiddleUpper2 = Color.FromArgb(214, 215, 216);
            _normalColors.MiddleLower1 = Color.FromArgb(197, 198, 200);
            _normalColors.MiddleLower2 = Color.FromArgb(227, 227, 228);

            _normalColors.SolidColor = Color.FromArgb(77, 77, 77);

            //  Set up pressed colors...
            _pressedColors = new ColorScheme();

            _pressedColors.Text = Color.FromArgb(255, 255, 255);
            _pressedColors.TextEffect = Color.FromArgb(77, 0, 0, 0);

            _pressedColors.TopUpper1 = Color.FromArgb(128, 130, 133);
            _pressedColors.TopUpper2 = Color.FromArgb(192, 193, 195);
            // The pressed TopLower colors and all Middle colors are transparent. The DrawPressed
            // override reads only TopUpper1, TopUpper2, SolidColor, Text and TextEffect from this
            // scheme.
            _pressedColors.TopLower1 = Color.Transparent;
            _pressedColors.TopLower2 = Color.Transparent;

            _pressedColors.MiddleUpper1 = Color.Transparent;
            _pressedColors.MiddleUpper2 = Color.Transparent;
            _pressedColors.MiddleLower1 = Color.Transparent;
            _pressedColors.MiddleLower2 = Color.Transparent;

            _pressedColors.SolidColor = Color.FromArgb(77, 77, 77);

            //  Set up rollover colors...
            _rolloverColors = new ColorScheme();

            _rolloverColors.Text = Color.FromArgb(77, 77, 77);
            _rolloverColors.TextEffect = Color.FromArgb(77, 255, 255, 255);

            _rolloverColors.TopUpper1 = Color.FromArgb(198, 200, 202);
            _rolloverColors.TopUpper2 = Color.FromArgb(180, 181, 183);
            _rolloverColors.TopLower1 = Color.FromArgb(147, 149, 152);
            _rolloverColors.TopLower2 = Color.FromArgb(183, 185, 187);

            _rolloverColors.MiddleUpper1 = Color.FromArgb(214, 215, 216);
            _rolloverColors.MiddleUpper2 = Color.FromArgb(197, 198, 200);
            _rolloverColors.MiddleLower1 = Color.FromArgb(172, 174, 176);
            _rolloverColors.MiddleLower2 = Color.FromArgb(204, 205, 207);

            _rolloverColors.SolidColor = Color.FromArgb(77, 77, 77);
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Sets up the minimum size required for the button
        /// </summary>
        public new Size MinimumSize
        {
            get
            {
                return base.MinimumSize;
            }
            // Unlike the other button kinds, there is no width floor: the width is kept as given
            // and only the height is forced to 32, so (100, 50) stores (100, 32).
            set
            {
                //  Enforce minimum height for a button
                base.MinimumSize = new Size(value.Width, 32);
            }
        }

        #endregion Properties

        /// <summary>
        /// Overridden to come up with a looks different than other buttons
        /// </summary>
        protected override void DrawPressed(Bitmap bitmap, Rectangle rect)
        {
            // Follows DrawButton's sequence but skips the middle layer and uses DrawTopLayerEx
            // instead of DrawTopLayer. The insets still total 7 pixels per side (3 for the shadow,
            // 1 for the bottom, 3 for the top). For a 100 by 32 button the text rect is
            // (7,7,86,18), the same place as in the normal and rollover bitmaps.
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {

                graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

                graphics.Clear(Color.Transparent);

                //  Make pressed button look different...
                DrawShadowLayer(graphics, ref rect);
                DrawBottomLayer(graphics, ref rect, PressedColors);
                DrawTopLayerEx(graphics, ref rect, PressedColors);
                DrawTextShadow(graphics, ref rect, PressedColors);
                DrawText(graphics, ref rect, PressedColors);
            }
        }

        /// <summary>
        /// Fills the whole current rect with one vertical gradient from TopUpper1 to TopUpper2,
        /// clipped to a radius-2 outline. It then insets by three pixels, matching the combined
        /// inset of the middle and top layers it replaces.
        /// </summary>
        protected void DrawTopLayerEx(Graphics graphics, ref Rectangle rect, ColorScheme colors)
        {
            using (System.Drawing.Drawing2D.GraphicsPath outlinePath = GraphicsUtilities.GetRoundPath(rect, 2))
            {
                using (System.Drawing.Drawing2D.LinearGradientBrush lgb =
                    new System.Drawing.Drawing2D.LinearGradientBrush(
                        rect, colors.TopUpper1, colors.TopUpper2, 
                        System.Drawing.Drawing2D.LinearGradientMode.Vertical))
                {
                    graphics.FillPath(lgb, outlinePath);
                }

                rect.Inflate(-3, -3);
            }
        }

        protected override ColorScheme NormalColors
        {
            get { return _normalColors; }
        }

        /// <summary>
        /// Read by the DrawPressed override above rather than passed in through DrawButton.
        /// </summary>
        protected override ColorScheme PressedColors
        {
            get { return _pressedColors; }
        }

        protected override ColorScheme RolloverColors
        {
            get { return _rolloverColors; }
        }
    }
}
