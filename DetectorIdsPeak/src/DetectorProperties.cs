/*
 * Persists and collects per-camera detector information. LoadFromFile and SaveToFile move a
 * DetectorProperties to and from a JSON file. ReadoutFromDetector builds a new instance from an
 * open Detector: it takes the serial number and walks the first remote node map, copying each
 * category node and its sub-nodes. GetBinningFactor turns a bit-mask mode into a single binning
 * factor. Binning pairs a type label and index with a pixel size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PeldaRa.Library.Tools;
using System.Windows;

namespace DetectorIdsPeak
{
    public class DetectorProperties
    {
        /// <summary>
        /// Returns null on any failure instead of throwing. A missing file and unreadable JSON both
        /// end in the catch block.
        /// </summary>
        public static DetectorProperties LoadFromFile(string filename)
        {
            try
            {
                // check if file exist
                if (!System.IO.File.Exists(filename)) throw new Exception();

                // deserialize
                DetectorProperties info = JsonHelpers.CreateFromJsonFile<DetectorProperties>(filename);
                return info;
            }
            catch (Exception)
            {
                try
                {
                    // rename json file to flag default values will geerated
                    if (System.IO.File.Exists(filename)) System.IO.File.Move(filename, filename + ".backup");
                }
                catch (Exception)
                {
                }
                return null;
            }
        }

        /// <summary>
        /// Reports success as a bool. Any exception from writing the JSON gives false and is not
        /// rethrown.
        /// </summary>
        public bool SaveToFile(string filename)
        {
            try
            {
                // serialize
                JsonHelpers.WriteTextObject(filename, this);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public string SerialNumber = "";

        public List<string> Binnings = new List<string>();

        /// <summary>
        /// Read the properties and node categories from the connected camera
        /// </summary>
        /// <returns></returns>
        public static DetectorProperties ReadoutFromDetector(Detector detector)
        {
            // A detector that has not been opened has no device, so null is returned just as for a
            // null detector.
            if (detector == null || detector.device == null) return null;

            DetectorProperties info = new DetectorProperties();
            info.SerialNumber = detector.device.SerialNumber();

            // Only the first node map of the remote device is read. Nodes in any further maps are
            // not visited.
            var nodeMap = detector.device.RemoteDevice().NodeMaps()[0];
            var nodes = nodeMap.Nodes();

            List<NodeCategory> categories = new List<NodeCategory>();

            foreach (peak.core.nodes.Node nd in nodes)
            {
                Node node = new Node()
                {
                    Name = nd.Name(),
                    DisplayName = nd.DisplayName(),
                    Description = nd.Description(),
                    ToolTip = nd.ToolTip(),
                    Namespace = nd.Namespace(),
                    Type = nd.Type(),
                    Visibility = nd.Visibility(),
                    AccessStatus = nd.AccessStatus(),
                    IsFeature = nd.IsFeature(),
                    ParentNodeMap = nd.ParentNodeMap(),
                };

                // Category nodes get a separate NodeCategory with the same metadata copied again,
                // so that their children can be attached to it.
                if (node.Type == peak.core.nodes.NodeType.Category)
                {
                    NodeCategory nCat = new NodeCategory()
                    {
                        Name = nd.Name(),
                        DisplayName = nd.DisplayName(),
                        Description = nd.Description(),
                        ToolTip = nd.ToolTip(),
                        Namespace = nd.Namespace(),
                        Type = nd.Type(),
                        Visibility = nd.Visibility(),
                        AccessStatus = nd.AccessStatus(),
                        IsFeature = nd.IsFeature(),
                        ParentNodeMap = nd.ParentNodeMap(),
                    };
                    categories.Add(nCat);

                    // The category is looked up again by name to reach its sub-nodes. A sub-node
                    // that is itself a category is stored as a plain Node here, so only one level
                    // of children is attached.
                    var ncat = nodeMap.FindNodeCategory(node.Name);

                    var subNodes = ncat.SubNodes();

                    foreach (peak.core.nodes.Node sub in subNodes)
                    {
                        Node subNode = new Node()
                        {
                            Name = sub.Name(),
                            DisplayName = sub.DisplayName(),
                            Description = sub.Description(),
                            ToolTip = sub.ToolTip(),
                            Namespace = sub.Namespace(),
                            Type = sub.Type(),
                            Visibility = sub.Visibility(),
                            AccessStatus = sub.AccessStatus(),
                            IsFeature = sub.IsFeature(),
                            ParentNodeMap = sub.ParentNodeMap(),
                        };

                        nCat.SubNodes.Add(subNode);
                    }
                }
            }

            return info;
        }
        
        /// <summary>
        /// The masks are tested in a fixed order and the first hit wins, so that order decides the
        /// result when several bits are set. Mode 5 gives 5&amp;3=1, so the factor is 2. Mode 16
        /// fails the first test and gives 16&amp;48=16, so the factor is 3. Mode 60 matches 48
        /// before 12 and also gives 3. Mode 0 matches nothing and gives 1.
        /// </summary>
        public int GetBinningFactor(int mode)
        {
            if ((mode & 3) != 0)
                return 2;
            else if ((mode & 48) != 0)
                return 3;
            else if ((mode & 12) != 0)
                return 4;
            else if ((mode & 192) != 0)
                return 5;
            else if ((mode & 768) != 0)
                return 6;
            else if ((mode & 3072) != 0)
                return 8;
            else if ((mode & 12288) != 0)
                return 16;
            else
                return 1;
        }
    }

    public class Binning
    {
        public string Text
        {
            get
            {
                // The size is formatted with no decimals. Type "Binning" with a size of 640.4 by
                // 480 reads "Binning (640 x 480)".
                return this.Type + " (" + this.Size.Width.ToString("#0") + " x " + this.Size.Height.ToString("#0") + ")";
            }
        }

        public System.Windows.Size Size = new Size();
        public int Index = 0;
        public string Type = "";
    }
}
