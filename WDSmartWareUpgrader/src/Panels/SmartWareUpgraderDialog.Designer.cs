using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using WD_SmartWare_Upgrader.Controls;

using WD_SmartWare_Upgrader.Utilities;
using WD_SmartWare_Upgrader.Properties;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace WD_SmartWare_Upgrader.Panels
{
    public partial class SmartWareUpgraderDialog
    {
        private IContainer components;
        public FlowLayoutPanel TitlePanel;
        public NotificationLabel Title;
        public NotificationLabel UpdatingTitle;
        public AppControlButtons CaptionButtons;
        public PrimaryButton LeftButton;
        public PrimaryButton RightButton;
        protected InfoButton btnInfo;
        protected Panel layerPanel;
        public System.Windows.Forms.FlowLayoutPanel updatingProgressTitlePanel;
        private WD_SmartWare_Upgrader.Controls.ProgressBar UpdatingProgressBar;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SmartWareUpgraderDialog));
            this.layerPanel = new System.Windows.Forms.Panel();
            this.CaptionButtons = new WD_SmartWare_Upgrader.Controls.AppControlButtons();
            this.Title = new WD_SmartWare_Upgrader.Controls.NotificationLabel();
            this.UpdatingTitle = new WD_SmartWare_Upgrader.Controls.NotificationLabel();
            this.LeftButton = new WD_SmartWare_Upgrader.Controls.PrimaryButton();
            this.RightButton = new WD_SmartWare_Upgrader.Controls.PrimaryButton();
            this.btnInfo = new WD_SmartWare_Upgrader.Controls.InfoButton();
            this.TitlePanel = new System.Windows.Forms.FlowLayoutPanel();
            this.updatingProgressTitlePanel = new System.Windows.Forms.FlowLayoutPanel();
            this.UpdatingProgressBar = new WD_SmartWare_Upgrader.Controls.ProgressBar();
            layerPanel.SuspendLayout();
            this.SuspendLayout();
            //
            // CaptionButtons
            //
            this.CaptionButtons.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.CaptionButtons.BackColor = System.Drawing.Color.Transparent;
            this.CaptionButtons.CloseButtonEnable = true;
            this.CaptionButtons.Location = new System.Drawing.Point(568, 6);
            this.CaptionButtons.Margin = new System.Windows.Forms.Padding(4);
            this.CaptionButtons.MaximizeButtonEnable = false;
            this.CaptionButtons.MinimizeButtonEnable = true;
            this.CaptionButtons.Name = "CaptionButtons";
            this.CaptionButtons.Size = new System.Drawing.Size(49, 15);
            this.CaptionButtons.TabIndex = 0;
            this.CaptionButtons.RaiseClickEvent += new System.EventHandler<AppControlButtonsEventArgs>(this.CaptionButtons_RaiseClickEvent);
            //
            // Title
            //
            this.Title.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.Title.AutoSize = true;
            this.Title.Location = new System.Drawing.Point(0, 0);
            this.Title.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.Title.Name = "lblTitle";
            this.Title.Size = new System.Drawing.Size(56, 16);
            this.Title.TabIndex = 1;
            this.Title.Text = "Title";
            //
            // UpdatingTitle
            //
            this.UpdatingTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.UpdatingTitle.AutoSize = true;
            this.UpdatingTitle.Location = new System.Drawing.Point(180, 0);
            this.UpdatingTitle.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.UpdatingTitle.Name = "lblTitle";
            this.UpdatingTitle.Size = new System.Drawing.Size(56, 16);
            this.UpdatingTitle.TabIndex = 1;
            this.UpdatingTitle.Text = "Title";
            //
            // LeftButton
            //
            this.LeftButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.LeftButton.AutoSize = true;
            this.LeftButton.DialogResult = System.Windows.Forms.DialogResult.No;
            this.LeftButton.Location = new System.Drawing.Point(23, 220);
            this.LeftButton.MinimumSize = new System.Drawing.Size(158, 32);
            this.LeftButton.Name = "LeftButton";
            this.LeftButton.Size = new System.Drawing.Size(158, 32);
            this.LeftButton.TabIndex = 30;
            this.LeftButton.Text = "Button 1";
            //
            // RightButton
            //
            this.RightButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.RightButton.AutoSize = true;
            this.RightButton.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.RightButton.Location = new System.Drawing.Point(444, 220);
            this.RightButton.MinimumSize = new System.Drawing.Size(158, 32);
            this.RightButton.Name = "RightButton";
            this.RightButton.Size = new System.Drawing.Size(158, 32);
            this.RightButton.TabIndex = 20;
            this.RightButton.Text = "Button 2";
            //
            // TitlePanel
            //
            this.TitlePanel.AutoSize = true;
            this.TitlePanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.TitlePanel.BackColor = System.Drawing.Color.Transparent;
            this.TitlePanel.Location = new System.Drawing.Point(20, 51);
            this.TitlePanel.Name = "TitlePanel";
            this.TitlePanel.Size = new System.Drawing.Size(250, 16);
            this.TitlePanel.Controls.Add(Title);
            this.TitlePanel.TabIndex = 19;
            //
            // UpdatingProgressBar
            //
            this.UpdatingProgressBar.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.UpdatingProgressBar.Interval = 50;
            this.UpdatingProgressBar.Location = new System.Drawing.Point(0, 0);
            this.UpdatingProgressBar.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.UpdatingProgressBar.Maximum = ((long)(100));
            this.UpdatingProgressBar.Minimum = ((long)(0));
            this.UpdatingProgressBar.Name = "backupProgress";
            this.UpdatingProgressBar.Size = new System.Drawing.Size(144, 11);
            this.UpdatingProgressBar.Stepping = ((short)(2));
            this.UpdatingProgressBar.Style = WD_SmartWare_Upgrader.Controls.ProgressBar.ProgressBarStyle.BarberPoll;
            this.UpdatingProgressBar.TabIndex = 29;
            this.UpdatingProgressBar.Value = ((long)(0));
            this.UpdatingProgressBar.Visible = true;
            //
            // updatingProgressTitlePanel
            //
            this.updatingProgressTitlePanel.AutoSize = true;
            this.updatingProgressTitlePanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.updatingProgressTitlePanel.BackColor = System.Drawing.Color.Transparent;
            this.updatingProgressTitlePanel.Location = new System.Drawing.Point(20, 51);
            this.updatingProgressTitlePanel.Name = "TitlePanel";
            this.updatingProgressTitlePanel.Size = new System.Drawing.Size(300, 16);
            this.updatingProgressTitlePanel.Controls.Add(UpdatingProgressBar);
            this.updatingProgressTitlePanel.Controls.Add(UpdatingTitle);
            this.updatingProgressTitlePanel.TabIndex = 19;
            this.updatingProgressTitlePanel.Visible = false;
            // 
            // layerPanel
            // 
            this.layerPanel.BackColor = System.Drawing.Color.Transparent;
            this.layerPanel.Location = new Point(20, 92);
            this.layerPanel.Name = "layerPanel";
            this.layerPanel.Size = new Size(585, 110);
            // 
            // btnInfo
            // 
            this.btnInfo.BorderColor = System.Drawing.Color.DarkBlue;
            this.btnInfo.FocusRectangleEnabled = true;
            this.btnInfo.ForeColor = System.Drawing.Color.White;
            this.btnInfo.Image = null;
            this.btnInfo.ImageBorderColor = System.Drawing.Color.Chocolate;
            this.btnInfo.ImageBorderEnabled = true;
            this.btnInfo.ImageDropShadow = false;
            this.btnInfo.ImageFocused = null;
            this.btnInfo.ImageInactive = null;
            this.btnInfo.ImageMouseOver = ((System.Drawing.Image)(resources.GetObject("btnInfo.ImageMouseOver")));
            this.btnInfo.ImageNormal = ((System.Drawing.Image)(resources.GetObject("btnInfo.ImageNormal")));
            this.btnInfo.ImagePressed = ((System.Drawing.Image)(resources.GetObject("btnInfo.ImagePressed")));
            this.btnInfo.InnerBorderColor = System.Drawing.Color.LightGray;
            this.btnInfo.InnerBorderColor_Focus = System.Drawing.Color.LightBlue;
            this.btnInfo.InnerBorderColor_MouseOver = System.Drawing.Color.Gold;
            this.btnInfo.Location = new System.Drawing.Point(578, 46);
            this.btnInfo.OffsetPressedContent = true;
            this.btnInfo.Padding = new System.Windows.Forms.Padding(4);
            this.btnInfo.StretchImage = false;
            this.btnInfo.TextDropShadow = true;
            this.btnInfo.Click += new System.EventHandler(this.OnInfo);
            // 
            // Dialog
            // 
            this.AcceptButton = this.RightButton;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.CancelButton = this.LeftButton;
            this.ClientSize = new System.Drawing.Size(625, 265);
            this.Controls.Add(this.CaptionButtons);
            this.Controls.Add(this.updatingProgressTitlePanel);
            this.Controls.Add(this.TitlePanel);
            this.Controls.Add(this.LeftButton);
            this.Controls.Add(this.RightButton);
            this.Controls.Add(this.btnInfo);
            this.Controls.Add(this.layerPanel);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(625, 734);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(625, 265);
            this.Name = "SmartWareDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "DALMEVIA Software Updater";
            this.Deactivate += new System.EventHandler(this.OnDeactivated);
            this.Activated += new System.EventHandler(this.OnActivated);
            layerPanel.ResumeLayout(false);
            layerPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }


        #endregion
    }
}
