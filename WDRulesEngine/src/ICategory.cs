/// <summary>
/// Decides whether a file extension belongs to a category.
/// </summary>
interface ICategory
{
  bool IsExtensionIncluded(string extension);
}
