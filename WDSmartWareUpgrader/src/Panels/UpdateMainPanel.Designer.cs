using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using WD_SmartWare_Upgrader.Controls;

namespace WD_SmartWare_Upgrader.Panels
{
    partial class UpdateMainPanel
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private BodyTextLabel lblBlurb;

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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(UpdateMainPanel));
            this.lblBlurb = new BodyTextLabel();
            this.SuspendLayout();

            this.lblBlurb.AutoSize = true;
            this.lblBlurb.Location = new System.Drawing.Point(177, 114);
            this.lblBlurb.Name = "lblBlurb";
            this.lblBlurb.Size = new System.Drawing.Size(100, 15);
            this.lblBlurb.Text = "Copyright (C) 2012 Example Corp";


            // 
            // UpdateMainPanel
            // 
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "UpdateMainPanel";
            this.Size = new System.Drawing.Size(600, 200);
            
            // Finalize
            this.Controls.Add(lblBlurb);
            
            this.Name = "UpdateMainPanel";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
