// Stand-in for the Actipro text and language types the formula editor names: plain text positions, languages by key, and a C# project's list of assembly references.
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using ActiproSoftware.Text.Languages.DotNet.Reflection;

namespace ActiproSoftware.Text
{
    public struct TextPosition
    {
        public TextPosition(int line, int character) { Line = line; Character = character; }
        public int Line { get; private set; }
        public int Character { get; private set; }
    }

    public interface ISyntaxLanguage
    {
    }
}

namespace ActiproSoftware.Text.Implementation
{
    public class SyntaxLanguage : ISyntaxLanguage
    {
        public static readonly SyntaxLanguage PlainText = new SyntaxLanguage("PlainText");

        public SyntaxLanguage(string key) { }
    }

    public class SyntaxLanguageDefinitionSerializer
    {
        /// <summary>Reads a language definition (XML).</summary>
        public ISyntaxLanguage LoadFromStream(Stream stream)
        {
            return new SyntaxLanguage((string)XElement.Load(stream).Attribute("Key"));
        }
    }
}

namespace ActiproSoftware.Text.Languages.DotNet.Reflection
{
    public interface IProjectAssembly
    {
        AssemblyReferenceCollection AssemblyReferences { get; }
    }

    /// <summary>Names of the assemblies a project refers to.</summary>
    public class AssemblyReferenceCollection : List<string>
    {
        public void AddMsCorLib() { Add(typeof(object).Assembly.GetName().Name); }
    }
}

namespace ActiproSoftware.Text.Languages.CSharp.Implementation
{
    public class CSharpProjectAssembly : IProjectAssembly
    {
        public CSharpProjectAssembly(string name)
        {
            AssemblyReferences = new AssemblyReferenceCollection();
        }

        public AssemblyReferenceCollection AssemblyReferences { get; private set; }
    }
}
