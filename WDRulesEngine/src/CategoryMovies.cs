using System;

internal class CategoryMovies : Category
{
  //
  // Protected variables
  //
  
  protected static CategoryMovies _instance;

  protected CategoryMovies()
  {
    LoadXML("Movies");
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
      if (null == _instance) _instance = new CategoryMovies();
      return _instance;
    }
  }
}
