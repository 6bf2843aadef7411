// Stand-in for the Actipro syntax editor: a plain multi-line code TextBox (no highlighting or IntelliPrompt) with the document, caret and view calls its callers make.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ActiproSoftware.Text;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor
{
    /// <summary>
    /// This stub's event arguments carry no snapshot or text change; Actipro's carry the old and
    /// new snapshots and the text change.
    /// </summary>
    public class EditorSnapshotChangedEventArgs : RoutedEventArgs
    {
        public EditorSnapshotChangedEventArgs(object source) : base(null, source) { }
    }

    public class SyntaxEditor : TextBox
    {
        public SyntaxEditor()
        {
            AcceptsReturn = true;
            AcceptsTab = true;
            FontFamily = new FontFamily("Consolas");
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            Document = new EditorDocument();
            Caret = new EditorCaret(this);
            ActiveView = new EditorView(this);
        }

        public EditorDocument Document { get; private set; }
        public EditorCaret Caret { get; private set; }
        public EditorView ActiveView { get; private set; }

        public event EventHandler<EditorSnapshotChangedEventArgs> DocumentTextChanged;

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            DocumentTextChanged?.Invoke(this, new EditorSnapshotChangedEventArgs(this));
        }
    }

    /// <summary>The edited document: Text is the body that stands between the header and footer text.</summary>
    public class EditorDocument
    {
        /// <summary>
        /// This stub ignores both arguments and stores nothing; Actipro keeps the header and footer
        /// text with the document, around its body.
        /// </summary>
        public void SetHeaderAndFooterText(string header, string footer)
        {
        }
    }

    public class EditorCaret
    {
        readonly TextBox editor;

        internal EditorCaret(TextBox editor) { this.editor = editor; }

        /// <summary>Line and character (both from 0) of the caret.</summary>
        public TextPosition Position
        {
            get
            {
                string text = editor.Text;
                int index = editor.CaretIndex, lineStart = index == 0 ? 0 : text.LastIndexOf('\n', index - 1) + 1;
                return new TextPosition(text.Take(lineStart).Count(c => c == '\n'), index - lineStart);
            }
            set
            {
                string text = editor.Text;
                int index = 0;
                for (int line = 0; line < value.Line && index >= 0; line++)
                {
                    int next = text.IndexOf('\n', index);
                    index = next < 0 ? -1 : next + 1;
                }
                editor.CaretIndex = index < 0 ? text.Length : Math.Min(index + value.Character, text.Length);
            }
        }
    }

    public class EditorView
    {
        readonly TextBox editor;

        internal EditorView(TextBox editor) { this.editor = editor; }

        /// <summary>Puts prefix before and suffix after the selection (or the caret).</summary>
        public void InsertSurroundingText(string prefix, string suffix)
        {
            editor.SelectedText = prefix + editor.SelectedText + suffix;
            editor.CaretIndex = editor.SelectionStart + editor.SelectionLength;
        }
    }
}
