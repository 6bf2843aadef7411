using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Scripting;
using Microsoft.CodeAnalysis.Scripting;
using VistaControl.Library;
using VistaControl.Scripting;
using Xunit;
using VistaDocument = VistaControl.Documents.Document;

namespace PeldaRa.Tests.Scripting
{
    /// <summary>
    /// A formula in VistaControl.Scripting's embedded document template, prepared by Formula.CheckCode as Formula.Compile does.
    /// (Formula.Compile itself names the WPF document type, so the script is compiled here with the same
    /// template and globals.)
    /// </summary>
    public class FormulaTests
    {
        private static Script<object> Create(string formula)
        {
            string template = ResourceReader.ReadEmbededResource(typeof(Formula).Assembly, "VistaControl.Scripting.Templates.FormularDocument.cs");
            ScriptOptions options = ScriptOptions.Default.AddReferences(typeof(Formula).Assembly, typeof(VistaDocument).Assembly);
            return CSharpScript.Create(template.Replace("//code", new Formula().CheckCode(formula)), options, typeof(FormularDocumentObject));
        }

        [Fact]
        public void OneLineFormulaCompilesRunsAndReportsItsLine()
        {
            Script<object> script = Create("output.Comments.Add(\"scaled\");");
            Assert.Empty(script.Compile().Where(d => d.Severity == DiagnosticSeverity.Error));
            FormularDocumentObject globals = new FormularDocumentObject { input = new VistaDocument() };
            script.RunAsync(globals).Wait();
            Assert.Equal(new[] { "scaled" }, globals.output.Comments);

            // Formula.Compile reports a line as the template line minus 6: the formula's own line is 1.
            Diagnostic error = Create("output = ").Compile().First(d => d.Severity == DiagnosticSeverity.Error);
            Assert.Equal(1, error.Location.GetLineSpan().StartLinePosition.Line + 1 - 6);
        }
    }
}
