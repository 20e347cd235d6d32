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
        private BtnState _state = BtnState.Normal;

        public BitmapButton()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.SupportsTransparentBackColor, true);
        }

        [DefaultValue(false)] public bool FocusRectangleEnabled { get; set; }
        [DefaultValue(false)] public bool ImageDropShadow { get; set; }
        [DefaultValue(false)] public bool OffsetPressedContent { get; set; }
        [DefaultValue(false)] public bool StretchImage { get; set; }
        [DefaultValue(false)] public bool ImageBorderEnabled { get; set; }
        [DefaultValue(false)] public bool TextDropShadow { get; set; }

        public Image ImageFocused { get; set; }
        public Image ImageInactive { get; set; }
        public Image ImageMouseOver { get; set; }
        public Image ImageNormal { get; set; }
        public Image ImagePressed { get; set; }

        public Color BorderColor { get; set; }
        public Color ImageBorderColor { get; set; }
        public Color InnerBorderColor { get; set; }
        public Color InnerBorderColor_Focus { get; set; }
        public Color InnerBorderColor_MouseOver { get; set; }

        protected void SetState(BtnState state)
        {
            if (_state != state)
            {
                _state = state;
                Invalidate();
            }
        }

        protected override void OnMouseEnter(EventArgs e) { SetState(BtnState.MouseOver); base.OnMouseEnter(e); }
        protected override void OnMouseLeave(EventArgs e) { SetState(BtnState.Normal); base.OnMouseLeave(e); }
        protected override void OnMouseDown(MouseEventArgs e) { SetState(BtnState.Pushed); base.OnMouseDown(e); }
        protected override void OnMouseUp(MouseEventArgs e) { SetState(ClientRectangle.Contains(e.Location) ? BtnState.MouseOver : BtnState.Normal); base.OnMouseUp(e); }
        protected override void OnEnabledChanged(EventArgs e) { SetState(Enabled ? BtnState.Normal : BtnState.Inactive); base.OnEnabledChanged(e); }

        /// <summary>
        /// The image for the current state; a state without its own image shows the normal one.
        /// </summary>
        protected Image CurrentImage
        {
            get
            {
                Image image = null;
                if (!Enabled)
                    image = ImageInactive;
                else if (BtnState.Pushed == _state)
                    image = ImagePressed;
                else if (BtnState.MouseOver == _state)
                    image = ImageMouseOver;
                else if (Focused)
                    image = ImageFocused;
                return image ?? ImageNormal ?? Image;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Rectangle bounds = new Rectangle(0, 0, Width - 1, Height - 1);
            OnPaintBackground(e);

            Point offset = (OffsetPressedContent && BtnState.Pushed == _state) ? new Point(1, 1) : Point.Empty;
            Image image = CurrentImage;
            if (null != image)
            {
                Rectangle target = StretchImage ? Rectangle.Inflate(bounds, -Padding.Left, -Padding.Top)
                    : new Rectangle((Width - image.Width) / 2, (Height - image.Height) / 2, image.Width, image.Height);
                target.Offset(offset);
                if (ImageDropShadow)
                {
                    using (Brush shadow = new SolidBrush(Color.FromArgb(64, Color.Black)))
                        g.FillRectangle(shadow, target.X + 2, target.Y + 2, target.Width, target.Height);
                }
                g.DrawImage(image, target);
                if (ImageBorderEnabled)
                {
                    using (Pen pen = new Pen(ImageBorderColor))
                        g.DrawRectangle(pen, target.X, target.Y, target.Width - 1, target.Height - 1);
                }
            }

            if (!String.IsNullOrEmpty(Text))
            {
                Rectangle textBounds = bounds;
                textBounds.Offset(offset);
                if (TextDropShadow)
                {
                    Rectangle shadowBounds = textBounds;
                    shadowBounds.Offset(1, 1);
                    TextRenderer.DrawText(g, Text, Font, shadowBounds, Color.Black, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                }
                TextRenderer.DrawText(g, Text, Font, textBounds, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }

            Color inner = (BtnState.MouseOver == _state) ? InnerBorderColor_MouseOver : (Focused ? InnerBorderColor_Focus : InnerBorderColor);
            if (!inner.IsEmpty)
            {
                using (Pen pen = new Pen(inner))
                    g.DrawRectangle(pen, Rectangle.Inflate(bounds, -1, -1));
            }
            if (!BorderColor.IsEmpty)
            {
                using (Pen pen = new Pen(BorderColor))
                    g.DrawRectangle(pen, bounds);
            }
            if (FocusRectangleEnabled && Focused)
                ControlPaint.DrawFocusRectangle(g, Rectangle.Inflate(bounds, -2, -2));
        }
    }
}
