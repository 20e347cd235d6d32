using System;

internal class CategoryOther : Category
{
  //
  // Protected variables
  //
  
  protected static CategoryOther _instance;

  /// <summary>
  /// Merges all five category files into one list so "other" means any extension none of them
  /// names.
  /// </summary>
  protected CategoryOther()
  {
    LoadXML("Documents");
    LoadXML("Mail");
    LoadXML("Movies");
    LoadXML("Music");
    LoadXML("Pictures");
    // Sorting once after every load is enough, since each insert already keeps order.
    _extensions.Sort();
  }

  //
  // Singleton property
  //

  public static Category Singleton 
  {
    get 
    {
      if (null == _instance) _instance = new CategoryOther();
      return _instance;
    }
  }

  //
  // ICategory interface implementation (Overridden)
  //

  public override bool IsExtensionIncluded(string extension)
  {
    // Inverted test: included only when the extension is absent from every named category.
    return (_extensions.BinarySearch(extension, StringComparer.InvariantCultureIgnoreCase) < 0);
  }
}
