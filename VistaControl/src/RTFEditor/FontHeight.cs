/*
 * Supplies a fixed, observable list of font size choices as strings, from 8 up to 72 in ascending
 * order, filled once by the constructor.
 */
using System.Collections.ObjectModel;

namespace PeldaRa.RTFEditor {
    class FontHeight : ObservableCollection<string> {
        public FontHeight() {

            // Sizes step by one up to 12, by two up to 28, then jump to 36, 48 and 72.
            this.Add("8");
            this.Add("9");
            this.Add("10");
            this.Add("11");
            this.Add("12");
            this.Add("14");
            this.Add("16");
            this.Add("18");
            this.Add("20");
            this.Add("22");
            this.Add("24");
            this.Add("26");
            this.Add("28");
            this.Add("36");
            this.Add("48");
            this.Add("72");
        }
    }
}
