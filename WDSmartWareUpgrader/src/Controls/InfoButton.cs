/*
 * An info button preset as a 24x24 BitmapButton anchored top-right. It has normal, rollover and
 * pressed bitmaps from the resources, and no general, focused or inactive image. Its designer
 * strips a fixed list of property names from what the design surface exposes, so the preset look
 * cannot be edited there.
 */
namespace WD_SmartWare_Upgrader.Controls
{
  using System.Collections;
  using System.ComponentModel;
  using System.Drawing;
  using System.Windows.Forms;
  using System.Windows.Forms.ComponentModel;
  using System.Windows.Forms.Design;

  using WD_SmartWare_Upgrader.Properties;


  #region InfoButton Class

  [Designer( typeof( InfoButtonDesigner ) )]
  public class InfoButton : WD_SmartWare_Upgrader.Controls.BitmapButton
  {
    public InfoButton() : base()
    {
      // Top and Right anchoring keeps the button at the parent's top-right corner as the parent
      // resizes.
      this.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      this.BackColor = Color.LightCyan;
      this.FocusRectangleEnabled = true;
      this.Image = null;
      this.ImageDropShadow = false;
      this.ImageFocused = null;
      this.ImageInactive = null;
      this.ImageMouseOver = Resources.BtnInfo24x24_Rollover;
      this.ImageNormal = Resources.BtnInfo24x24_Normal;
      this.ImagePressed = Resources.BtnInfo24x24_Pressed;
      this.Name = "btnInfo";
      this.OffsetPressedContent = true;
      this.Size = new Size( 24, 24 );
      this.StretchImage = false;
      this.UseVisualStyleBackColor = false;
    } // InfoButton
  } // InfoButton

  #endregion // InfoButton Class

  #region InfoButtonDesigner Class

  public class InfoButtonDesigner : ControlDesigner
  {
    protected override void PostFilterProperties( IDictionary properties )
    {
      // Each removed key hides that property from the designer's property grid. A name with no
      // matching entry is just not found, so removing it changes nothing.
      properties.Remove( "Anchor" );
      properties.Remove( "BackColor" );
      properties.Remove( "ColorScheme" );
      properties.Remove( "Font" );
      properties.Remove( "Name" );
      properties.Remove( "Normal" );
      properties.Remove( "Pressed" );
      properties.Remove( "Rollover" );
      properties.Remove( "Radius" );
      properties.Remove( "Size" );
      properties.Remove( "Text" );
      properties.Remove( "TabStop" );
      properties.Remove( "TabIndex" );
      properties.Remove( "UseVisualStyleBackColor" );
    } // PostFilterProperties
  } // InfoButtonDesigner

  #endregion // InfoButtonDesigner Class

} // WD_SmartWare_Upgrader.Controls
