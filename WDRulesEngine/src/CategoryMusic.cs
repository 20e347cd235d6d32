using System;

internal class CategoryMusic : Category
{
  //
  // Protected variables
  //
  
  protected static CategoryMusic _instance;

  protected CategoryMusic()
  {
    LoadXML("Music");
    // Sort uses the default comparer, not the lookup comparer.
    _extensions.Sort();
  }

  //
  // Singleton property
  //

  public static Category Singleton 
  {
    get 
    {
      if (null == _instance) _instance = new CategoryMusic();
      return _instance;
    }
  }
}
