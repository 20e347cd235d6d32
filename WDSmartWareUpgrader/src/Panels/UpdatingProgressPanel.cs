/*
 * Shows a transparent two-row panel with a localized "updating software" message and a product
 * label carrying the installer package's version. The constructor builds the labels first, then
 * replaces their placeholder designer text.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WD_SmartWare_Upgrader.Controls;
using WD_SmartWare_Upgrader.Utilities;

namespace WD_SmartWare_Upgrader.Panels
{
    public class UpdatingProgressPanel : TableLayoutPanel
    {
        private System.ComponentModel.IContainer components = null;
        private WD_SmartWare_Upgrader.Controls.BodyTextLabel lblVersion;
        private WD_SmartWare_Upgrader.Controls.BodyTextLabel lblUpdatingSoftware;

        public UpdatingProgressPanel()
        {
            // Must run first, because both labels stay null until created here.
            InitializeComponent();

            lblUpdatingSoftware.Text = LocaleMgr.LookupStringResource("UPDATE_LABEL_UPDATEWDSOFTWARE");

            System.Version ver = Utilities.Msi.GetPackageVersion();
            lblVersion.Text = LocaleMgr.LookupStringResource("GENERIC_LABEL_WDSMARTWARE") + " " + String.Format("{0}.{1}.{2}", ver.Major, ver.Minor, ver.Build);
        }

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
            // Runs whether or not components existed, so base cleanup still happens.
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpdatingProgressPanel));
            this.lblVersion = new WD_SmartWare_Upgrader.Controls.BodyTextLabel();
            this.lblUpdatingSoftware = new WD_SmartWare_Upgrader.Controls.BodyTextLabel();
            this.SuspendLayout();
            // 
            // lblVersion
            // 
            this.lblVersion.AutoSize = true;
            this.lblVersion.Location = new System.Drawing.Point(5, 0);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Text = "Version: 0.15";
            // 
            // lblUpdatingSoftware
            // 
            this.lblUpdatingSoftware.AutoSize = true;
            this.lblUpdatingSoftware.Location = new System.Drawing.Point(5, 60);
            this.lblUpdatingSoftware.Name = "lblUpdatingSoftware";
            this.lblUpdatingSoftware.Text = "Copyright (C) 2009 Northwind Storage";
            // 
            // UpdatingProgressPanel
            // 
            this.BackColor = System.Drawing.Color.Transparent;
            this.Location = new System.Drawing.Point(0, 0);
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.RowCount = 2;
            this.ColumnCount = 1;
            this.Controls.Add(this.lblUpdatingSoftware);
            this.Controls.Add(this.lblVersion);
            this.Name = "UpdatingProgressPanel";
            this.Text = "UpdatingProgressPanel";
            this.Controls.SetChildIndex(this.lblVersion, 0);
            this.Controls.SetChildIndex(this.lblUpdatingSoftware, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
