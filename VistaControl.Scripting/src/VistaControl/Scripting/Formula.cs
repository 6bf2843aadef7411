/*
 * Compiles user formula code into a Roslyn C# script and runs it against a document. Compile
 * inserts the prepared code into an embedded template, builds the script with
 * FormularDocumentObject as its globals type and stores it in the script field. It also returns
 * error positions for the editor. Run executes that stored script, so Compile must be called
 * first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.CodeAnalysis.CSharp.Scripting;
using Microsoft.CodeAnalysis.Scripting;
using VistaControl.Documents;
using VistaControl.Library;

namespace VistaControl.Scripting
{
    public class Formula
    {
        #region Properties

        Microsoft.CodeAnalysis.Scripting.Script<object> script = null;
        string code = "";

        #endregion

        #region Method
        public Document Run(Document doc)
        {
            object result = null;
            var globals = new FormularDocumentObject { input = doc };
            // Blocks until the script finishes; if the script throws, the failure surfaces from
            // Wait as an AggregateException. The returned value is whatever the script assigned to
            // globals.output, or null if it assigned nothing.
            script.RunAsync(globals).ContinueWith(s => result = s.Result).Wait();
            return globals.output;
        }

        public List<CompilerResult> Compile(string code, Document doc)
        {
            var results = new List<CompilerResult>();
            var f = new EmbeddedResources(Assembly.GetExecutingAssembly());
            var template = ResourceReader.ReadEmbededResource(Assembly.GetExecutingAssembly(), "VistaControl.Scripting.Templates.FormularDocument.cs");
            code = CheckCode(code);
            // The template must contain the literal marker //code, which is replaced by the
            // prepared user code.
            template = template.Replace("//code", code);
            var globals = new FormularDocumentObject { input = doc };
            var options = Microsoft.CodeAnalysis.Scripting.ScriptOptions.Default.WithImports(new string[] { "System", "System.IO", "System.Windows", "System.Windows.Media", "System.Math", "VistaControl.Documents", "VistaControl.Documents.Document", }).AddReferences(Assembly.GetAssembly(typeof(PeldaRa.Document.Document)));
            script = CSharpScript.Create(template, options, typeof(FormularDocumentObject));
            var result = script.Compile().Where(d => d.Severity == Microsoft.CodeAnalysis.DiagnosticSeverity.Error);
            // No error diagnostics means it compiled, and the empty list tells the caller that.
            if (result.Count() == 0) return results;
            // Only diagnostics whose text begins with a parenthesised position become entries, and
            // any that fail to parse are dropped. For example, "(8,5): error CS0103: The name 'x'
            // does not exist" gives LinePosition 8 − 6 = 2 and CursorPosition 5. Message becomes
            // "The name 'x' does not exist", because only the text after the last colon is kept.
            foreach(var r in result)
            {
                string value = r.ToString();
                if (value.StartsWith("("))
                {
                    try
                    {
                        value = value.TrimStart(new char[] { '(' });
                        int i = value.IndexOf(')');
                        string position = value.Substring(0, i);
                        string message = value.Substring(i);
                        string[] positions = position.Split(new char[] { ',' });
                        int lineposition = int.Parse(positions.First()) - 6;
                        int cursorposition = int.Parse(positions.Last());
                        string[] messages = message.Split(new char[] { ':' });
                        string messageString = messages.Last().TrimStart(new char[] { ' ' });
                        results.Add(new CompilerResult() { LinePosition = lineposition, CursorPosition = cursorposition, Message = messageString });

                    }
                    catch (Exception)
                    {
                    }
                }

            }
            return results;
        }

        /// <summary>
        /// Backslashes are doubled and CRLF becomes CR before the split, so a lone \n is not
        /// treated as a break. A single line loses trailing semicolons, so "x * 2;;" becomes "x *
        /// 2". With several lines, each line gets ';' only if the code contains no ';' at all, and
        /// the lines are rejoined with CRLF. For example, "a = 1\r\nb = 2" becomes "a = 1;\r\nb =
        /// 2;".
        /// </summary>
        public string CheckCode(string code)
        {
            code = code.Replace("\\", @"\\");
            code = code.Replace("\r\n", "\r");
            string[] lines = code.Split(new char[] { '\r' });
            if (lines.Length == 1)
            {
                code = code.TrimEnd(new char[] { ';' });
            }
            else if (lines.Length > 1)
            {
                string ending = ";"; if (code.Contains(";")) ending = "";
                code = "";
                foreach (string l in lines)
                {
                    code += l + ending + "\r\n";
                }
                code = code.TrimEnd(new char[] { '\r', '\n' });

            }
            else throw new Exception();
            return code;
        }
        public string GetEmbeddedResource(string ns, string res)
        {
            // Looks up the manifest resource named "ns.res". A missing name gives a null stream,
            // and StreamReader throws on it.
            using (var reader = new System.IO.StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(string.Format("{0}.{1}", ns, res))))
            {
                return reader.ReadToEnd();
            }
        }
        #endregion
    }

    /// <summary>
    /// Globals object for the script, whose code refers to input and output directly as variables.
    /// </summary>
    public class FormularDocumentObject
    {
        public Document input;
        public Document output;
    }
    public class FormularFrameObject
    {
        public Frame input;
        public Frame output;
    }
    public class CompilerResult
    {
        public int LinePosition = 0;
        public int CursorPosition = 0;
        public string Message = "";
    }
}
