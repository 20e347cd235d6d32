using System;

internal class CategoryMail : Category
{
  //
  // Protected variables
  //
  
  protected static CategoryMail _instance;

  protected CategoryMail()
  {
    LoadXML("Mail");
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
      if (null == _instance) _instance = new CategoryMail();
      return _instance;
    }
  }
}
