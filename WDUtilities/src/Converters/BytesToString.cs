/*
 * Formats a byte count in the largest binary unit it reaches, TB, GB, MB or KB, using localized
 * unit labels and a caller-supplied numeric format string. Thresholds are powers of 1024 checked
 * from largest to smallest, and anything under one mebibyte is shown in KB, so small counts become
 * fractions. Example with format "0.0": 1536 gives "1.5 KB", 500 gives "0.5 KB" and 3221225472
 * gives "3.0 GB".
 */
using System;
using LormeVia;

namespace WDUtilities.Converters
{
    /// <summary>
    /// Converter for Bytes to human readable string
    /// </summary>
    public class BytesToString
    {
        /// <summary>
        /// 1099511627776 (double)
        /// </summary>
        internal const double tebiBytes = 1099511627776d;
        /// <summary>
        /// 1073741824 (double)
        /// </summary>
        internal const double gibiBytes = 1073741824d;
        /// <summary>
        /// 1048576 (double)
        /// </summary>
        internal const double mebiBytes = 1048576d;
        /// <summary>
        /// 1024.0
        /// </summary>
        internal const double kibiBytes = 1024.0;

        /// <summary>
        /// Gets human readable string from passed in bytes with supplies format for output string
        /// </summary>
        public static string TotalString(ulong TotalBytes, string format)
        {
            // This starting text is always replaced, because the final else takes every count
            // below one mebibyte, zero included.
            string convertedString = string.Format("0 {0}", LocaleMgr.Instance.LookupString("KB_lbl"));
            double bytesCalc;
            if(tebiBytes <= TotalBytes)
            {
                bytesCalc = (double)TotalBytes / tebiBytes;
                convertedString = string.Format("{0} {1}", bytesCalc.ToString(format), LocaleMgr.Instance.LookupString("TB_lbl"));
            }
            else if(gibiBytes <= TotalBytes)
            {
                bytesCalc = (double)TotalBytes / gibiBytes;
                convertedString = string.Format("{0} {1}", bytesCalc.ToString(format), LocaleMgr.Instance.LookupString("GB_lbl"));
            }
            else if(mebiBytes <= TotalBytes)
            {
                bytesCalc = (double)TotalBytes / mebiBytes;
                convertedString = string.Format("{0} {1}", bytesCalc.ToString(format), LocaleMgr.Instance.LookupString("MB_lbl"));
            }
            else
            {
                bytesCalc = (double)TotalBytes / kibiBytes;
                convertedString = string.Format("{0} {1}", bytesCalc.ToString(format), LocaleMgr.Instance.LookupString("KB_lbl"));
            }
            return convertedString;
        }
    }
}
