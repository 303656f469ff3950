/*
 * Lets XAML bind text to a language string by id through a one-way binding to
 * CMediaResources.languageStrings.
 */
using IXRIRIO.StandardTrovis5007_TV4;
using IXRIRIO.StandardTrovis5007_TV4.UserDatabase;
using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace IXRIRIO.Trovis5007_TV4.UserDatabase.Views
{
    public class CLanguageResourceExtension : MarkupExtension
    {
        public string languageId { get; set; }

        public override object ProvideValue(IServiceProvider a_serviceProvider)
        {
            // For a languageId of strTitle the path is LanguageString[strTitle], an indexer lookup
            // on the source object.
            Binding binding = new Binding("LanguageString[" + languageId + "]");
            binding.Mode = BindingMode.OneWay;
            binding.Source = CMediaResources.languageStrings;
            return binding.ProvideValue(a_serviceProvider);
        }
    }
}
