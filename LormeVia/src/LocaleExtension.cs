using System;
using System.Windows;
using System.Windows.Markup;
using System.Xml;
using System.ComponentModel;
using System.Windows.Data;

namespace LormeVia
{
    /// <summary>
    /// Markup extension that resolves a tuid to translated text through LocaleMgr.
    /// </summary>
    [MarkupExtensionReturnType(typeof(string))]
    public class LocaleExtension : MarkupExtension
    {
        public LocaleExtension()
        {
            tuid = string.Empty;
        }

        public LocaleExtension(string id)
        {
            tuid = id;
        }

        /// <summary>
        /// The binding's XPath becomes the initial tuid, so the raw XPath is looked up if it cannot
        /// be evaluated below.
        /// </summary>
        public LocaleExtension(Binding b)
        {
            Binding = b;
            tuid = Binding.XPath;
        }

        public override object ProvideValue(IServiceProvider serviceProvider) 
        {
            // Reads the design-mode default from metadata, so no DependencyObject is needed; in
            // the designer the tuid itself is shown.
            if ((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(
                typeof(DependencyObject)).DefaultValue)
            {
                if (string.IsNullOrEmpty(tuid))
                {
                    return "{missing tuid}";
                }
                return tuid;
            }

            if (Binding != null)
            {
                // if using binding,
                // and if using a dynamic value for tuid, eval that tuid
                IProvideValueTarget target = (IProvideValueTarget)serviceProvider.GetService(
                    typeof(IProvideValueTarget));

                // Only a FrameworkElement target has a DataContext; with any other target there is
                // no provider and the tuid is looked up as given.
                FrameworkElement element = target.TargetObject as FrameworkElement;
                XmlDataProvider xdp = (null != element) ? element.DataContext as XmlDataProvider : null;

                if (!string.IsNullOrWhiteSpace(Binding.XPath) &&
                    xdp != null && xdp.Document != null)
                {
                    // The XPath is evaluated against the document element (not an XML declaration
                    // before it), so it is relative to that node rather than the document root.
                    XmlNode node = xdp.Document.DocumentElement.SelectSingleNode(Binding.XPath);
                    if (node != null)
                    {
                        tuid = node.InnerText;
                    }
                }
            }


            // LookupString returns the tuid itself when no translation is found, so missing keys
            // show up as their ids.
            return LocaleMgr.Instance.LookupString(tuid); 
        }

        public string tuid { get; set; }
        public Binding Binding { get; set; }
    }
}
