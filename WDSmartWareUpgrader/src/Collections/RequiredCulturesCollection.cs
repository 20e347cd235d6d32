using System.Collections.Generic;
using WD_SmartWare_Upgrader.Model;
using WD_SmartWare_Upgrader.Utilities;
namespace WD_SmartWare_Upgrader.Collections
{
  /// <summary>
  /// Generic collection the first time setup page in installer uses for various supported and required countries/cultures. 
  /// </summary>
  public class RequiredCulturesCollection : List<WDCultureInfo>
  {
    /// <summary>
    /// Constructor
    /// </summary>
    public RequiredCulturesCollection()
    {
      WDCultureInfo culture;
      string displayString = string.Empty;

      // One entry is added per id in _languages, in the same order, so list indexes match array
      // positions.
      foreach (int localeID in _languages)
      {
        switch (localeID)
        {
          // Simplified Chinese
          case 4:
            displayString = LocaleMgr.LookupStringResource("SETTINGS_MENUITEM_CHINESESIMPLIFIED");
            break;

          // Chinese - Traditional Chinese
          case 31748:
            displayString = LocaleMgr.LookupStringResource("SETTINGS_MENUITEM_CHINESETRADITIONAL");
            break;

          // English
          case 9:
            displayString = LocaleMgr.LookupStringResource("SETTINGS_MENUITEM_ENGLISH");
            break;

          // French
          case 12:
            displayString = LocaleMgr.LookupStringResource("SETTINGS_MENUITEM_FRENCH");
            break;

          // German
          case 7:
            displayString = LocaleMgr.LookupStringResource("SETTINGS_MENUITEM_GERMAN");
            break;

          // Italian
          case 16:
            displayString = LocaleMgr.LookupStringResource("SETTINGS_MENUITEM_ITALIAN");
            break;

          // Japanese
          case 17:
            displayString = LocaleMgr.LookupStringResource("SETTINGS_MENUITEM_JAPANESE");
            break;

          // Korean
          case 18:
            displayString = LocaleMgr.LookupStringResource("SETTINGS_MENUITEM_KOREAN");
            break;


          // Portuguese (Brazil)
          case 22:
            displayString = LocaleMgr.LookupStringResource("SETTINGS_MENUITEM_PORTUGUESE");
            break;

          // Russian
          case 25:
            displayString = LocaleMgr.LookupStringResource("SETTINGS_MENUITEM_RUSSIAN");
            break;

          // Spanish
          case 10:
            displayString = LocaleMgr.LookupStringResource("SETTINGS_MENUITEM_SPANISH");
            break;
        }

        // Every id in _languages needs a case above; an id without one gets the display string of
        // the previous id, or an empty string if it comes first.
        culture = new WDCultureInfo(displayString, localeID);
        Add(culture);
      }

      // Find the default index
      _defaultIndex = FindIndex(FindDefaultCulture);

      // If the index wasn't found use English
      if (_defaultIndex == -1)
      {
        // Index 2 is English only because 9 is the third id in _languages; reordering that array
        // changes this fallback.
        _defaultIndex = 2;
      }
    }

    private int _defaultIndex;
    /// <summary>
    /// Get the index of the current culture
    /// </summary>
    public int DefaultCultureIndex
    {
      get { return _defaultIndex; }
    }
    /// <summary>
    /// LocaleListCollection default culture predicate. Search for a culture within this collection that matches 
    /// the culture of the current system.
    /// </summary>
    /// <param name="ci">DALMEVIA culture item to compare against the current system culture.</param>
    /// <returns>true if the culture is the same as the system culture otherwise false. </returns>
    public static bool FindDefaultCulture(WDCultureInfo ci)
    {
      System.Globalization.CultureInfo systemsCulture = System.Globalization.CultureInfo.CurrentCulture;

      bool found = false;
      // The two-letter language is compared; for Chinese the script must match too, so the
      // traditional-script regions (TW, HK, MO, as LocaleMgr maps them) find the traditional entry.
      if (systemsCulture.TwoLetterISOLanguageName == ci.Culture.TwoLetterISOLanguageName)
      {
        found = true;
        if ("zh" == ci.Culture.TwoLetterISOLanguageName)
        {
          bool traditional = systemsCulture.Name.StartsWith("zh-TW") || systemsCulture.Name.StartsWith("zh-HK") || systemsCulture.Name.StartsWith("zh-MO");
          found = (31748 == ci.Culture.LCID) == traditional;
        }
      }

      return found;
    }
    /// <summary>
    /// The order here is the order of the list and of its indexes; keep English third or update the
    /// fallback index.
    /// </summary>
    private int[] _languages = { 4, // simplified chinese
                                 31748, // traditional chinese
                                 9, // english
                                 12, // french
                                 7, // german
                                 16, // italian
                                 17, // japanese
                                 18, // korean
                                 22, // portuguese (brazil)
                                 25, // russian
                                 10}; // spanish

  } // collection

}
