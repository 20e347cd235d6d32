/*
 * Borderless, owner-drawn dialog base that paints its own frame. It renders two cached bitmaps of
 * the rounded frame, title and inner panel: one from the normal background graphic and one from
 * the defocused graphic. OnPaintBackground picks between them according to Active, which the
 * Activated and Deactivated handlers toggle. The bitmaps are rebuilt whenever the size changes or
 * either one is missing, and each rebuild also reshapes the window Region to the rounded outline.
 * WndProc turns the top 35 client pixels into a draggable caption and swallows non-client
 * double-clicks, while the caption buttons and info button lead to Close, minimize or the shared
 * help window.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Security.Permissions;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

using WD_SmartWare_Upgrader.Controls;
using WD_SmartWare_Upgrader.Utilities;
using WD_SmartWare_Upgrader.Properties;

namespace WD_SmartWare_Upgrader.Panels
{
    public partial class SmartWareUpgraderDialog : Form
    {
        /// <summary>
        /// Cached, transformed background images
        /// </summary>
        protected Bitmap _bitmapActive;
        protected Bitmap _bitmapInactive;

        /// <summary>
        /// Each colour is drawn as a one-pixel horizontal line, stepping down one pixel per entry,
        /// so these two entries give a two-line rule at Y=76 and Y=77.
        /// </summary>
        protected Color[] topRuleLineColors = new Color[] 
        { Color.FromArgb(191,191,191), Color.FromArgb(255,255,255) }; 
        /// <summary>
        /// Four entries give a four-line rule starting 43 pixels above the inner panel's bottom;
        /// for the 625x265 form set in the designer that is Y=213 to 216.
        /// </summary>
        protected Color[] bottomRuleLineColors = new Color[] 
        {Color.FromArgb(165,167,170), Color.FromArgb(186,188,190), 
        Color.FromArgb(207,208,210), Color.FromArgb(228,228,230)};

        public SmartWareUpgraderDialog()
        {
            InitializeComponent();
            // ResizeRedraw invalidates the whole form on resize, since the background is a single
            // bitmap built for the full size and cannot be repainted in parts.
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.FixedWidth, true);
            SetStyle(ControlStyles.FixedHeight, true);
            BackgroundImage = null;
        }

        public string MainTitle { get; set; }

        public string HelpURL { get; set; }

        public string HelpTopic { get; set; }

        protected void OnInfo(object sender, EventArgs e)
        {
            DisplayInfoWindow();
        }

        /// <summary>
        /// Reuses the window held in Program.InfoWindow when it is an InfoWindow and brings it to
        /// the front; otherwise builds a new one from Program.MainForm and HelpTopic. Either way
        /// the heading and contents are refreshed from HelpTopic and HelpURL before Show.
        /// </summary>
        protected virtual void DisplayInfoWindow()
        {
            InfoWindow wnd = Program.InfoWindow as InfoWindow;
            if (wnd == null)
            {
                wnd = new InfoWindow(Program.MainForm, this.HelpTopic);
            }
            else
            {
                wnd.BringToFront();
            }
            wnd.TopicHeading = this.HelpTopic;
            wnd.TopicContents = this.HelpURL;
            wnd.Show();
        }

        /// <summary>
        /// Renders the full window frame into background, using png as the main texture. As side
        /// effects it replaces the form's Region with the rounded outline and overwrites MainTitle.
        /// Layers are drawn from the outside in, each one inset a pixel more: for a 625x265 form,
        /// rect goes from 0,0,625,265 to 1,1,623,263 and then to 2,2,621,261.
        /// </summary>
        protected void CreateBackgroundImage(Image background, Image png)
        {
            // Draw the background with rounded corners
            const GraphicsUtilities.RectangleCorners eCorners = GraphicsUtilities.RectangleCorners.All;
            const float radiusOuter = 8;
            const float radiusInner = 4;
            

            Image previousBackground = this.BackgroundImage;
            this.BackgroundImage = new Bitmap(this.Width, this.Height, 
                System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
            if (null != previousBackground) previousBackground.Dispose();
            using (Graphics g = Graphics.FromImage(background))
            {
                g.PixelOffsetMode = PixelOffsetMode.Half;
                g.SmoothingMode = SmoothingMode.HighQuality;
                //First, clear the image
                g.Clear(Color.White);

                // Round the corners nice and neat
                Rectangle rect = new Rectangle(0, 0, this.Width, this.Height);
                using (GraphicsPath path = GraphicsUtilities.GetRoundPath(rect,
                    radiusOuter, eCorners))
                {
                    // Clipping the window to the rounded path hides the corners outside it on
                    // screen; the old Region is disposed only after the new one has been assigned.
                    Region previousRegion = this.Region;
                    this.Region = new Region(path);
                    if (null != previousRegion) previousRegion.Dispose();

                    // Draw line around the exterior
                    using (LinearGradientBrush brush = new LinearGradientBrush(rect, Color.FromArgb(167,169,172),
                        Color.FromArgb(128,130,133), LinearGradientMode.Vertical))
                        g.FillPath(brush, path);
                }
                rect.Inflate(-1, -1);
                // Draw next frame
                using (GraphicsPath path = GraphicsUtilities.GetRoundPath(rect,
                    radiusOuter, eCorners))
                {
                    using (SolidBrush greyBrush = new SolidBrush(Color.FromArgb(204,204,204)))
                        g.FillPath(greyBrush, path);
                }
                rect.Inflate(-1, -1);
            
                // Draw main portion
                using (GraphicsPath path = GraphicsUtilities.GetRoundPath(rect, 
                    radiusOuter, eCorners))
                {
                    // The clip set after this fill is never reset, so the icon, the title and the
                    // inner panel drawn later are also confined to this outline.
                    using (SolidBrush blueBrush = new SolidBrush(Color.FromArgb(147,149,152)))
                        g.FillPath(blueBrush, path);
                    //Make the background graphic the image brush.
                    //First, clip the internal region to make sure
                    //we don't draw outside that area.
                    g.SetClip(path);
                    // Now create attributes telling it to repeat (tile) the image
                    using (ImageAttributes attributes = new ImageAttributes())
                    {
                        attributes.SetWrapMode(WrapMode.Tile);

                        // The whole png is mapped onto rect, so it is scaled to rect's size rather
                        // than drawn at its own size.
                        g.DrawImage(png, rect, 0, 0, png.Width, png.Height, 
                            GraphicsUnit.Pixel, attributes);
                    }
                }
            
                // Draw the graphics
                using (Icon icon = Resources.SW_Application_Icon)
                    g.DrawIcon(icon, 7, 7);
                using (StringFormat sf = new StringFormat())
                {
                    sf.Alignment = StringAlignment.Center;
                    sf.LineAlignment = StringAlignment.Center;

                    // Reloaded on every rebuild, so any MainTitle set by a caller is replaced by
                    // the localized string.
                    MainTitle = LocaleMgr.LookupStringResource("UPDATE_LABEL_SMARTWARE");

                    // The title is centred in the top 40-pixel band; the inner panel is cut off at
                    // Y=40 below, so the two do not overlap.
                    Rectangle titleRect = new Rectangle(0, 1,
                        this.ClientRectangle.Width, 40);
                    Brush titleBrush = new SolidBrush(Color.White);
                    Font titleFont;
                    // Draw the title
                    try
                    {
                        titleFont = FontMgr.RetrieveFont(FontMgr.FontTitleBar);
                        g.DrawString(MainTitle, titleFont, titleBrush, titleRect, sf);
                    }
                    finally { titleBrush.Dispose(); }
                }
            
                // Draw the inner panel with its border
 
                rect.Inflate(-5, -5);
                // For a 625x265 form, the inset by 5 gives 7,7,611,251 (bottom at 258);
                // intersecting with the area from Y=40 down yields 7,40,611,218, the inner panel
                // under the title band.
                rect.Intersect(new Rectangle(0, 40,
                    this.Width, this.Height));
                

                using (GraphicsPath path = GraphicsUtilities.GetRoundPath(rect, 
                    radiusInner, eCorners))
                {
                    using (SolidBrush brush = new SolidBrush(Color.FromArgb(64,64,64)))
                        g.FillPath(brush, path);
                    // Two more one-pixel insets draw a dark outer edge, then a white inner edge,
                    // then the gradient body, ending at 9,42,607,214 for a 625x265 form.
                    rect.Inflate(-1, -1);
                    using (GraphicsPath patha = GraphicsUtilities.GetRoundPath(rect, 
                        radiusInner, eCorners))
                    {
                        using (SolidBrush brush = new SolidBrush(Color.FromArgb(255,255,255)))
                            g.FillPath(brush, patha);
                        rect.Inflate(-1, -1);
                        using (GraphicsPath p = GraphicsUtilities.GetRoundPath(rect, 
                            radiusInner, eCorners))
                        {
                            using (LinearGradientBrush brushb = new LinearGradientBrush(rect,
                                Color.FromArgb(239,239,240), Color.FromArgb(188,190,192), 
                                LinearGradientMode.Vertical))
                                g.FillPath(brushb, p);
                            //Draw the rule lines at Y=76 and near the bottom.
                            {
                                // The top rule runs from rect.Left+2 to rect.Right-2, which is
                                // X=11 to 614 in the 625x265 case.
                                Point s1 = new Point(rect.Left + 2, 76);
                                Point s2 = new Point(rect.Right - 2, 76);
                                {
                                    int i;
                                    for (i = 0; i < topRuleLineColors.Length; i++)
                                    {
                                        using (Pen pen = new Pen(topRuleLineColors[i]))
                                            g.DrawLine(pen, s1, s2);
                                        s1.Offset(0, 1);
                                        s2.Offset(0, 1);
                                    }
                                    // rect.Bottom is 256 there, so the bottom rule starts at Y=213
                                    // and is inset 5 pixels on each side.
                                    s1 = new Point(rect.Left + 5, rect.Bottom -  43);
                                    s2 = new Point(rect.Right - 5, rect.Bottom - 43);
                                    {
                                        int j;
                                        for (j = 0; j < bottomRuleLineColors.Length; j++)
                                        {
                                            using (Pen pen = new Pen(bottomRuleLineColors[j]))
                                                g.DrawLine(pen, s1, s2);
                                            s1.Offset(0, 1);
                                            s2.Offset(0, 1);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Discards both cached bitmaps and rebuilds them at the current Width and Height. The
        /// active one comes from the normal background graphic and the inactive one from the
        /// defocused graphic; each resource image is disposed as soon as it has been drawn.
        /// </summary>
        protected void CreateBackgroundImage()
        {
            // Kill bitmaps
            if (null != _bitmapActive) _bitmapActive.Dispose();
            if (null != _bitmapInactive) _bitmapInactive.Dispose();
            _bitmapActive = null;
            _bitmapInactive = null;

            if (_bitmapActive == null)
            {
                _bitmapActive = new Bitmap(this.Width, this.Height, 
                    System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                using (Image imagePng = Resources.Background_graphic_629x738)
                    CreateBackgroundImage(_bitmapActive, imagePng);
            }

            if (_bitmapInactive == null)
            {
                _bitmapInactive = new Bitmap(this.Width, this.Height,
                    System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                using (Image imagePng = Resources.Background_graphic_defocused_629x738)
                    CreateBackgroundImage(_bitmapInactive, imagePng);
                
            }
        }

        /// <summary>
        /// Tell the window when it is activated. This will 
        /// switch which bitmap is drawn, which will draw an
        /// obvious visual cue that the window is inactive.
        /// </summary>
        protected bool _active;
        /// <summary>
        /// The setter repaints at once through Refresh, so OnPaintBackground switches to the
        /// matching bitmap immediately.
        /// </summary>
        protected bool Active
        {
            get { return _active; }
            set
            {
                _active = value;
                Refresh();
            }
        }

        /// <summary>
        /// Rebuilds lazily if either bitmap is missing, then draws the one chosen by Active.
        /// base.OnPaintBackground is not called, so no BackColor fill happens here.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (_bitmapActive == null || _bitmapInactive == null)
                // Rebuild bitmaps
                CreateBackgroundImage();

            GDI32Utilities.DrawImageUnscalled(e.Graphics,
                Active ? _bitmapActive : _bitmapInactive);
        }

        /// <summary>
        /// Don't allow derived dialog types to draw above
        /// us
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
        }

        /// <summary>
        /// Rebuild our cached bitmaps when the size changes
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            // The rebuild runs before base raises SizeChanged, so the bitmaps and Region already
            // match the new size when handlers run.
            CreateBackgroundImage();
            base.OnSizeChanged(e);
        }

        protected override void WndProc(ref Message message)
        {
            const int WM_NCHITTEST = 0x84;
            const int WM_NCLBUTTONDBLCLK = 0xA3;

            switch (message.Msg)
            {
                // base runs first to get the default hit-test result. Only HTCLIENT (1) is
                // rewritten: points in the top 35 client pixels become HTCAPTION (2), so dragging
                // there moves the borderless window.
                case WM_NCHITTEST:
                    base.WndProc(ref message);
                    // Only handle points that fall in the client area
                    if ((int)message.Result == 1)
                    {
                        // Casting each 16-bit word through short makes a low word of 0xFF38 give
                        // x=-200 rather than 65336.
                        long lparam = message.LParam.ToInt64();
                        // Extract LOWORD, signed (negative left of the primary monitor)
                        int x = (short)(lparam & 0xffff);
                        // Extract HIWORD, signed (negative above the primary monitor)
                        int y = (short)((lparam >> 16) & 0xffff);

                        Point clientPoint = PointToClient(new Point(x, y));

                        if (clientPoint.Y < 35)
                        {
                            //On caption bar, report it as caption to allow dragging
                            message.Result = new IntPtr(2);
                        }
                    }
                    break;
                // The message is not passed to base, so the default non-client double-click
                // handling never runs.
                case WM_NCLBUTTONDBLCLK:
                    // Suppress maximization of the window on double-click
                    break;
                default:
                    base.WndProc(ref message);
                    break;
            }
        }

        /// <summary>
        /// Wired to CaptionButtons in the designer. Close logs an entry and closes the form.
        /// Minimize also turns on ShowInTaskbar, which the designer leaves off, so the minimized
        /// window gets a taskbar button. Maximize toggles between Normal and Maximized.
        /// </summary>
        private void CaptionButtons_RaiseClickEvent(object sender, AppControlButtonsEventArgs e)
        {
            if (e.Button == AppControlButtonType.Close)
            {
                ApplicationLog.Instance.LogEvent("calling close");
                Close();
            }
            else if (e.Button == AppControlButtonType.Minimize)
            {
                this.WindowState = FormWindowState.Minimized;
                this.ShowInTaskbar = true;
            }
            else if (e.Button == AppControlButtonType.Maximize)
            {
                this.WindowState = (this.WindowState == FormWindowState.Normal) ?
                    FormWindowState.Maximized : FormWindowState.Normal;
            }
        }

        private void OnRaiseClickEvent(object sender, AppControlButtonsEventArgs e)
        {
            AppControlButtonType button = e.Button;
            if (button == AppControlButtonType.Close)
            {
                if (this.CancelButton != null)
                {
                    // If a CancelButton is specified, execute the same code 
                    // as if the CancelButton was clicked
                    this.CancelButton.PerformClick();
                }
                else
                {
                    // No CancelButton specified, Close() form
                    this.DialogResult = DialogResult.Cancel;
                }

                return;
            }
        }

        /// <summary>
        /// Wired to Activated and Deactivate in the designer; each handler flips Active, which
        /// repaints with the active or the defocused bitmap.
        /// </summary>
        private void OnActivated(object sender, EventArgs e)
        {
            Active = true;
        }
        private void OnDeactivated(object sender, EventArgs e)
        {
            Active = false;
        }

    }
}
