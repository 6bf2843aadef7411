/*
 * Fills an observable string list with the name of each font family installed on the system, in
 * the order the system lists them.
 */
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace PeldaRa.RTFEditor {
    class FontList : ObservableCollection<string> {
        public FontList() {
            foreach (FontFamily oneFontFamily in Fonts.SystemFontFamilies) {                
                this.Add(oneFontFamily.ToString());
            }
        }
    }
}
