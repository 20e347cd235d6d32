/*
 * Turns a drive into an absolute file URI for its picture in the application's Images folder,
 * choosing the selected variant when the binding parameter is true.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Data;

namespace PRIDETEC
{
    [ValueConversion(typeof(WdDrive), typeof(System.Uri))]
    public class WDDriveToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns null inside a designer, where the default value of IsInDesignModeProperty is
            // true, so no picture file is looked up at design time.
            if ((bool)System.ComponentModel.DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(System.Windows.DependencyObject)).DefaultValue)
                return null;

            if (null != value && null != parameter)
            {
                WdDrive drive = value as WdDrive;
                bool isChecked = bool.Parse(parameter as string);
                // With PID P and parameter True, this yields BaseDirectory\Images\P_Selected.png,
                // and with False it yields BaseDirectory\Images\P.png. The parameter must be a
                // string that bool.Parse accepts.
                Uri imageUri = new Uri(string.Format("{0}{1}{2}.png", System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Images\"), drive.PID, isChecked ? "_Selected" : string.Empty), UriKind.Absolute);
                return imageUri;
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
