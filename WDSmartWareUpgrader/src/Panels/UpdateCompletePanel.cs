/*
 * Table panel showing a completion message: the MSI package version, as Major.Minor.Build, fills
 * the localized complete string, followed by a blank line and the restart prompt.
 */
using System;
using System.Windows.Forms;

using WD_SmartWare_Upgrader.Utilities;

namespace WD_SmartWare_Upgrader.Panels
{
    public partial class UpdateCompletePanel : TableLayoutPanel
    {
        public UpdateCompletePanel()
        {
            InitializeComponent();
            Version version = Msi.GetPackageVersion();

            lblVersion.Text = string.Format("{0}\r\n\r\n{1}",
                string.Format(LocaleMgr.LookupStringResource("UPDATE_LABEL_WDSMARTWAREUPDATECOMPLETE"), 
                string.Format("{0}.{1}.{2}",
                version.Major, version.Minor, version.Build)),
                LocaleMgr.LookupStringResource("UPDATE_LABEL_RESTART"));
        }

        /// <summary>
        /// Replaces the entire text, version line included.
        /// </summary>
        public string Message
        {
            set
            {
                lblVersion.Text = value;
            }
        }
    }
}
