using System;
using System.Threading;
using System.Windows.Forms;

using WD_SmartWare_Upgrader.Utilities;

namespace WD_SmartWare_Upgrader.Panels
{
    /// <summary>
    /// The upgrader's wizard. It opens on the update panel when the package beside the program
    /// is newer than the installed version, otherwise on the version-is-current panel. Accepting
    /// the update runs the installer off the UI thread behind the progress panel, then shows the
    /// complete panel; the other button, or the caption's close button, closes the dialog.
    /// </summary>
    public class UpgraderDlg : SmartWareUpgraderDialog
    {
        private UpgraderPanel _panel;

        /// <summary>
        /// The program needs the .NET Framework 4 and a screen for its window.
        /// </summary>
        public static bool HasMinimumSystemRequirements()
        {
            return Environment.Version.Major >= 4 && SystemInformation.MonitorCount > 0;
        }

        public UpgraderDlg()
        {
            Text = LocaleMgr.LookupStringResource("UPDATE_LABEL_SMARTWARE");
            Title.Text = LocaleMgr.LookupStringResource("GENERIC_LABEL_WDSMARTWARE");
            UpdatingTitle.Text = LocaleMgr.LookupStringResource("UPDATE_LABEL_UPDATEWDSOFTWARE");
            HelpTopic = LocaleMgr.LookupStringResource("UPDATE_LABEL_SMARTWARE");
            HelpURL = Properties.Settings.Default.Url_Services;

            LeftButton.Click += OnLeftButton;
            RightButton.Click += OnRightButton;

            // No package version means there is nothing to update to.
            Version installed = Msi.GetInstalledVersion();
            Version package = Msi.GetPackageVersion();
            bool current = null == package || (null != installed && installed >= package);
            ShowPanel(current ? UpgraderPanel.VersionCurrent : UpgraderPanel.MainUpdater);
        }

        protected void ShowPanel(UpgraderPanel panel)
        {
            Control content;
            _panel = panel;
            ApplicationLog.Instance.LogEvent("Showing panel " + panel);
            TitlePanel.Visible = UpgraderPanel.UpdatingProgress != panel;
            updatingProgressTitlePanel.Visible = UpgraderPanel.UpdatingProgress == panel;
            LeftButton.Visible = true;
            RightButton.Visible = true;
            LeftButton.Enabled = true;
            RightButton.Enabled = true;
            switch (panel)
            {
                case UpgraderPanel.MainUpdater:
                    content = new UpdateMainPanel();
                    LeftButton.Text = LocaleMgr.LookupStringResource("GENERIC_BUTTON_CANCEL");
                    RightButton.Text = LocaleMgr.LookupStringResource("UPDATE_BUTTON_UPDATE");
                    break;
                case UpgraderPanel.UpdatingProgress:
                    content = new UpdatingProgressPanel();
                    LeftButton.Enabled = false;
                    RightButton.Enabled = false;
                    break;
                case UpgraderPanel.UpdateComplete:
                    UpdateCompletePanel complete = new UpdateCompletePanel();
                    if (0 != Msi.ExitCode)
                    {
                        complete.Message = LocaleMgr.LookupStringResource("UPDATE_LABEL_UPDATEFAILED", Msi.ExitCode);
                        LeftButton.Visible = false;
                        RightButton.Text = LocaleMgr.LookupStringResource("GENERIC_BUTTON_OK");
                    }
                    else
                    {
                        LeftButton.Text = LocaleMgr.LookupStringResource("GENERIC_BUTTON_NO");
                        RightButton.Text = LocaleMgr.LookupStringResource("GENERIC_BUTTON_YES");
                    }
                    content = complete;
                    break;
                default:
                    content = new VersionIsCurrentPanel();
                    LeftButton.Visible = false;
                    RightButton.Text = LocaleMgr.LookupStringResource("GENERIC_BUTTON_OK");
                    break;
            }
            content.Dock = DockStyle.Fill;
            foreach (Control old in layerPanel.Controls)
                old.Dispose();
            layerPanel.Controls.Clear();
            layerPanel.Controls.Add(content);
        }

        private void OnLeftButton(object sender, EventArgs e)
        {
            Close();
        }

        private void OnRightButton(object sender, EventArgs e)
        {
            if (UpgraderPanel.MainUpdater != _panel)
            {
                // The code has no restart of its own: answering the prompt closes the dialog.
                Close();
                return;
            }
            ShowPanel(UpgraderPanel.UpdatingProgress);
            ApplicationLog.Instance.LogEvent("Starting upgrade");
            Thread worker = new Thread(() =>
            {
                try
                {
                    Msi.PerformUpgrade();
                }
                catch (Exception ex)
                {
                    ApplicationLog.Instance.LogEvent(ex);
                }
                ApplicationLog.Instance.LogEvent(String.Format("Upgrade finished, exit code {0}", Msi.ExitCode));
                BeginInvoke(new MethodInvoker(() => ShowPanel(UpgraderPanel.UpdateComplete)));
            });
            worker.IsBackground = true;
            worker.Start();
        }
    }
}
