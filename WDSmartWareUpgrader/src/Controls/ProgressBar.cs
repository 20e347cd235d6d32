using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace WD_SmartWare_Upgrader.Controls
{
    /// <summary>
    /// A progress bar whose BarberPoll style shows diagonal stripes that its own timer moves by
    /// Stepping pixels every Interval milliseconds while it is visible.
    /// </summary>
    public class ProgressBar : Control
    {
        #region ProgressBarStyle

        public enum ProgressBarStyle
        {
            Continuous,
            BarberPoll
        }

        #endregion ProgressBarStyle

        #region Constructors

        public ProgressBar()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            _stepping = 1;
            _timer.Interval = 50;
            _timer.Tick += OnTick;
        }

        #endregion Constructors

        #region Properties

        public ProgressBarStyle Style
        {
            get
            {
                return _style;
            }
            set
            {
                _style = value;
                UpdateTimer();
                Invalidate();
            }
        }

        [DefaultValue(50)]
        public int Interval
        {
            get
            {
                return _timer.Interval;
            }
            set
            {
                _timer.Interval = value;
            }
        }

        public long Maximum
        {
            get
            {
                return _maximum;
            }
            set
            {
                _maximum = value;
            }
        }

        public long Minimum
        {
            get
            {
                return _minimum;
            }
            set
            {
                _minimum = value;
            }
        }

        public long Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }

        public short Stepping
        {
            get
            {
                return _stepping;
            }
            set
            {
                _stepping = value;
            }
        }

        #endregion Properties

        #region Methods

        private void UpdateTimer()
        {
            _timer.Enabled = ProgressBarStyle.BarberPoll == _style && Visible && IsHandleCreated;
        }

        private void OnTick(object sender, EventArgs e)
        {
            _offset = (_offset + _stepping) % (2 * StripeWidth);
            Invalidate();
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            UpdateTimer();
            base.OnVisibleChanged(e);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            UpdateTimer();
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            _timer.Enabled = false;
            base.OnHandleDestroyed(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Rectangle bounds = new Rectangle(0, 0, Width - 1, Height - 1);
            using (Brush back = new SolidBrush(Color.FromArgb(230, 231, 232)))
                g.FillRectangle(back, bounds);
            if (ProgressBarStyle.BarberPoll == _style)
            {
                g.SetClip(bounds);
                using (Brush stripe = new SolidBrush(Color.FromArgb(0, 114, 188)))
                {
                    for (int x = -2 * StripeWidth - Height + _offset; x < Width; x += 2 * StripeWidth)
                    {
                        Point[] band = { new Point(x, Height), new Point(x + StripeWidth, Height), new Point(x + StripeWidth + Height, 0), new Point(x + Height, 0) };
                        g.FillPolygon(stripe, band);
                    }
                }
                g.ResetClip();
            }
            using (Pen border = new Pen(Color.FromArgb(128, 130, 133)))
                g.DrawRectangle(border, bounds);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _timer.Dispose();
            base.Dispose(disposing);
        }

        #endregion Methods

        #region Attributes

        private const int StripeWidth = 8;
        private readonly Timer _timer = new Timer();
        private ProgressBarStyle _style = ProgressBarStyle.Continuous;
        private long _maximum = 100;
        private long _minimum;
        private long _value;
        private short _stepping;
        private int _offset;

        #endregion Attributes
    }
}
