using System;
using System.Drawing;
using System.Windows.Forms;

namespace WD_SmartWare_Upgrader
{
    /// <summary>
    /// The help window: a topic heading and its contents. While it is open it is
    /// Program.InfoWindow, so the dialogs bring it forward instead of opening another.
    /// </summary>
    public class InfoWindow : Form
    {
        private readonly Label _heading;
        private readonly Label _contents;

        public InfoWindow(Form owner)
            : this(owner, String.Empty)
        {
        }

        public InfoWindow(Form owner, string topicHeading)
        {
            Owner = owner;
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(380, 140);
            ShowInTaskbar = false;

            _contents = new Label();
            _contents.Dock = DockStyle.Fill;
            _contents.Padding = new Padding(10);
            _heading = new Label();
            _heading.Dock = DockStyle.Top;
            _heading.Height = 32;
            _heading.Padding = new Padding(10, 10, 10, 0);
            _heading.Font = new Font(Font, FontStyle.Bold);
            Controls.Add(_contents);
            Controls.Add(_heading);

            TopicHeading = topicHeading;
            Program.InfoWindow = this;
            FormClosed += (sender, e) => Program.InfoWindow = null;
        }

        public string TopicHeading
        {
            get { return _heading.Text; }
            set
            {
                _heading.Text = value;
                Text = value;
            }
        }

        public string TopicContents
        {
            get { return _contents.Text; }
            set { _contents.Text = value; }
        }
    }
}
