/*
 * Panel base class that renders its background once into a cached premultiplied-ARGB bitmap and
 * blits it on each background paint, leaving OnPaint empty. The bitmap holds a vertical
 * light-to-dark gradient and optional dividers: a six-row band 34 pixels from the top, a two-row
 * rule further down, and a four-row band 47 pixels above the bottom. Changing a divider property
 * or the control size rebuilds the bitmap. The gradient brush is cached separately and dropped on
 * resize, so it is recreated for the new client rectangle. Subclasses get empty virtual hooks for
 * power, device and volume-name events, plus a helper that shows the program's info window.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using WD_SmartWare_Upgrader.Panels;
using WD_SmartWare_Upgrader.Properties;


namespace WD_SmartWare_Upgrader.Controls
{
    public class GradientPanel : UserControl
    {
        #region Private Member Variables
        /// <summary>
        /// Created lazily by GradientBrush with the client rectangle of that moment. OnSizeChanged
        /// disposes it and clears it.
        /// </summary>
        private Brush gradientBrush;
        private Color _borderColor = Color.White;
        private Color _gradientStartColor = Color.FromArgb(255, 239, 239, 240);
        private Color _gradientEndColor = Color.FromArgb(255, 188, 190, 192);

        #endregion

        #region Public Member Variables
        protected bool _showBottomDivider;
        protected bool _showTopdivider;
        protected bool _showEcoSystemDivider;
        /// <summary>
        /// Cached background of Width x Height. CreateBackgroundImage() replaces and disposes it,
        /// and OnPaintBackground draws it.
        /// </summary>
        protected Bitmap _bitmap;
        #endregion

        #region Divider Colors

        /// <summary>
        /// One colour per row from top to bottom, so the top divider is six pixels tall and ends in
        /// a white row.
        /// </summary>
        private Color[] _topDividerColors = new Color[] 
        {
            Color.FromArgb(233, 233, 234), 
            Color.FromArgb(224, 224, 225), 
            Color.FromArgb(215, 215, 215), 
            Color.FromArgb(207, 207, 208), 
            Color.FromArgb(191, 191, 191), 
            Color.FromArgb(255, 255, 255) 
        };

        /// <summary>
        /// Four rows, dark to light, forming the bottom divider.
        /// </summary>
        private Color[] _bottomDividerColors = new Color[] 
        {
            Color.FromArgb(166, 168, 171), 
            Color.FromArgb(187, 189, 191), 
            Color.FromArgb(208, 209, 211), 
            Color.FromArgb(229, 229, 231) 
        };

        #endregion

        #region Orientation Variables

        /// <summary>
        /// Distance below the row just past the top divider at which the secondary rule's gray line
        /// sits. With 105 that is y = 145, with its white row at 146.
        /// </summary>
        protected int _ecoSystemDivierYOffset = 105;

        #endregion

        #region Window Constructor
        public GradientPanel()
        {           
            InitializeComponent();
            // With Opaque false, WinForms calls OnPaintBackground, which draws the cached bitmap.
            // ResizeRedraw repaints the whole control on every resize.
            SetStyle(ControlStyles.Opaque, false);
            ResizeRedraw = true;

            // The fields are set directly rather than through the properties, so no bitmap is
            // built here. The first size change or paint builds it.
            _showBottomDivider = true;
            _showTopdivider = true;
            _showEcoSystemDivider = true;
        }
        #endregion

        #region Public Properties 
        /// <summary>
        /// Setters rebuild the cached bitmap and invalidate, so a changed divider setting shows at
        /// the next paint.
        /// </summary>
        public virtual int EcoSystemDividerYOffset
        {
            get
            {
                return _ecoSystemDivierYOffset;
            }

            set
            {
                _ecoSystemDivierYOffset = value;
                CreateBackgroundImage();
                Invalidate();
            }
        }

        public virtual bool ShowTopDivider
        {
            get
            {
                return _showTopdivider;
            }
            set
            {
                _showTopdivider = value;
                CreateBackgroundImage();
                Invalidate();
            }
        }

        public virtual bool ShowEcoSystemDivider
        {
            get
            {
                return _showEcoSystemDivider;
            }
            set
            {
                _showEcoSystemDivider = value;
                CreateBackgroundImage();
                Invalidate();
            }
        }


        public virtual bool ShowBottomDivider
        {
            get
            {
                return _showBottomDivider;
            }
            set
            {
                _showBottomDivider = value;
                CreateBackgroundImage();
                Invalidate();
            }
        }



        #endregion

        #region Display newWindow
        /// <summary>
        /// Reuses the window in Program.InfoWindow when it is an InfoWindow, bringing it forward.
        /// Otherwise it creates one with Program.MainForm. Heading and contents are set before
        /// Show.
        /// </summary>
        protected virtual void DisplayInfoWindow(Form parentForm, String topicHeading, String topicContents)
        {

            InfoWindow newWindow = Program.InfoWindow as InfoWindow;
            if (newWindow == null)
            {
                newWindow = new InfoWindow(Program.MainForm);
            }
            else
            {
                newWindow.BringToFront();
            }

            newWindow.TopicHeading = topicHeading;
            newWindow.TopicContents = topicContents;
            newWindow.Show();
        }


        #endregion

        #region Device Changed
        /// <summary>
        /// Empty virtual hooks; the base does nothing, and subclasses override the ones they react
        /// to.
        /// </summary>
        public virtual void HandlePowerBroadcast(int broadcastType)
        {

        }

        public virtual void InformDeviceChanged()
        {

        }

        public virtual void DriveVolumeNameChanged(char driveLetter, string volumeName)
        {

        }
        #endregion

        #region Private Properties
        /// <summary>
        /// Built lazily from the client size at first use and kept until the size changes, so the
        /// gradient always spans the control.
        /// </summary>
        private Brush GradientBrush
        {
            get
            {
                if (gradientBrush == null)
                {
                    gradientBrush = new LinearGradientBrush(ClientRectangle, _gradientStartColor, _gradientEndColor, LinearGradientMode.Vertical);

                }
                return gradientBrush;
            }
        }
        #endregion

        #region Overriden Event Handling

        /// <summary>
        /// Drops the brush before rebuilding, so GradientBrush creates a new one that spans the new
        /// client rectangle. Rebuilding first would reuse the old-size gradient.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            if (null != gradientBrush)
            {
                gradientBrush.Dispose();
                gradientBrush = null;
            }
            CreateBackgroundImage();

        }

        /// <summary>
        /// Draws into any image sized like the control: clears it to transparent, fills the
        /// gradient, then draws the dividers. Coordinates come from ClientRectangle, so an image
        /// smaller than the client area is clipped.
        /// </summary>
        protected void CreateBackgroundImage(Image background)
        {
            using (Graphics g = Graphics.FromImage(background))
            {
                g.PixelOffsetMode = PixelOffsetMode.Half;
                g.SmoothingMode = SmoothingMode.HighQuality;
               
                g.Clear(Color.Transparent);
               

                g.FillRectangle(GradientBrush, ClientRectangle);

                Point p1, p2;
                Pen pen;

                #region Draw the top line
                if (_showTopdivider)
                {
                    // The top divider starts 34 pixels down and is inset 2 pixels per side. Each
                    // loop pass draws one colour and steps down a row, leaving p1 and p2 at
                    // Top+40.
                    p1 = new Point(ClientRectangle.Left + 2, ClientRectangle.Top + 34);
                    p2 = new Point(ClientRectangle.Right - 2, ClientRectangle.Top + 34);

                    for (int i = 0; i < _topDividerColors.Length; i++)
                    {
                        using (pen = new Pen(_topDividerColors[i]))
                            g.DrawLine(pen, p1, p2);
                        p1.Offset(0, 1);
                        p2.Offset(0, 1);
                    }

                    // Only drawn with the top divider, because it continues from p1 and p2 where
                    // that loop stopped. It is inset a further 5 pixels per side.
                    if (_showEcoSystemDivider)
                    {
                        p1.Offset(5, _ecoSystemDivierYOffset);
                        p2.Offset(-5, _ecoSystemDivierYOffset);

                        using (pen = new Pen(Color.FromArgb(191, 191, 191)))
                            g.DrawLine(pen, p1, p2);
                        p1.Offset(0, 1);
                        p2.Offset(0, 1);

                        using (pen = new Pen(Color.FromArgb(255, 255, 255)))
                            g.DrawLine(pen, p1, p2);
                    }
                }
                #endregion

                #region Draw the bottom line
                if (_showBottomDivider)
                {
                    // Inset 7 pixels per side. The four rows run from Bottom-47 to Bottom-44.
                    p1 = new Point(ClientRectangle.Left + 7, ClientRectangle.Bottom - 47);
                    p2 = new Point(ClientRectangle.Right - 7, ClientRectangle.Bottom - 47);

                    for (int i = 0; i < _bottomDividerColors.Length; i++)
                    {
                        using (pen = new Pen(_bottomDividerColors[i]))
                            g.DrawLine(pen, p1, p2);
                        p1.Offset(0, 1);
                        p2.Offset(0, 1);
                    }
                }

                #endregion

            }
        }

        /// <summary>
        /// Skips a zero-sized control, because a Bitmap rejects zero width or height; _bitmap then
        /// keeps its previous value.
        /// </summary>
        protected virtual void CreateBackgroundImage()
        {
            if (this.Width > 0 && this.Height > 0)
            {
                // Premultiplied ARGB is the format GDI+ draws fastest. The bitmap it replaces is
                // released.
                if (null != _bitmap) _bitmap.Dispose();
                _bitmap = new Bitmap(Width, Height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                this.CreateBackgroundImage(_bitmap);
            }
        }

        /// <summary>
        /// Left empty so nothing covers the cached background.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
           
        }
        
        /// <summary>
        /// Builds the bitmap on the first paint if no size change has already done so.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (_bitmap == null)
            {
                CreateBackgroundImage();           
            }   

            GDI32Utilities.DrawImageUnscalled(e.Graphics, _bitmap);
            
        }

        /// <summary>
        /// Repaints the whole control so the background is redrawn after scrolling. The base
        /// handler, which raises Scroll, is not called.
        /// </summary>
        protected override void OnScroll(ScrollEventArgs se)
        {
            Invalidate();
        }

        /// <summary>
        /// The brush and the bitmap are released only on explicit disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (null != gradientBrush) gradientBrush.Dispose();
                if (null != _bitmap) _bitmap.Dispose();
            }
            base.Dispose(disposing);

        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// AutoScaleMode.None keeps the control from rescaling, so the fixed pixel offsets of the
        /// dividers keep their meaning.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Name = "GradientPanel";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
