/*
 * A fixed palette of opaque RGB colors for text, warnings, the window header and divider lines,
 * kept as static fields for other code to read.
 */
namespace WD_SmartWare_Upgrader.Controls
{
  using System.Drawing;


  public static class Colors
  {
    public static Color TextColor = Color.FromArgb(77, 77, 77);
    public static Color WarningColor = Color.FromArgb(193, 39, 45);

    public static Color VerticalLineColor = Color.FromArgb(178, 178, 178);
    public static Color WindowHeaderColor = Color.FromArgb(255, 255, 255);
    public static Color HorizontalLineColor = Color.FromArgb(178, 178, 178);
  } // Colors
} // WD_SmartWare_Upgrader.Controls
