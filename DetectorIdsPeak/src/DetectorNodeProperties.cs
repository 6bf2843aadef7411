/*
 * Plain data holders for camera node metadata copied out of the peak node map. A NodeCategory is a
 * Node that also keeps a list of its child nodes.
 */
using System;
using System.Collections.Generic;
using PeldaRa.Library.Tools;
using System.Windows;
using peak.core.nodes;
using peak.core;

namespace DetectorIdsPeak
{
    public class Node
    {
        public string Name;
        public string DisplayName;
        public string Description;
        public string ToolTip;
        public NodeNamespace Namespace;
        public NodeType Type;
        public NodeVisibility Visibility;
        public NodeAccessStatus AccessStatus;
        public bool IsFeature;
        public peak.core.NodeMap ParentNodeMap;

        public override string ToString()
        {
            // Gives the node name and type joined by a semicolon, for example "Width;Integer" for
            // a node named Width of type Integer.
            return this.Name + ";" + this.Type.ToString();
        }
    }

    public class NodeCategory : Node
    {
        public List<Node> SubNodes = new List<Node>();
    }
}
