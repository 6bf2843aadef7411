// Stand-in for the Actipro editors' XAML schema mapping: the editors schema URI the callers' XAML names.
using System.Windows.Markup;

[assembly: XmlnsPrefix("http://schemas.actiprosoftware.com/winfx/xaml/editors", "editors")]
[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/editors", "ActiproSoftware.Windows.Controls.Editors")]
[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/editors", "ActiproSoftware.Windows.Controls.Editors.Parts")]
