/*
 * A LinkLabel that sets its hyperlink font from FontMgr, 2-pixel padding and its link colour when
 * constructed. Its designer strips Font, LinkBehavior and Padding from the property grid after the
 * base filtering has run.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using WD_SmartWare_Upgrader.Utilities;

namespace WD_SmartWare_Upgrader.Controls
{
    public class HyperlinkDesigner : ControlDesigner
    {
        protected override void PostFilterProperties(System.Collections.IDictionary properties)
        {
            properties.Remove("Font");
            properties.Remove("LinkBehavior");
            properties.Remove("Padding");
        }
    }


    [Designer(typeof(HyperlinkDesigner))]
    public class Hyperlink: LinkLabel
    {
         public Hyperlink(): base()
        {
            InitializeComponent();
         }

         private void InitializeComponent()
         {
             this.Font = FontMgr.RetrieveFont(FontMgr.FontHyperlink);
             this.Padding = new Padding(2);
             this.LinkColor = Color.FromArgb(255, 9, 143, 187);
         }

    }
}
