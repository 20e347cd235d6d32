using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace WD_SmartWare_Upgrader.Controls
{
    /// <summary>
    /// A button drawn from one image per state (normal, mouse over, pressed, focused, inactive),
    /// with optional image and inner borders, drop shadows and a focus rectangle.
    /// </summary>
    public class BitmapButton : Button
    {
        #region Constructors

        public BitmapButton()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.SupportsTransparentBackColor, true);
        }

        #endregion Constructors

        #region Properties

        [DefaultValue(false)]
        public bool FocusRectangleEnabled
        {
            get
            {
                return _focusRectangleEnabled;
            }
            set
            {
                _focusRectangleEnabled = value;
            }
        }

        [DefaultValue(false)]
        public bool ImageDropShadow
        {
            get
            {
                return _imageDropShadow;
            }
            set
            {
                _imageDropShadow = value;
            }
        }

        [DefaultValue(false)]
        public bool OffsetPressedContent
        {
            get
            {
                return _offsetPressedContent;
            }
            set
            {
                _offsetPressedContent = value;
            }
        }

        [DefaultValue(false)]
        public bool StretchImage
        {
            get
            {
                return _stretchImage;
            }
            set
            {
                _stretchImage = value;
            }
        }

        [DefaultValue(false)]
        public bool ImageBorderEnabled
        {
            get
            {
                return _imageBorderEnabled;
            }
            set
            {
                _imageBorderEnabled = value;
            }
        }

        [DefaultValue(false)]
        public bool TextDropShadow
        {
            get
            {
                return _textDropShadow;
            }
            set
            {
                _textDropShadow = value;
            }
        }

        public Image ImageFocused
        {
            get
            {
                return _imageFocused;
            }
            set
            {
                _imageFocused = value;
            }
        }

        public Image ImageInactive
        {
            get
            {
                return _imageInactive;
            }
            set
            {
                _imageInactive = value;
            }
        }

        public Image ImageMouseOver
        {
            get
            {
                return _imageMouseOver;
            }
            set
            {
                _imageMouseOver = value;
            }
        }

        public Image ImageNormal
        {
            get
            {
                return _imageNormal;
            }
            set
            {
                _imageNormal = value;
            }
        }

        public Image ImagePressed
        {
            get
            {
                return _imagePressed;
            }
            set
            {
                _imagePressed = value;
            }
        }

        public Color BorderColor
        {
            get
            {
                return _borderColor;
            }
            set
            {
                _borderColor = value;
            }
        }

        public Color ImageBorderColor
        {
            get
            {
                return _imageBorderColor;
            }
            set
            {
                _imageBorderColor = value;
            }
        }

        public Color InnerBorderColor
        {
            get
            {
                return _innerBorderColor;
            }
            set
            {
                _innerBorderColor = value;
            }
        }

        public Color InnerBorderColor_Focus
        {
            get
            {
                return _innerBorderColor_Focus;
            }
            set
            {
                _innerBorderColor_Focus = value;
            }
        }

        public Color InnerBorderColor_MouseOver
        {
            get
            {
                return _innerBorderColor_MouseOver;
            }
            set
            {
                _innerBorderColor_MouseOver = value;
            }
        }

        /// <summary>
        /// The image for the current state; a state without its own image shows the normal one.
        /// </summary>
        protected Image CurrentImage
        {
            get
            {
                Image image = null;
                if (!Enabled)
                    image = _imageInactive;
                else if (BtnState.Pushed == _state)
                    image = _imagePressed;
                else if (BtnState.MouseOver == _state)
                    image = _imageMouseOver;
                else if (Focused)
                    image = _imageFocused;
                return image ?? _imageNormal ?? Image;
            }
        }

        #endregion Properties

        #region Methods

        protected void SetState(BtnState state)
        {
            if (_state != state)
            {
                _state = state;
                Invalidate();
            }
        }

        #region EventHandlers

        protected override void OnMouseEnter(EventArgs e)
        {
            SetState(BtnState.MouseOver);
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            SetState(BtnState.Normal);
            base.OnMouseLeave(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            SetState(BtnState.Pushed);
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            SetState(ClientRectangle.Contains(e.Location) ? BtnState.MouseOver : BtnState.Normal);
            base.OnMouseUp(e);
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            SetState(Enabled ? BtnState.Normal : BtnState.Inactive);
            base.OnEnabledChanged(e);
        }

        #endregion EventHandlers

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Rectangle bounds = new Rectangle(0, 0, Width - 1, Height - 1);
            OnPaintBackground(e);

            Point offset = (_offsetPressedContent && BtnState.Pushed == _state) ? new Point(1, 1) : Point.Empty;
            Image image = CurrentImage;
            if (null != image)
            {
                Rectangle target = _stretchImage ? Rectangle.Inflate(bounds, -Padding.Left, -Padding.Top)
                    : new Rectangle((Width - image.Width) / 2, (Height - image.Height) / 2, image.Width, image.Height);
                target.Offset(offset);
                if (_imageDropShadow)
                {
                    using (Brush shadow = new SolidBrush(Color.FromArgb(64, Color.Black)))
                        g.FillRectangle(shadow, target.X + 2, target.Y + 2, target.Width, target.Height);
                }
                g.DrawImage(image, target);
                if (_imageBorderEnabled)
                {
                    using (Pen pen = new Pen(_imageBorderColor))
                        g.DrawRectangle(pen, target.X, target.Y, target.Width - 1, target.Height - 1);
                }
            }

            if (!String.IsNullOrEmpty(Text))
            {
                Rectangle textBounds = bounds;
                textBounds.Offset(offset);
                if (_textDropShadow)
                {
                    Rectangle shadowBounds = textBounds;
                    shadowBounds.Offset(1, 1);
                    TextRenderer.DrawText(g, Text, Font, shadowBounds, Color.Black, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                }
                TextRenderer.DrawText(g, Text, Font, textBounds, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }

            Color inner = (BtnState.MouseOver == _state) ? _innerBorderColor_MouseOver : (Focused ? _innerBorderColor_Focus : _innerBorderColor);
            if (!inner.IsEmpty)
            {
                using (Pen pen = new Pen(inner))
                    g.DrawRectangle(pen, Rectangle.Inflate(bounds, -1, -1));
            }
            if (!_borderColor.IsEmpty)
            {
                using (Pen pen = new Pen(_borderColor))
                    g.DrawRectangle(pen, bounds);
            }
            if (_focusRectangleEnabled && Focused)
                ControlPaint.DrawFocusRectangle(g, Rectangle.Inflate(bounds, -2, -2));
        }

        #endregion Methods

        #region Attributes

        private BtnState _state = BtnState.Normal;
        private bool _focusRectangleEnabled;
        private bool _imageDropShadow;
        private bool _offsetPressedContent;
        private bool _stretchImage;
        private bool _imageBorderEnabled;
        private bool _textDropShadow;
        private Image _imageFocused;
        private Image _imageInactive;
        private Image _imageMouseOver;
        private Image _imageNormal;
        private Image _imagePressed;
        private Color _borderColor;
        private Color _imageBorderColor;
        private Color _innerBorderColor;
        private Color _innerBorderColor_Focus;
        private Color _innerBorderColor_MouseOver;

        #endregion Attributes
    }
}
