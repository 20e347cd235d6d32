/*
 * Turns a DayOfWeek into its day name in the culture held by LocaleMgr. XAML gets it through
 * ProvideValue and code through the static FormattedValue. Both build the same culture and fall
 * back to the enum's own name.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using System.ComponentModel;
using System.Globalization;

namespace LormeVia
{
    [MarkupExtensionReturnType(typeof(string))]
    public class DayOfWeekExtension : MarkupExtension
    {
        public DayOfWeekExtension()
        {
            DOW = DayOfWeek.Monday;
        }

        public DayOfWeekExtension(DayOfWeek dow)
        {
            DOW = dow;
        }

        public static string FormattedValue(DayOfWeek value)
        {
            try
            {
                // Passing false ignores user overrides of the culture's settings. A culture name
                // the system rejects throws, and the catch then returns the English enum name,
                // such as "Monday".
                CultureInfo c = new CultureInfo(LocaleMgr.Instance.CultureName, false);
                var dtfi = c.DateTimeFormat;
                return dtfi.GetDayName(value);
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
                DOW.ToString();
            }

            try
            {
                CultureInfo c = new CultureInfo(LocaleMgr.Instance.CultureName, false);
                var dtfi = c.DateTimeFormat;
                return dtfi.GetDayName(DOW);
            }
            catch
            {
                return DOW.ToString();
            }
        }

        public DayOfWeek DOW { get; set; }
    }
}
