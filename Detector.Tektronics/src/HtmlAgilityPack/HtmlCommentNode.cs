namespace HtmlAgilityPack
{
    #region Using directives


    #endregion

    /// <summary>
    /// Represents an HTML comment node.
    /// </summary>
    public class HtmlCommentNode : HtmlNode
    {
        internal HtmlCommentNode(HtmlDocument ownerdocument, int index)
            : base(HtmlNodeType.Comment, ownerdocument, index)
        {
        }
        string _comment;

        /// <summary>
        /// Gets or Sets the comment text of the node
        /// Will aways be the same as InnerHtml
        /// </summary>
        public string Comment
        {
            get
            {
                // Until a comment is set, the text comes from the base node's parsed HTML. After
                // that, the stored text replaces it.
                if (_comment == null)
                {
                    return base.InnerHtml;
                }
                return _comment;
            }
            set
            {
                _comment = value;
            }
        }

        /// <summary>
        /// Gets or Sets the value of the InnerHtml property of this node.
        /// </summary>
        public override string InnerHtml
        {
            get
            {
                if (_comment == null)
                {
                    return base.InnerHtml;
                }
                return _comment;
            }
            // Setting InnerHtml here only stores the comment text and does not change the base
            // node's HTML.
            set
            {
                _comment = value;
            }
        }

        /// <summary>
        /// Gets the value of the outer HTML of this node.
        /// </summary>
        public override string OuterHtml
        {
            get
            {
                if (_comment == null)
                {
                    return base.OuterHtml;
                }
                // A set comment is wrapped in comment delimiters. Otherwise the original outer
                // HTML, with its delimiters, is returned unchanged.
                return "<!--" + _comment + "-->";
            }
        }
    }
}
