/*
 * Label styles for the application. Each Label subclass sets a FontMgr font, a transparent
 * background and a foreground colour in its constructor. Each is paired with a designer that
 * removes Font, BackColor and ForeColor, and for most also Padding, from the property grid so the
 * designer cannot change them. StandardTextLabel and SmallTextLabel add ShowDimFont, which
 * switches the text between dim gray and the normal text colour.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Drawing;
using WD_SmartWare_Upgrader.Utilities;

namespace WD_SmartWare_Upgrader.Controls
{
    #region Body Text Label


    /// <summary>
    /// Unlike most designers here, it leaves Padding editable.
    /// </summary>
    public class BodyTextLabelDesigner : ControlDesigner
    {
        protected override void PreFilterProperties(System.Collections.IDictionary properties)
        {
            properties.Remove("Font");
            properties.Remove("BackColor");
            properties.Remove("ForeColor");
     
        }
    }


    [Designer(typeof(BodyTextLabelDesigner))]
    public class BodyTextLabel : Label
    {
 
        public BodyTextLabel()
        {
            InitializeComponent();
        }
        private void InitializeComponent()
        {
       
            this.Font = FontMgr.RetrieveFont(FontMgr.FontBody);
            this.BackColor = Color.Transparent;
            this.ForeColor = Colors.TextColor;
        }
    }

    #endregion

    #region Standard Text Label


    public class StandardTextLabelDesigner : ControlDesigner
    {
        protected override void PreFilterProperties(System.Collections.IDictionary properties)
        {
            properties.Remove("Font");
            properties.Remove("BackColor");
            properties.Remove("ForeColor");
            properties.Remove("Padding");
        }
    }


    [Designer(typeof(StandardTextLabelDesigner))]
    public class StandardTextLabel: Label
    {

        private bool _showDimFont;
        public StandardTextLabel()
        {
            InitializeComponent();
            // Goes through the setter, so ForeColor is assigned by the same code path as later
            // changes.
            ShowDimFont = false;
        }

        /// <summary>
        /// True draws the text dim gray and false restores Colors.TextColor; either way the label
        /// repaints. The flag records only the last value set, so a ForeColor assigned directly
        /// afterwards is not reflected in it.
        /// </summary>
        public bool ShowDimFont
        {

            get
            {
                return _showDimFont;
            }
            set
            {
                _showDimFont = value;

                if (value)
                {
                    this.ForeColor = Color.DimGray;
                }
                else
                {
                    this.ForeColor = Colors.TextColor;
                }
                this.Invalidate();
            }
        }


        private void InitializeComponent()
        {

            this.Font = FontMgr.RetrieveFont(FontMgr.FontBody);
            this.BackColor = Color.Transparent;
            this.ForeColor = Colors.TextColor;
           
        }
    }
    #endregion

    #region Warning Label

  
    public class WarningLabelDesigner : ControlDesigner
    {
        protected override void PreFilterProperties(System.Collections.IDictionary properties)
        {
            properties.Remove("Font");
            properties.Remove("BackColor");
            properties.Remove("ForeColor");
            properties.Remove("Padding");
        }
    }


    [Designer(typeof(WarningLabelDesigner))]
    public class WarningLabel : Label
    {

        public WarningLabel()
        {
            InitializeComponent();
        }
        private void InitializeComponent()
        {

            this.Font = FontMgr.RetrieveFont(FontMgr.FontWarning);
            this.BackColor = Color.Transparent;
            this.ForeColor = Colors.WarningColor;
        }
    }

    #endregion

    #region Notification Label

    public class NotificationLabelDesigner : ControlDesigner
    {
        protected override void PreFilterProperties(System.Collections.IDictionary properties)
        {
            properties.Remove("Font");
            properties.Remove("BackColor");
            properties.Remove("ForeColor");
            properties.Remove("Padding");
        }
    }


    [Designer(typeof(NotificationLabelDesigner))]
    public class NotificationLabel : Label
    {

        public NotificationLabel()
        {
            InitializeComponent();
        }
        private void InitializeComponent()
        {
         
            this.Font = FontMgr.RetrieveFont(FontMgr.FontNotification);
            this.BackColor = Color.Transparent;
            this.ForeColor = Colors.TextColor;
        }
    }

    #endregion

    #region Small Text Label


    public class SmallTextLabelDesigner : ControlDesigner
    {
        protected override void PreFilterProperties(System.Collections.IDictionary properties)
        {
            properties.Remove("Font");
            properties.Remove("BackColor");
            properties.Remove("ForeColor");
            properties.Remove("Padding");
        }
    }

    [Designer(typeof(SmallTextLabelDesigner))]
    public class SmallTextLabel : Label
    {
        private bool _showDimFont;
        public SmallTextLabel()
        {
            InitializeComponent();
            ShowDimFont = false;
        }

        /// <summary>
        /// Same behaviour as StandardTextLabel.ShowDimFont: dim gray when true, Colors.TextColor
        /// when false, then a repaint.
        /// </summary>
        public bool ShowDimFont
        {

            get
            {
                return _showDimFont;
            }
            set
            {
                _showDimFont = value;

                if (value)
                {
                    this.ForeColor = Color.DimGray;
                }
                else
                {
                    this.ForeColor = Colors.TextColor;
                }
                this.Invalidate();
            }
        }

        private void InitializeComponent()
        {

            this.Font = FontMgr.RetrieveFont(FontMgr.FontSmallText);
            this.BackColor = Color.Transparent;
            this.ForeColor = Colors.TextColor;

        }
    }
    #endregion

    #region Small Header Label


    public class SmallHeaderLabelDesigner : ControlDesigner
    {
        protected override void PreFilterProperties(System.Collections.IDictionary properties)
        {
            properties.Remove("Font");
            properties.Remove("BackColor");
            properties.Remove("ForeColor");
            properties.Remove("Padding");
        }
    }


    [Designer(typeof(SmallHeaderLabelDesigner))]
    public class SmallHeaderLabel : Label
    {
        public SmallHeaderLabel()
        {
            InitializeComponent();
        }
        private void InitializeComponent()
        {
         
            this.Font = FontMgr.RetrieveFont(FontMgr.FontHeaderSmall);
            this.BackColor = Color.Transparent;
            this.ForeColor = Colors.TextColor;
        }
    }
    #endregion

    #region Header Label


    /// <summary>
    /// Like the body label designer, it leaves Padding editable.
    /// </summary>
    public class HeaderLabelDesigner: ControlDesigner
    {
        protected override void PreFilterProperties(System.Collections.IDictionary properties)
        {
            properties.Remove("Font");
            properties.Remove("BackColor");
            properties.Remove("ForeColor");
        }
    }


    [Designer(typeof(HeaderLabelDesigner))]
    public class HeaderLabel : Label
    {
        public HeaderLabel()
        {
            InitializeComponent();
        }
        private void InitializeComponent()
        {

            this.Font = FontMgr.RetrieveFont(FontMgr.FontHeaderStandard);
            this.BackColor = Color.Transparent;
            this.ForeColor = Colors.TextColor;
        }
    }


    #endregion

    #region Large Header Label


    public class LargeHeaderLabelDesigner : ControlDesigner
    {
        protected override void PreFilterProperties(System.Collections.IDictionary properties)
        {
            properties.Remove("Font");
            properties.Remove("BackColor");
            properties.Remove("ForeColor");
        }
    }


    [Designer(typeof(LargeHeaderLabelDesigner))]
    public class LargeHeaderLabel : Label 
    {
        public LargeHeaderLabel()
        {
            InitializeComponent();
        }
        private void InitializeComponent()
        {

            this.Font = FontMgr.RetrieveFont(FontMgr.FontHeaderStandard);
            this.BackColor = Color.Transparent;
            this.ForeColor = Colors.WindowHeaderColor;
        }
    }

    #endregion
}
