/*
 * Named header and footer pairs that wrap user code into a complete script.
 */
using System.Collections.Generic;

namespace VistaControl.Scripting
{
    public class Template
    {
        #region Properties
        public string Name = "";
        public string Header = "";
        public string Footer = "";

        public static List<Template> Templates = new List<Template>() { new Template { Name="Document",
            Header= @"
using static VistaControl.Documents.Document;

VistaControl.Documents.Document Main(VistaControl.Documents.Document input)
{
    output = input;

",Footer=@"
    return output;
}

Main(input)"}};
        /// <summary>
        /// Joins the header, the marker //code; and the footer. The marker uses the same //code
        /// text that Formula.Compile replaces.
        /// </summary>
        public string Document { get { return Header + "//code;" + Footer; } }
        #endregion
        #region Methods
        /// <summary>
        /// Linear, case-sensitive search that returns the first match or null, so
        /// ByName("Document") gives the single built-in entry.
        /// </summary>
        public static Template ByName(string name)
        {
            foreach(Template t in Templates)
            {
                if (t.Name == name) return t;
            }
            return null;
        }
        #endregion
    }
}
