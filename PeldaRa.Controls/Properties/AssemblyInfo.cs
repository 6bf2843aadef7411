using System.Windows;

// Themes/Generic.xaml holds the default style of the designer items.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
