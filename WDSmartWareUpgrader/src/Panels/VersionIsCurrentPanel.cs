/*
 * Shows the "no update needed" screen: a warning picture and a body label are built by
 * InitializeComponent, then the label's text is replaced by a localized message that includes the
 * installed version.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

using WD_SmartWare_Upgrader.Utilities;
using WD_SmartWare_Upgrader.Controls;

namespace WD_SmartWare_Upgrader.Panels
{
    public class VersionIsCurrentPanel : FlowLayoutPanel
    {
        #region Init and Cleanup
        public VersionIsCurrentPanel()
        {
            // Must run first, since it creates the label that the next line writes to.
            InitializeComponent();

            System.Version v = Msi.GetInstalledVersion();
            lblSoftwareNotInstalled.Text = LocaleMgr.LookupStringResource("UPDATE_LABEL_SOFTWAREUPDATENOTREQUIREDDESCRIPTION", (System.Version)null != v ? System.String.Format("{0}.{1}.{2}", v.Major, v.Minor, v.Build) : System.String.Empty);
         }
        #endregion Init and Cleanup

        #region Protected Methods and Overrides
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion Protected Methods and Overrides

        #region Designer
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.PictureBox leftSidePictureWarning;
        private Controls.BodyTextLabel lblSoftwareNotInstalled;


        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpdateCompletePanel));
            this.lblSoftwareNotInstalled = new Controls.BodyTextLabel();
            this.leftSidePictureWarning = new System.Windows.Forms.PictureBox();
            this.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.leftSidePictureWarning)).BeginInit();
            //
            // lblSoftwareNotInstalled
            //
            this.lblSoftwareNotInstalled.AutoSize = true;
            this.lblSoftwareNotInstalled.Location = new System.Drawing.Point(115 + 25, 87 + 27);
            this.lblSoftwareNotInstalled.Name = "lblUpdatingSoftware";
            this.lblSoftwareNotInstalled.Text = "Copyright (C) 2009 ObsaVio";
            //
            // leftSidePictureWarning
            //
            this.leftSidePictureWarning.Image = WD_SmartWare_Upgrader.Properties.Resources.warning;
            this.leftSidePictureWarning.Location = new System.Drawing.Point(20, 0);
            this.leftSidePictureWarning.Name = "leftSidePictureWarning";
            this.leftSidePictureWarning.Visible = true;
            //
            // VersionIsCurrentPanel
            //
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "UpdatingPanel";
            this.Controls.Add(this.leftSidePictureWarning);
            this.Controls.Add(this.lblSoftwareNotInstalled);
            this.Name = "VersionIsCurrentPanel";
            this.Text = "VersionIsCurrentPanel";
            this.ResumeLayout(false);
            this.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.leftSidePictureWarning)).EndInit();
        }
        #endregion Designer
    }
}
