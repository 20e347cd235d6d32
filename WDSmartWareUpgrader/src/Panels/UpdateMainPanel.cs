/*
 * Flow panel whose single label receives the localized software overview string at construction.
 */
using System.Windows.Forms;

using WD_SmartWare_Upgrader.Utilities;
using WD_SmartWare_Upgrader.Properties;

namespace WD_SmartWare_Upgrader.Panels
{
    public partial class UpdateMainPanel : FlowLayoutPanel
    {
        public UpdateMainPanel()
        {
            InitializeComponent();

            lblBlurb.Text = LocaleMgr.LookupStringResource("UPDATE_LABEL_SOFTWAREOVERVIEW");
        }
    }
}
