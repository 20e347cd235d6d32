/*
 * Table panel whose labels are filled at construction: one with the localized updating text, the
 * other with the localized product name and the MSI package version as Major.Minor.Build, revision
 * dropped.
 */
using System;
using System.Windows.Forms;

using WD_SmartWare_Upgrader.Utilities;
using WD_SmartWare_Upgrader.Properties;

namespace WD_SmartWare_Upgrader.Panels
{
    public partial class UpdatingPanel : TableLayoutPanel
    {
        public UpdatingPanel()
        {
            InitializeComponent();

            lblUpdatingSoftware.Text = LocaleMgr.LookupStringResource("UPDATE_LABEL_UPDATEWDSOFTWARE");

            Version version = Msi.GetPackageVersion();

            lblVersion.Text = LocaleMgr.LookupStringResource("GENERIC_LABEL_WDSMARTWARE") + " " +
                string.Format("{0}.{1}.{2}",
                version.Major, version.Minor, version.Build);
        }
    }
}
