/*
 * Owner-drawn combo box that paints its closed face as layered rounded rectangles with gradients
 * and draws each list entry itself, giving the selected entry a blue two-band gradient and white
 * text. Entries that are culture objects for the Simplified Chinese, Traditional Chinese, Japanese
 * and Korean locales are measured and drawn with a larger Unicode font chosen by GetItemFont. All
 * other entries fall back to the font the list supplies. The face font comes from FontMgr in the
 * constructor and is pushed into the base ComboBox once the window handle exists. Assignments to
 * the public Font property are ignored.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using WD_SmartWare_Upgrader.Panels;
using WD_SmartWare_Upgrader.Utilities;
using WD_SmartWare_Upgrader.Model;


namespace WD_SmartWare_Upgrader.Controls
{
    [Designer(typeof(GradientCombo.GradientComboDesigner)),
         ToolboxBitmap(typeof(resFinder), "FrontParlor.Images.Dropdown.PNG")]
    public class GradientCombo : ComboBox
    {
        #region Variable Definitions
        private IContainer components;
        /// <summary>
        /// Kept between 0 and 1 by the Opacity setter.
        /// </summary>
        private float _opacity = 1;
        /// <summary>
        /// Four slots in the order zh-CN, zh-TW, ja-JP, ko-KR, which is the order GetItemFont
        /// indexes them by. All four slots hold the same Font object.
        /// </summary>
        private List<Font> _foreignLanguages;
        /// <summary>
        /// Font from FontMgr that OnHandleCreated hands to the base control and that the Font
        /// property returns.
        /// </summary>
        protected Font _font;
        #endregion
        #region Constructor

        public GradientCombo(): base()
        {
            InitializeComponent();
            _font = FontMgr.RetrieveFont(FontMgr.FontEntryField);
     
            // Activate double buffering
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            SetStyle(ControlStyles.FixedHeight, true);
            // FixedHeight and FixedWidth keep the control's size unchanged when a layout operation
            // would rescale it for a new font.
            SetStyle(ControlStyles.FixedWidth, true);

            // A transparent BackColor is accepted only because SupportsTransparentBackColor was
            // enabled above; setting it before that style throws.
            BackColor = Color.Transparent;


            // Create All language lists

            _foreignLanguages = new List<Font>();

            // this.Font resolves to the new Font property, that is _font, so _font must be
            // assigned above this line. The entry font is that size plus 4 points.
            Font languageFont = new Font("Arial Unicode MS", this.Font.Size + 4);

            // Simplified Chinese
            _foreignLanguages.Add(languageFont);

            // Traditional Chinese
            _foreignLanguages.Add(languageFont);

            // Japanese
            _foreignLanguages.Add(languageFont);

            // Korean
            _foreignLanguages.Add(languageFont);

            // OwnerDrawVariable makes the list call OnMeasureItem for each entry, so CJK entries
            // can be taller, and OnDrawItem to paint them.
            base.DrawMode = DrawMode.OwnerDrawVariable;
        }

        /// <summary>
        /// When the object is finalized, disposes each font in the list. The four slots are one
        /// shared Font object.
        /// </summary>
        ~GradientCombo()
        {
            if (_foreignLanguages != null)
            {
                foreach (Font fnt in _foreignLanguages)
                {
                    fnt.Dispose();
                }
            }
        }
        #endregion

        #region Font Property Requirements



        /// <summary>
        /// Copies _font into the base ComboBox font once the native window exists, so the base
        /// control's text metrics follow it. If _font is null, the base keeps its default font.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (_font != null)
            {
                base.Font = _font;
            }
        }


        /// <summary>
        /// Hides Control.Font. Reads return _font and writes do nothing, but code that sees this
        /// object as a ComboBox or Control still reaches the base property.
        /// </summary>
        public new Font Font
        {
            get
            {
                return _font;
            }

            set
            {

            }
        }


        #endregion

        #region Opacity Property

        
        /// <summary>
        /// The setter clamps the value, so 1.7 becomes 1 and -0.2 becomes 0, then repaints.
        /// </summary>
        public float Opacity
        {
            get
            {
                return _opacity;
            }
            set
            {
                _opacity = Math.Max(Math.Min(value, 1), 0);
                Invalidate();
            }
        }


        #endregion

        #region Default Methods

        /// <summary>
        /// Paints one list entry. A selected entry gets a solid blue fill, then a two-band vertical
        /// gradient and white text. Any other entry gets a white fill and black text. The text is
        /// drawn 8 pixels in from the left, and the focus rectangle last.
        /// </summary>
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            Rectangle r = e.Bounds;
            Rectangle r2 = new Rectangle(r.Left, e.Bounds.Top, e.Bounds.Width, e.Bounds.Height);
            Brush textBrush = Brushes.Black;
            Font itemFont = null;

            // Index -1 stands for the edit portion or an empty list; it never gets the selection
            // gradient.
            if ((e.Index >= 0) && ((e.State & DrawItemState.Selected) != 0))
            {
                using (SolidBrush selectedBrush = new SolidBrush(Color.FromArgb(255, 140, 204, 229)))
                    e.Graphics.FillRectangle(selectedBrush, r2);

                // Trims a pixel from the top and bottom. The top band is half the height plus 0.5
                // and the bottom band starts 0.5 above the top band's end, so they overlap by half
                // a pixel. For a 20-pixel item: r2 is 18 high, top is 9.5 high, and bottom starts
                // at y+9 and is 8.5 high.
                r2.Inflate(0, -1);
                RectangleF top = new RectangleF(r2.X, r2.Y, r2.Width, r2.Height / 2f +.5f);
                RectangleF bottom = new RectangleF(r2.X, top.Bottom -.5f , r2.Width, r2.Height - top.Height );

                using (LinearGradientBrush topBrush = new LinearGradientBrush(top, Color.FromArgb(255, 168, 206, 222), Color.FromArgb(255, 137, 186, 202), LinearGradientMode.Vertical))
                {
                    e.Graphics.FillRectangle(topBrush, top);
                }
                using (LinearGradientBrush bottomBrush = new LinearGradientBrush(bottom, Color.FromArgb(255, 137, 186, 202), Color.FromArgb(255, 166, 214, 231), LinearGradientMode.Vertical))
                {
                    e.Graphics.FillRectangle(bottomBrush, bottom);
                }
                
                textBrush = Brushes.White;
                
            }
            else
            {
                e.Graphics.FillRectangle(Brushes.White, r2);

            }

            // Only a real entry gets text. GetItemFont returns null for anything but the four CJK
            // cultures, and those entries use e.Font.
            if (-1 != e.Index)
            {
                // Get the font to use for rendering the text
                itemFont = GetItemFont(e.Index);

                if (itemFont == null)
                {
                    itemFont = e.Font;
                }

                Rectangle offset = e.Bounds;
                r2 = new Rectangle(offset.Location, e.Bounds.Size);
                // Shifts the text box 8 pixels right of the item's left edge.
                r2.Offset(8, 0);

                e.Graphics.DrawString(GetItemText(Items[e.Index]), itemFont, textBrush, r2);

            }

            // Draws only when the entry's state includes Focus.
            e.DrawFocusRectangle();

        
        }

        /// <summary>
        /// Called per entry under OwnerDrawVariable. CJK culture entries are sized to their text in
        /// the larger font, with fractional pixels truncated; other entries keep the base item
        /// size.
        /// </summary>
        protected override void OnMeasureItem(MeasureItemEventArgs e)
        {
            string text = GetItemText(this.Items[e.Index]);
            Font itemFont = GetItemFont(e.Index);
            if (itemFont != null)
            {
                SizeF sz = e.Graphics.MeasureString(text, itemFont);

                e.ItemHeight = (int)sz.Height;
                e.ItemWidth = (int)sz.Width;
            }
            else
            {
                base.OnMeasureItem(e);
            }
        }


        /// <summary>
        /// Repaints the closed face, because OnPaint draws this.Text itself and must pick up the
        /// new selection.
        /// </summary>
        protected override void OnDropDownClosed(EventArgs args)
        {
            Invalidate();
            base.OnDropDownClosed(args);
        }

        protected override void OnSelectedValueChanged(EventArgs e)
        {
            Invalidate();
           base.OnSelectedValueChanged(e);
        }

      

        /// <summary>
        /// Sizes the drop-down to all entries at ItemHeight plus one pixel each, plus 10. With
        /// ItemHeight 15 and 4 items: (15+1)*4+10 = 74 pixels. An empty list gives 10.
        /// </summary>
        protected override void OnSelectedItemChanged(EventArgs args)
        {
            DropDownHeight = (ItemHeight + 1) * Items.Count + 10;
            base.OnSelectedItemChanged(args);
        }  

        /// <summary>
        /// Draws the closed face from the outside in, each layer with corner radius 4: a light gray
        /// rounded rectangle, a dark gray one as the border, then two gradient layers. It then adds
        /// the arrow and two-pass text.
        /// </summary>
        protected override void OnPaint(PaintEventArgs args)
        {
            Graphics g = args.Graphics;
            g.PixelOffsetMode = PixelOffsetMode.HighQuality;
            g.SmoothingMode = SmoothingMode.HighQuality;



            Rectangle cliprect = new Rectangle(0, 0, this.ClientRectangle.Width, this.ClientRectangle.Height);
                
            using (GraphicsPath outerRectanglePath = GraphicsUtilities.GetRoundPath(cliprect, 4, GraphicsUtilities.RectangleCorners.All))
            {
                using (SolidBrush outerRectangleBrush = new SolidBrush(Color.FromArgb(255, 242, 242, 242)))
                {
                    g.FillPath(outerRectangleBrush, outerRectanglePath);
                }
            }
            // Each Inflate(-1,-1) removes a pixel per side, leaving a 1-pixel ring of the layer
            // beneath. On a 100x22 control the layers are 100x22, 98x20, 96x18 and 94x16.
            cliprect.Inflate(-1, -1);
            using (GraphicsPath outerRectanglePath = GraphicsUtilities.GetRoundPath(cliprect, 4, GraphicsUtilities.RectangleCorners.All))
            {

                using (SolidBrush outerRectangleBrush = new SolidBrush(Color.FromArgb(255, 77, 77, 77)))
                {
                    g.FillPath(outerRectangleBrush, outerRectanglePath);
                }
            }
            cliprect.Inflate(-1, -1);
         

            using (GraphicsPath outerRectanglePath = GraphicsUtilities.GetRoundPath(cliprect, 4, GraphicsUtilities.RectangleCorners.All))
            {
                using (SolidBrush outerRectangleBrush = new SolidBrush(ControlColors.ComboBox1.B4))
                {
                    g.FillPath(outerRectangleBrush, outerRectanglePath);
                }
                // The solid B4 fill is drawn first, then PaintGradients receives the same path and
                // rectangle.
                ControlColors.PaintGradients(g, ControlColors.ComboBox1, outerRectanglePath, cliprect, null);
            }
     
            cliprect.Inflate(-1, -1);

            using (GraphicsPath outerRectanglePath = GraphicsUtilities.GetRoundPath(cliprect, 4, GraphicsUtilities.RectangleCorners.All))
            {
                ControlColors.PaintGradients(g, ControlColors.ComboBox2, outerRectanglePath, cliprect, null);
               
            }

            using (Image dropdownIcon = WD_SmartWare_Upgrader.Properties.Resources.DisclosureTriangle_down_11)
            {
                // The triangle is centred on the full client height and right-aligned 8 pixels
                // inside the innermost rectangle.
                int dropdownIconStartY = (ClientRectangle.Height - dropdownIcon.Height) / 2;
                Point imgLocation = new Point(cliprect.Right - (dropdownIcon.Width + 8), dropdownIconStartY);
                g.DrawImage(dropdownIcon, imgLocation);
            }
            // Moves the text box 9 pixels right and 1 down. The TextEffect pass is drawn here; the
            // box then moves up a pixel for the Text pass, leaving a one-pixel offset copy below
            // the glyphs.
            cliprect.Offset(9, 1);

            using (StringFormat stringFormat = new StringFormat())
            {
                stringFormat.Alignment = StringAlignment.Near;
                stringFormat.LineAlignment = StringAlignment.Center;
                stringFormat.FormatFlags = StringFormatFlags.NoWrap;


                using (SolidBrush textEffectBrush = new SolidBrush(ControlColors.ComboBox1.TextEffect))
                {
                    g.DrawString(this.Text, Font, textEffectBrush, cliprect, stringFormat);
                }
                cliprect.Offset(0, -1);
                using (SolidBrush textBrush = new SolidBrush(ControlColors.ComboBox1.Text))
                {
                    g.DrawString(this.Text, Font, textBrush, cliprect, stringFormat);
                }
            }
            

         }
        #endregion

         #region Helper Fonts

        /// <summary>
        /// Returns the shared CJK font only when the entry's runtime type is exactly the culture
        /// wrapper type and its culture name is one of four. Subclasses of that type, other
        /// cultures and all other items yield null, which callers treat as "use the default font".
        /// </summary>
        private Font GetItemFont(int index)
        {
            Font ret = null;
            object item = Items[index];


            if (typeof(WDCultureInfo) == item.GetType())            
            {
                WDCultureInfo culture = (WDCultureInfo)item;
                // string.Equals is ordinal and case-sensitive, so the culture name must match
                // these spellings exactly.
                if (culture.Culture.TextInfo.CultureName.Equals("zh-CN"))
                {
                    ret = _foreignLanguages[0];
                }
                else if (culture.Culture.TextInfo.CultureName.Equals("zh-TW"))
                {
                    ret = _foreignLanguages[1];
                }
                else if (culture.Culture.TextInfo.CultureName.Equals("ja-JP"))
                {
                    ret = _foreignLanguages[2];
                }
                else if (culture.Culture.TextInfo.CultureName.Equals("ko-KR"))
                {
                    ret = _foreignLanguages[3];
                }
            }          
            return ret;
        }

        #endregion
         #region ComponentModel
        /// <summary>
        /// Releases the container and, through slot 0, the font that all four slots refer to; both
        /// only on explicit disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The one CJK font that every list entry shares.
            if (disposing && (_foreignLanguages != null) && (0 < _foreignLanguages.Count))
            {
                _foreignLanguages[0].Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
        /// <summary>
        /// Creates the container that Dispose releases. Nothing is added to it here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            
        }

        /// <summary>
        /// Removes Font, ForeColor, BackColor and Padding from the designer's property grid, so
        /// they cannot be edited at design time.
        /// </summary>
        public class GradientComboDesigner : ControlDesigner
        {
            protected override void PreFilterProperties(System.Collections.IDictionary properties)
            {
                base.PreFilterProperties(properties);
                properties.Remove("Font");
                properties.Remove("ForeColor");
                properties.Remove("BackColor");
                properties.Remove("Padding");
            }
        }
  
    }

}
