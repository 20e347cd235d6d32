/*
 * Supplies XAML with the array of cultures that LocaleMgr reads from its loaded translation file.
 */
using System;
using System.Windows.Markup;

namespace LormeVia
{
    public class LocaleCulturesExtension : MarkupExtension
    {
        public LocaleCulturesExtension()
        {
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return LocaleMgr.Instance.GetCultures();       
        }
    }
}
