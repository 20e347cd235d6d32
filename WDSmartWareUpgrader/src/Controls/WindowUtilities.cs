/*
 * Finds the nearest Form among a control and its ancestors.
 */
using System.Windows.Forms;

namespace WD_SmartWare_Upgrader.Controls
{
    /// <summary>
    /// WindowUtilities
    /// </summary>
    public static class WindowUtilities
    {
        public static Form GetParentForm(Control control)
        {
            // Starts at the control itself; returns null if control is null or no ancestor is a
            // Form.
            while (control != null)
            {
                if (control is Form)
                    break;
                control = control.Parent;
            }
            return (Form)control;
        }
    }
}
