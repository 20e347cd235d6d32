using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using WD_SmartWare_Upgrader.Controls;

namespace WD_SmartWare_Upgrader.Panels
{
    partial class UpdatingPanel
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private BodyTextLabel lblVersion;
        private BodyTextLabel lblUpdatingSoftware;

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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(UpdatingPanel));
            this.lblVersion = new BodyTextLabel();
            this.lblUpdatingSoftware = new BodyTextLabel();
            this.SuspendLayout();
            // 
            // lblVersion
            // 
            this.lblVersion.AutoSize = true;
            this.lblVersion.Location = new System.Drawing.Point(177, 92);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(79, 15);
            this.lblVersion.Text = "Version: 0.15";

            // 
            // lblUpdatingSoftware
            // 
            this.lblUpdatingSoftware.AutoSize = true;
            this.lblUpdatingSoftware.Location = new System.Drawing.Point(177, 114);
            this.lblUpdatingSoftware.Name = "lblUpdatingSoftware";
            this.lblUpdatingSoftware.Size = new System.Drawing.Size(197, 15);
            this.lblUpdatingSoftware.Text = "Copyright (C) 2009 Example Corp";

            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "UpdatingPanel";
            this.Size = new System.Drawing.Size(250, 105);
            this.Controls.Add(this.lblUpdatingSoftware);
            this.Controls.Add(this.lblVersion);
            this.Name = "UpdatingPanel";
            this.Text = "AboutDlg";
            this.Controls.SetChildIndex(this.lblVersion, 0);
            this.Controls.SetChildIndex(this.lblUpdatingSoftware, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
