/*
 * Builds three fixed color schemes in the constructor, along with the standard button font, and
 * returns them from the overridden state properties for GradientButton to render. Text, TextEffect
 * and SolidColor are identical in all three schemes, so the states differ only in their gradient
 * stops. The MinimumSize setter floors the width at 144 and fixes the height at 32.
 */
using System;
using System.Drawing;
using WD_SmartWare_Upgrader.Utilities;

namespace WD_SmartWare_Upgrader.Controls
{
    public class PrimaryButton : GradientButton
    {
        /// <summary>
        /// Assigned only in this constructor, which runs after the GradientButton constructor.
        /// Every later bitmap rebuild reuses these same objects.
        /// </summary>
        protected ColorScheme _normalColors;
        protected ColorScheme _pressedColors;
        protected ColorScheme _rolloverColors;

        #region Constructors

        /// <summary>
        /// Sets up colors 
        /// </summary>
        public PrimaryButton()
        {
            //  Apply default properties
            this.Font = FontMgr.RetrieveFont(FontMgr.FontButtonStandard);

            //  Set up normal colors...
            _normalColors = new ColorScheme();

            _normalColors.SolidColor = Color.FromArgb(8, 110, 150);
            _normalColors.Text = Color.FromArgb(255, 255, 255);
            _normalColors.TextEffect = Color.FromArgb(112, 114, 168);

            // Each Middle and Top group pairs an upper-band gradient from Upper1 to Upper2 with a
            // lower-band gradient from Lower1 to Lower2, drawn by DrawMiddleLayer and
            // DrawTopLayer.
            _normalColors.MiddleUpper1 = Color.FromArgb(137, 213, 238);
            _normalColors.MiddleUpper2 = Color.FromArgb(105, 187, 214);
            _normalColors.MiddleLower1 = Color.FromArgb(65, 168, 202);
            _normalColors.MiddleLower2 = Color.FromArgb(130, 195, 222);

            _normalColors.TopUpper1 = Color.FromArgb(98, 197, 231);
            _normalColors.TopUpper2 = Color.FromArgb(59, 166, 201);
            _normalColors.TopLower1 = Color.FromArgb(9, 143, 187);
            _normalColors.TopLower2 = Color.FromArgb(85, 174, 210);

            //  Set up pressed colors...
            _pressedColors = new ColorScheme();

            _pressedColors.Text = Color.FromArgb(255, 255, 255);
            _pressedColors.TextEffect = Color.FromArgb(112, 114, 168);

            _pressedColors.TopUpper1 = Color.FromArgb(62, 156, 210);
            _pressedColors.TopUpper2 = Color.FromArgb(51, 116, 162);
            _pressedColors.TopLower1 = Color.FromArgb(0, 80, 137);
            _pressedColors.TopLower2 = Color.FromArgb(28, 119, 173);

            _pressedColors.MiddleUpper1 = Color.FromArgb(108, 182, 224);
            _pressedColors.MiddleUpper2 = Color.FromArgb(98, 148, 184);
            _pressedColors.MiddleLower1 = Color.FromArgb(59, 120, 164);
            _pressedColors.MiddleLower2 = Color.FromArgb(85, 154, 194);

            _pressedColors.SolidColor = Color.FromArgb(8, 110, 150);

            //  Set up rollover colors...
            _rolloverColors = new ColorScheme();

            _rolloverColors.Text = Color.FromArgb(255, 255, 255);
            _rolloverColors.TextEffect = Color.FromArgb(112, 114, 168);

            _rolloverColors.TopUpper1 = Color.FromArgb(80, 174, 218);
            _rolloverColors.TopUpper2 = Color.FromArgb(56, 146, 186);
            _rolloverColors.TopLower1 = Color.FromArgb(6, 118, 168);
            _rolloverColors.TopLower2 = Color.FromArgb(55, 150, 193);

            _rolloverColors.MiddleUpper1 = Color.FromArgb(121, 195, 229);
            _rolloverColors.MiddleUpper2 = Color.FromArgb(102, 171, 202);
            _rolloverColors.MiddleLower1 = Color.FromArgb(64, 150, 188);
            _rolloverColors.MiddleLower2 = Color.FromArgb(105, 177, 210);

            _rolloverColors.SolidColor = Color.FromArgb(8, 110, 150);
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
            // The requested height is discarded and replaced by 32, and widths below 144 are
            // raised, so setting (100, 50) stores (144, 32). Because the property is declared new,
            // this applies only when it is set through a PrimaryButton-typed reference; a
            // Control-typed reference reaches the base setter directly.
            set
            {
                //  Enforce minimum height for a button
                base.MinimumSize = new Size(Math.Max(144, value.Width), 32);
            }
        }

        #endregion Properties
        #region Virtual Methods

        /// <summary>
        /// Passed to DrawButton by GradientButton each time the normal bitmap is rebuilt.
        /// </summary>
        protected override ColorScheme NormalColors
        {
            get { return _normalColors; }
        }

        protected override ColorScheme PressedColors
        {
            get { return _pressedColors; }
        }

        protected override ColorScheme RolloverColors
        {
            get { return _rolloverColors; }
        }

        #endregion
    }
}
