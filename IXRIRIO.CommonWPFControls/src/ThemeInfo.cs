using System.Windows;

// The default styles of the controls (CInfoTextBox) are in Themes/Generic.xaml of this assembly (themes/generic.baml).
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
