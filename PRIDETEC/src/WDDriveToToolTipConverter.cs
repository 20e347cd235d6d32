/*
 * Builds the tooltip for a drive as a vertical stack of lines: a bold heading, a gray rule, the
 * product name, the serial number and the operating system name. PID and firmware lines are added
 * only for drives that are not network attached. Each label is a localized format string that
 * receives the drive value as its first argument. An exception while building stops further lines,
 * but the panel built so far is still returned.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Data;
using LormeVia;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Win32;

namespace PRIDETEC
{
    [ValueConversion(typeof(WdDrive), typeof(StackPanel))]
    public class WDDriveToToolTipConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns null in the designer, the same way the image converter does.
            if ((bool)System.ComponentModel.DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(System.Windows.DependencyObject)).DefaultValue)
                return null;

            if (null != value)
            {
                WdDrive drive = value as WdDrive;
                StackPanel _toolTip = new StackPanel();
                try
                {
                    // Opaque mid gray (red, green and blue all 0x86), used for the separator rule.
                    SolidColorBrush brush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xFF, 0x86, 0x86, 0x86));

                    TextBlock line1 = new TextBlock();
                    // OpenType weight 700 is bold.
                    line1.FontWeight = FontWeight.FromOpenTypeWeight(700);
                    line1.Text = LocaleMgr.Instance.LookupString("ABOUT_DRIVE_inf");
                    _toolTip.Children.Add(line1);

                    Rectangle hLine = new Rectangle();
                    hLine.Fill = brush;
                    hLine.Height = 2;
                    hLine.Margin = new Thickness(0, 2, 0, 2);
                    _toolTip.Children.Add(hLine);

                    TextBlock line2 = new TextBlock();
                    line2.Text = string.Format(LocaleMgr.Instance.LookupString("PRODUCT_NAME_lbl"), drive.ToString());
                    _toolTip.Children.Add(line2);

                    TextBlock line3 = new TextBlock();
                    // Network drives report their serial through SerialNumber2, and all others
                    // through SerialNumber.
                    line3.Text = string.Format(LocaleMgr.Instance.LookupString("SERIAL_NUMBER_lbl"), drive.IsNAS ? drive.SerialNumber2 : drive.SerialNumber);
                    _toolTip.Children.Add(line3);

                    

                    if (!drive.IsNAS)
                    {
                        TextBlock line4 = new TextBlock();
                        line4.Text = string.Format(LocaleMgr.Instance.LookupString("PID_lbl"), drive.PID);
                        _toolTip.Children.Add(line4);

                        TextBlock line5 = new TextBlock();
                        line5.Text = string.Format(LocaleMgr.Instance.LookupString("FIRMWARE_lbl"), drive.FirmwareVersion);
                        _toolTip.Children.Add(line5);
                    }
                    // This is the fallback kept when the registry read below fails.
                    string osProductName = Environment.OSVersion.VersionString;

                    try
                    {
                        // If the key is missing, OpenSubKey returns null and the next call throws.
                        // The empty catch then leaves the fallback value in place.
                        using (RegistryKey HKLMKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\"))
                        {
                            // The default argument of GetValue covers a key that exists but has no
                            // ProductName value.
                            osProductName = HKLMKey.GetValue("ProductName", Environment.OSVersion.VersionString).ToString();
                        }
                    }
                    catch { }

                    {
                        TextBlock line7 = new TextBlock();
                        line7.Text = string.Format(LocaleMgr.Instance.LookupString("OS_lbl"), osProductName);
                        _toolTip.Children.Add(line7);
                    }
                }
                catch
                {
                }
                // Returned even after an exception, so a partial tooltip is shown instead of none.
                return _toolTip;
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way bindings are supported.
            throw new NotImplementedException();
        }
    }
}
