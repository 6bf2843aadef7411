// Stand-in for the Actipro theme manager and theme resource keys: the keys resolve to the plain resources in Themes/Generic.xaml.
using System.Windows;

namespace ActiproSoftware.Windows.Themes
{
    public static class ThemeManager
    {
        /// <summary>Name of the theme the application chose; the stand-in draws every theme plainly.</summary>
        public static string CurrentTheme { get; set; }
    }

    public static class SharedResourceKeys
    {
        public static readonly ComponentResourceKey ButtonBaseStyleKey = Key("ButtonBaseStyleKey");
        public static readonly ComponentResourceKey CheckBoxStyleKey = Key("CheckBoxStyleKey");
        public static readonly ComponentResourceKey ComboBoxItemStyleKey = Key("ComboBoxItemStyleKey");
        public static readonly ComponentResourceKey ComboBoxStyleKey = Key("ComboBoxStyleKey");
        public static readonly ComponentResourceKey EmbeddedButtonBaseStyleKey = Key("EmbeddedButtonBaseStyleKey");
        public static readonly ComponentResourceKey EmbeddedPopupButtonStyleKey = Key("EmbeddedPopupButtonStyleKey");
        public static readonly ComponentResourceKey ExpanderStyleKey = Key("ExpanderStyleKey");
        public static readonly ComponentResourceKey GroupBoxStyleKey = Key("GroupBoxStyleKey");
        public static readonly ComponentResourceKey LabelStyleKey = Key("LabelStyleKey");
        public static readonly ComponentResourceKey ListBoxItemStyleKey = Key("ListBoxItemStyleKey");
        public static readonly ComponentResourceKey ListBoxStyleKey = Key("ListBoxStyleKey");
        public static readonly ComponentResourceKey ListViewItemStyleKey = Key("ListViewItemStyleKey");
        public static readonly ComponentResourceKey ListViewStyleKey = Key("ListViewStyleKey");
        public static readonly ComponentResourceKey ScrollViewerStyleKey = Key("ScrollViewerStyleKey");
        public static readonly ComponentResourceKey TextBoxBaseStyleKey = Key("TextBoxBaseStyleKey");
        public static readonly ComponentResourceKey ToolBarEmbeddedButtonBaseStyleKey = Key("ToolBarEmbeddedButtonBaseStyleKey");
        public static readonly ComponentResourceKey ToolBarStyleKey = Key("ToolBarStyleKey");
        public static readonly ComponentResourceKey TreeViewItemStyleKey = Key("TreeViewItemStyleKey");
        public static readonly ComponentResourceKey TreeViewStyleKey = Key("TreeViewStyleKey");
        public static readonly ComponentResourceKey WindowStyleKey = Key("WindowStyleKey");

        static ComponentResourceKey Key(string id) { return new ComponentResourceKey(typeof(SharedResourceKeys), id); }
    }

    public static class AssetResourceKeys
    {
        public static readonly ComponentResourceKey ControlBackgroundNormalBrushKey = Key("ControlBackgroundNormalBrushKey");
        public static readonly ComponentResourceKey ControlForegroundDisabledBrushKey = Key("ControlForegroundDisabledBrushKey");
        public static readonly ComponentResourceKey ExpanderHeaderForegroundNormalBrushKey = Key("ExpanderHeaderForegroundNormalBrushKey");

        static ComponentResourceKey Key(string id) { return new ComponentResourceKey(typeof(AssetResourceKeys), id); }
    }
}
