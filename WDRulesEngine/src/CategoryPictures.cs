using System;

internal class CategoryPictures : Category
{
  //
  // Protected variables
  //
  
  protected static CategoryPictures _instance;

  protected CategoryPictures()
  {
    LoadXML("Pictures");
    // Sort uses the default comparer, not the case-insensitive one lookups use.
    _extensions.Sort();
  }

  //
  // Singleton property
  //

  public static Category Singleton 
  {
    get 
    {
      if (null == _instance) _instance = new CategoryPictures();
      return _instance;
    }
  }
}
