// Stand-in for the Actipro WPF suite's XAML schema mappings: the schema URIs the callers' XAML names.
using System.Windows;
using System.Windows.Markup;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
[assembly: XmlnsPrefix("http://schemas.actiprosoftware.com/winfx/xaml/shared", "shared")]
[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/shared", "ActiproSoftware.Windows.Controls")]
[assembly: XmlnsPrefix("http://schemas.actiprosoftware.com/winfx/xaml/docking", "docking")]
[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/docking", "ActiproSoftware.Windows.Controls.Docking")]
[assembly: XmlnsPrefix("http://schemas.actiprosoftware.com/winfx/xaml/ribbon", "ribbon")]
[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/ribbon", "ActiproSoftware.Windows.Controls.Ribbon")]
[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/ribbon", "ActiproSoftware.Windows.Controls.Ribbon.Controls")]
[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/ribbon", "ActiproSoftware.Windows.DocumentManagement")]
[assembly: XmlnsPrefix("http://schemas.actiprosoftware.com/winfx/xaml/syntaxeditor", "syntaxeditor")]
[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/syntaxeditor", "ActiproSoftware.Windows.Controls.SyntaxEditor")]
[assembly: XmlnsPrefix("http://schemas.actiprosoftware.com/winfx/xaml/gauge", "gauge")]
[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/gauge", "ActiproSoftware.Windows.Controls.Gauge")]
[assembly: XmlnsPrefix("http://schemas.actiprosoftware.com/winfx/xaml/charts", "charts")]
[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/charts", "ActiproSoftware.Windows.Controls.Charts")]
