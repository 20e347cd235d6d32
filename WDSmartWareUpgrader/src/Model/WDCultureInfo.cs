using System.Globalization;

namespace WD_SmartWare_Upgrader.Model
{
    public class WDCultureInfo
    {
        #region[ Fields ]
        private CultureInfo _culture;
        private string _displayName;
        #endregion

        #region[ Constructor ]
        /// <summary>
        /// Create a new culture info wrapper to hold culture information
        /// </summary>
        /// <param name="displayName">display name of the culture</param>
        /// <param name="cultureId">culture id to be passed into the culture constructor</param>
        public WDCultureInfo(string displayName, int cultureId)
        {
            // The display name is stored as given and is independent of the culture's own names.
            _displayName = displayName;
            // An unsupported culture id makes the CultureInfo constructor throw, so no wrapper is
            // created.
            _culture = new CultureInfo(cultureId);
        }
        #endregion

        #region[ Public Properties ]

        /// <summary>
        /// Culture getter
        /// </summary>
        public CultureInfo Culture
        {
            get { return _culture; }
        }

        /// <summary>
        /// Display name getter
        /// </summary>
        public string DisplayName
        {
            get { return _displayName; }
        }

        /// <summary>
        /// Returns the three letter Windows language name
        /// </summary>
        public string ThreeLetterWinName
        {
            // Read from the wrapped culture.
            get { return _culture.ThreeLetterWindowsLanguageName; }
        }

        #endregion
    }
}
