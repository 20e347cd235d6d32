using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WD_SmartWare_Upgrader.Controls;

namespace WD_SmartWare_Upgrader.Panels
{
    partial class UpdateCompletePanel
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
            this.lblVersion = new BodyTextLabel();
            this.lblUpdatingSoftware = new BodyTextLabel();
            this.SuspendLayout();

            // lblVersion
            this.lblVersion.AutoSize = true;
            this.lblVersion.Location = new System.Drawing.Point(3, 0);
            this.lblVersion.MaximumSize = new System.Drawing.Size(585, 0);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(78, 15);
            this.lblVersion.TabIndex = 0;
            this.lblVersion.Text = "Version: 0.15";
            
            this.lblUpdatingSoftware.AutoSize = true;
            this.lblUpdatingSoftware.Location = new System.Drawing.Point(177, 114);
            this.lblUpdatingSoftware.Name = "lblUpdatingSoftware";
            this.lblUpdatingSoftware.Size = new System.Drawing.Size(100, 23);
            this.lblUpdatingSoftware.TabIndex = 0;
            this.lblUpdatingSoftware.Text = "Copyright (C) 2009 Example Corp";
            
            this.ColumnCount = 1;
            this.Controls.Add(this.lblVersion);
            this.RowCount = 1;
            this.Text = "UpdateCompletePanel";
            
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
