using System;
using System.Xml.XPath;

namespace HtmlAgilityPack {
    /// <summary>
    ///     Defines the HTML quote characters that may be used to define an attribute value.
    /// </summary>
    public enum AttributeValueQuote {
        /// <summary>
        ///     The attribute value is surrounded by single quotes.
        /// </summary>
        SingleQuote = 0,

        /// <summary>
        ///     The attribute value is surrounded by double quotes.
        /// </summary>
        DoubleQuote = 1,
    }

    /// <summary>
    ///     Represents the type of an HTML node.
    /// </summary>
    public enum HtmlNodeType {
        /// <summary>
        ///     The document object that, as the root of the document tree, provides access to the entire HTML document.
        /// </summary>
        Document = 0,

        /// <summary>
        ///     Represents an element node.
        /// </summary>
        Element = 1,

        /// <summary>
        ///     Represents the content of a comment.
        /// </summary>
        Comment = 2,

        /// <summary>
        ///     Represents the text content.
        /// </summary>
        Text = 3,
    }

    /// <summary>
    ///     Represents the type of a mixed code document fragment.
    /// </summary>
    public enum MixedCodeDocumentFragmentType {
        /// <summary>
        ///     Code fragment.
        /// </summary>
        Code = 0,

        /// <summary>
        ///     Text fragment.
        /// </summary>
        Text = 1,
    }

    /// <summary>
    ///     Defines the list of possible error codes returned by the parser.
    /// </summary>
    public enum HtmlParseErrorCode {
        /// <summary>
        ///     A tag was not closed.
        /// </summary>
        TagNotClosed = 0,

        /// <summary>
        ///     A tag was not opened.
        /// </summary>
        TagNotOpened = 1,

        /// <summary>
        ///     Detected charset mismatch.
        /// </summary>
        CharsetMismatch = 2,

        /// <summary>
        ///     End tag is not required.
        /// </summary>
        EndTagNotRequired = 3,

        /// <summary>
        ///     End tag is invalid here.
        /// </summary>
        EndTagInvalidHere = 4,
    }

    /// <summary>
    ///     Represents the behavior of the element on close.
    /// </summary>
    [Flags]
    public enum HtmlElementFlag {
        /// <summary>
        ///     Text inside the tag will not be parsed by the HTML parser.
        /// </summary>
        CData = 1,

        /// <summary>
        ///     No end tag will be generated if missing.
        /// </summary>
        Empty = 2,

        /// <summary>
        ///     Element will be forced to initially closed.
        /// </summary>
        Closed = 4,

        /// <summary>
        ///     Element can overlap itself, like font tag.
        /// </summary>
        CanOverlap = 8,
    }

}
