/*
 * Holds the user's export options, one object per format, and for text export turns the chosen
 * enum values into the strings written to the file. It also works out which frames of a document
 * to write. Nothing here reads or writes files; callers read these fields and helpers.
 */
using System.Collections.Generic;

namespace PeldaRa.PlugIns.ImExport
{
    /// <summary>
    /// Both option objects are created with their defaults, so neither starts out null.
    /// </summary>
    public class Settings
    {
        public SettingsTVF TVF = new SettingsTVF();
        public SettingsTXT TXT = new SettingsTXT();
    }

    public class SettingsTVF
    {
        /// <summary>0 all frames, 1 current frame, 2 current view, 3 selected frames.</summary>
        public int SaveModeIndex = 0;
    }

    public class SettingsTXT
    {
        /// <summary>0 all frames, 1 current frame, 2 selected frames.</summary>
        public int SaveModeIndex = 0;
        /// <summary>
        /// Parsed only when SaveModeIndex is 2, and the numbers in it are 1-based.
        /// </summary>
        public string SelectedFrames = "1";
        public bool WriteFrameData = false;
        public eValueFormat ValueFormat = eValueFormat.Standard;
        public string FileExtension = "txt";
        public eFileOptions FileOptions = eFileOptions.OneFileForAllFrames;
        public eOrientation Orientation = eOrientation.Vertical;
        public eSeparator SeparatorCharacter = eSeparator.Tab;
        public eNewLine NewLineCharacter = eNewLine.CRLF;
        public string DecimalCharacter = ".";
        /// <summary>0 no report, 1 report at the beginning, 2 report at the end.</summary>
        public int ReportIndex = 0;
        public string ReportText = "";
        public bool ReportWriteHardware = false;
        public bool EmbedFromFile = false;

        /// <summary>
        /// Any value other than CR or LF, including CRLF itself, gives "\r\n".
        /// </summary>
        public string GetNewLineCharacter()
        {
            switch (NewLineCharacter)
            {
                case eNewLine.CR: return "\r";
                case eNewLine.LF: return "\n";
                default: return "\r\n";
            }
        }

        /// <summary>
        /// Tab is also the fallback for any value not matched above.
        /// </summary>
        public string GetSeparatorString()
        {
            switch (SeparatorCharacter)
            {
                case eSeparator.Semicolon: return ";";
                case eSeparator.Comma: return ",";
                case eSeparator.Space: return " ";
                default: return "\t";
            }
        }

        /// <summary>
        /// The default format rounds to three decimals with the current culture's separator, so
        /// 3.14159 gives "3.142". "R" keeps full round-trip precision, and "E" gives six decimals,
        /// so the same value gives 3.141590E+000.
        /// </summary>
        public string GetValueString(double value)
        {
            switch (ValueFormat)
            {
                case eValueFormat.FullPrecision: return value.ToString("R");
                case eValueFormat.Scienific: return value.ToString("E");
                default: return value.ToString("#0.000");
            }
        }

        /// <summary>
        /// Zero-based indexes of the frames to write: all frames, the frame at the cursor of the active
        /// document window, or the 1-based numbers and ranges of SelectedFrames ("1-3,5") that exist.
        /// </summary>
        public List<int> GenerateValueList(Document.Document doc)
        {
            var list = new List<int>();
            switch (SaveModeIndex)
            {
                case 1:
                    list.Add(GetCurrentFrame(doc));
                    break;
                case 2:
                    foreach (string item in SelectedFrames.Split(','))
                    {
                        string[] subs = item.Split('-');
                        int from, to;
                        // For "2-4", from is 2 and to is 4, which adds indexes 1, 2 and 3. A
                        // single "5" uses the same part for both ends. "1-2-3" and non-numbers are
                        // skipped, and a reversed "4-2" adds nothing.
                        if (subs.Length > 2 || !int.TryParse(subs[0], out from)) continue;
                        if (!int.TryParse(subs[subs.Length - 1], out to)) continue;
                        for (int i = from; i <= to; i++)
                            if (i >= 1 && i <= doc.zDim) list.Add(i - 1);
                    }
                    break;
                default:
                    // Reached for 0 and for any other value, including 3.
                    for (int i = 0; i < doc.zDim; i++) list.Add(i);
                    break;
            }
            return list;
        }

        /// <summary>
        /// Falls back to frame 0 without an application, without an active window, or when that
        /// window shows another document. Otherwise the cursor's Z is cut to an int.
        /// </summary>
        static int GetCurrentFrame(Document.Document doc)
        {
            var app = Library.Global.application;
            var window = app == null ? null : app.UserInterface.GetActiveDocumentWindow();
            if (window == null || window.Document != doc) return 0;
            return (int)window.CursorPosition.Z;
        }
    }
}
