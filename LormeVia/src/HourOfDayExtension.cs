/*
 * Formats a whole hour as a short time string in LocaleMgr's culture. XAML uses ProvideValue with
 * the Hour property, which is 9 by default. Code uses the static FormattedValue, which follows the
 * same steps.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Markup;

namespace LormeVia
{
    [MarkupExtensionReturnType(typeof(string))]
    public class HourOfDayExtension : MarkupExtension
    {
        public HourOfDayExtension()
        {
            Hour = 9; // 9am
        }

        public HourOfDayExtension(int hour)
        {
            Hour = hour;
        }

        public static string FormattedValue(int value)
        {
            try
            {
                CultureInfo c = new CultureInfo(LocaleMgr.Instance.CultureName, false);
                var dtfi = c.DateTimeFormat;
                DateTime now = DateTime.Now;
                // Today's date only carries the hour, with minutes and seconds at zero. An hour
                // outside 0 to 23 makes the DateTime constructor throw, so the catch returns the
                // bare number, e.g. 25 gives "25".
                DateTime dt = new DateTime(now.Year, now.Month, now.Day, value, 0, 0);
                // "t" is the culture's short time pattern, so 9 gives "9:00 AM" in en-US and
                // "09:00" in de-DE.
                return dt.ToString("t", dtfi);
            }
            catch 
            {
                return value.ToString();
            }
        }

        public override object ProvideValue(IServiceProvider serviceProvider) 
        {
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                Hour.ToString();
            }

            try
            {
                CultureInfo c = new CultureInfo(LocaleMgr.Instance.CultureName, false);
                var dtfi = c.DateTimeFormat;
                DateTime now = DateTime.Now;
                DateTime dt = new DateTime(now.Year, now.Month, now.Day, Hour, 0, 0);
                return dt.ToString("t", dtfi);
            }
            catch
            {
                return Hour.ToString();
            }
        }

        public int Hour { get; set; }
    }
}
