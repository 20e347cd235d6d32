using System;

internal class CategoryDocuments : Category
{
  //
  // Protected variables
  //
  
  protected static CategoryDocuments _instance;

  protected CategoryDocuments()
  {
    LoadXML("Documents");
    // Sort uses the default comparer, not the case-insensitive one the searches use.
    _extensions.Sort();
  }

  //
  // Singleton property
  //

  public static Category Singleton 
  {
    get 
    {
      if (null == _instance) _instance = new CategoryDocuments();
      return _instance;
    }
  }
}
