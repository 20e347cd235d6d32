/*
 * Builds three fixed color schemes in the constructor, along with the standard button font, and
 * returns them from the overridden state properties for GradientButton to render. Text and
 * SolidColor are the same in every state. TextEffect is shared by normal and rollover, while
 * pressed uses its own value. The MinimumSize setter floors the width at 144 and fixes the height
 * at 32.
 */
using System;
using System.Drawing;
using WD_SmartWare_Upgrader.Utilities;

namespace WD_SmartWare_Upgrader.Controls
{
    public class SecondaryButton : GradientButton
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
        public SecondaryButton()
        {
            //  Apply default properties
            this.Font = FontMgr.RetrieveFont(FontMgr.FontButtonStandard);

            //  Set up normal colors...
            _normalColors = new ColorScheme();

            _normalColors.Text = Color.FromArgb(255, 255, 255);
            _normalColors.TextEffect = Color.FromArgb(107, 107, 110);

            _normalColors.TopUpper1 = Color.FromArgb(165, 167, 169);
            _normalColors.TopUpper2 = Color.FromArgb(140, 141, 143);
            _normalColors.TopLower1 = Color.FromArgb(110, 112, 115);
            _normalColors.TopLower2 = Color.FromArgb(143, 145, 148);

            _normalColors.MiddleUpper1 = Color.FromArgb(188, 189, 191);
            _normalColors.MiddleUpper2 = Color.FromArgb(167, 169, 169);
            _normalColors.MiddleLower1 = Color.FromArgb(144, 145, 147);
            _normalColors.MiddleLower2 = Color.FromArgb(172, 174, 176);

            _normalColors.SolidColor = Color.FromArgb(77, 77, 77);

            //  Set up pressed colors...
            _pressedColors = new ColorScheme();

            _pressedColors.Text = Color.FromArgb(255, 255, 255);
            // The pressed state is the only one whose TextEffect differs from the normal scheme's.
            _pressedColors.TextEffect = Color.FromArgb(65, 66, 67);

            _pressedColors.TopUpper1 = Color.FromArgb(115, 117, 120);
            _pressedColors.TopUpper2 = Color.FromArgb(89, 91, 93);
            _pressedColors.TopLower1 = Color.FromArgb(48, 50, 52);
            _pressedColors.TopLower2 = Color.FromArgb(80, 82, 86);

            _pressedColors.MiddleUpper1 = Color.FromArgb(150, 151, 153);
            _pressedColors.MiddleUpper2 = Color.FromArgb(128, 129, 130);
            _pressedColors.MiddleLower1 = Color.FromArgb(95, 97, 98);
            _pressedColors.MiddleLower2 = Color.FromArgb(124, 126, 129);

            _pressedColors.SolidColor = Color.FromArgb(77, 77, 77);

            //  Set up rollover colors...
            _rolloverColors = new ColorScheme();

            _rolloverColors.Text = Color.FromArgb(255, 255, 255);
            _rolloverColors.TextEffect = Color.FromArgb(107, 107, 110);

            _rolloverColors.TopUpper1 = Color.FromArgb(140, 141, 143);
            _rolloverColors.TopUpper2 = Color.FromArgb(111, 111, 113);
            _rolloverColors.TopLower1 = Color.FromArgb(74, 74, 76);
            _rolloverColors.TopLower2 = Color.FromArgb(110, 111, 114);

            _rolloverColors.MiddleUpper1 = Color.FromArgb(169, 169, 171);
            _rolloverColors.MiddleUpper2 = Color.FromArgb(145, 145, 145);
            _rolloverColors.MiddleLower1 = Color.FromArgb(116, 116, 117);
            _rolloverColors.MiddleLower2 = Color.FromArgb(147, 147, 150);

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
            // Whatever height is requested is replaced by 32, and widths below 144 are raised, so
            // (200, 20) stores (200, 32) and (90, 40) stores (144, 32). Because the property is
            // declared new, this applies only when it is set through a SecondaryButton-typed
            // reference.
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
