using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

using WD_SmartWare_Upgrader.Controls;
using WD_SmartWare_Upgrader.Utilities;

namespace WD_SmartWare_Upgrader.Panels
{
    /// <summary>
    /// BorderlessForm
    /// </summary>
    public partial class BorderlessForm : Form
    {
        #region[ Fields ]
        private string _title;
        private Font _font;
        #endregion

        #region[ Constructor ]
        public BorderlessForm()
        {
            InitializeComponent();

            // The title font comes from FontMgr under FontTitleBar and is not exposed for
            // change.
            _font = FontMgr.RetrieveFont(FontMgr.FontTitleBar);
        }
        #endregion

        #region[ Properties ]

        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                // Repaints so the new title shows.
                this.Invalidate();
            }
        }
        
        #endregion

        #region[ Overrides ]
        /// <summary>
        /// Set ellipse region
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // The rounded Region is rebuilt on each size change so the clipped shape tracks the
            // new size.
            this.SetEllipseRegion();
        }

        protected virtual void SetEllipseRegion()
        {
            using (GraphicsPath path = GraphicsUtilities.GetRoundPath(this.ClientRectangle, 10))
            {
                // rounded corner; the region it replaces is released
                Region previous = this.Region;
                this.Region = new Region(path);
                if (null != previous) previous.Dispose();
            }

        }

        protected override void OnPaintBackground(PaintEventArgs peArgs)
        {
            var graphics = peArgs.Graphics;
            // The title is centred in the top 46 pixels across the full width.
            var heading = new Rectangle(0, 0, this.ClientRectangle.Width, 46);

            base.OnPaintBackground(peArgs);

            graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            using (StringFormat stringFmt = new StringFormat())
            {
                stringFmt.Alignment = StringAlignment.Center;
                stringFmt.LineAlignment = StringAlignment.Center;

                using (Brush whiteBrush = new SolidBrush(Color.White))
                {
                    graphics.DrawString(_title, _font, whiteBrush, heading, stringFmt);
                }
            }

            // The border uses the same path and radius as the window Region, drawn last so it lies
            // over the title band.
            using (Pen borderPen = new Pen(Brushes.LightGray, 4))
            using (GraphicsPath borderPath = GraphicsUtilities.GetRoundPath(this.ClientRectangle, 10))
            {
                graphics.DrawPath(borderPen, borderPath);
            }

        }

        /// <summary>
        /// Height of the draggable strip from the top edge, 40 pixels, while the title is centred
        /// in a 46-pixel band; subclasses may override it.
        /// </summary>
        protected virtual int CaptionHeight { get { return 40; } }

        #endregion

        protected virtual void DisplayInfoWindow(Form parentForm, string topicHeading, string topicContents)
        {
            // An open info window is reused and raised with its topic replaced; otherwise a new
            // one is created with the main form.
            InfoWindow infoWindow = Program.InfoWindow as InfoWindow;

            if (infoWindow == null)
            {
                infoWindow = new InfoWindow(Program.MainForm);
            }
            else
            {
                infoWindow.BringToFront();
            }

            infoWindow.TopicHeading = topicHeading;
            infoWindow.TopicContents = topicContents;

            infoWindow.Show();
        }

        protected override void WndProc(ref Message message)
        {
            switch (message.Msg)
            {
                case 0x84:  // WM_NCHITTEST
                    base.WndProc(ref message);
                    // 1 is HTCLIENT, so only hits the default handler placed in the client area
                    // are changed, and border resize hits are left alone. Answering 2 (HTCAPTION)
                    // lets Windows drag the window by this strip.
                    if ((int)message.Result == 1)
                    {
                        // The cursor position comes in screen coordinates, with X in the low word
                        // and Y in the high word of LParam, each signed (left of or above the
                        // primary monitor they are negative).
                        long lParam = message.LParam.ToInt64();
                        int pointX = (short)(lParam & 0xFFFF);
                        int pointY = (short)((lParam >> 16) & 0xFFFF);
                        Point point = PointToClient(new Point(pointX, pointY));

                        // within the caption?
                        if (point.Y < CaptionHeight)
                        {
                            // while inside the caption area, pretend we're on the caption
                            message.Result = (IntPtr)2;

                            return;
                        }
                    }
                    break;
                case 0xA3:  // WM_NCLBUTTONDBLCLK
                    // filter double-clicks on the border (WS_SIZEBOX) so we don't maximize the window 
                    return;
                default:
                    base.WndProc(ref message);
                    break;
            }
        }
    }
}
