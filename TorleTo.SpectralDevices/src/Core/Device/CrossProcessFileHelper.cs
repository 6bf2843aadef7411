/*
 * Keeps a shared XML file of devices so that callers sharing the mutex and file see the same open
 * and connection state. The file holds one Device element per serial number, with InUse and
 * IsConnected flags. Each internal method holds the mutex through Lock for its whole read or write
 * and releases it in a finally block. InitializeCrossProcessFile writes an empty Spectral/Devices
 * skeleton. UpdateOrAddDevice inserts or refreshes an entry, and the small setters such as Connect
 * or FreeDevice change one flag of an existing entry. Lookups use the first Device whose
 * SerialNumber matches.
 */
namespace TorleTo.SpectralDevices.Core.Device
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Xml;
    using System.Xml.Linq;

class CrossProcessFileHelper
{
    /// <summary>
    /// Serializes access to the file. Lock waits on it with no timeout, so a holder that never
    /// releases it blocks every other caller.
    /// </summary>
    private Mutex xpMutex_;
    private String xpFilename_;

    /// <summary>
    /// Skeleton written by InitializeCrossProcessFile, and by AddDevice when the loaded document
    /// has no root element.
    /// </summary>
    internal static string firstXmlAccess = @"<?xml version=""1.0"" encoding=""utf-8""?>" +
                                            "<Spectral>" +
                                            "<Devices></Devices>" +
                                            "</Spectral>";
    internal CrossProcessFileHelper(Mutex mutex, String fileName)
        {
            xpMutex_ = mutex;
            xpFilename_ = fileName;
        }

        /// <summary>
        /// Unlike GetDocument, XDocument.Load throws when the file is missing, so the file has to
        /// exist first. The Select is deferred and runs in the foreach while the mutex is held.
        /// Each Device needs all five child elements, or Value is read from null. A flag counts as
        /// set only for the exact text "true". The stored monoEnum is not read, so the returned
        /// tags carry 0.
        /// </summary>
        internal List<CrossProcessDevice> GetDevices()
        {
            var devs = new List<CrossProcessDevice>();
            Lock();
            try
            {
                var xmlDoc = XDocument.Load(xpFilename_);
                if (xmlDoc != null)
                {
                    var devices = xmlDoc.Descendants( "Device" ).Select( devXml => new
                    {
                        ModelName = devXml.Element( "ModelName" ).Value,
                        SerialNumber = devXml.Element( "SerialNumber" ).Value,
                        PortName = devXml.Element( "PortName" ).Value,
                        IsConnected = devXml.Element( "IsConnected" ).Value,
                        InUse = devXml.Element( "InUse" ).Value
                    } );
                    foreach (var dev in devices)
                    {
                        var dummyTag = new Tag( dev.ModelName, dev.SerialNumber, dev.PortName, 0 );
                        var cpdev = new CrossProcessDevice( dummyTag, dev.InUse == "true", dev.IsConnected == "true" );
                        devs.Add( cpdev );
                    }
                }
            }
            finally
            {
                Unlock();
            }
            return devs;
        }

        private void Lock()
        {
            xpMutex_.WaitOne();
        }

        /// <summary>
        /// ReleaseMutex must run on the thread that called Lock, which is why each caller pairs the
        /// two in one try/finally.
        /// </summary>
        private void Unlock()
        {
            xpMutex_.ReleaseMutex();
        }

        /// <summary>
        /// Falls back to the skeleton only when the document has no root element at all; a document
        /// whose root lacks /Spectral/Devices leaves root null. The new Device holds InUse and
        /// IsConnected first, then the tag's ModelName, SerialNumber, PortName and monoEnum. An
        /// IOException on save is caught, so the call returns normally even if nothing reached
        /// disk.
        /// </summary>
        private void AddDevice(XmlDocument xmlDoc, Tag toAdd, Boolean inUse, Boolean isConnected)
        {
            var root = xmlDoc.SelectSingleNode("/Spectral/Devices");
            if (root == null && xmlDoc.DocumentElement == null)
            {
                xmlDoc.LoadXml(firstXmlAccess);
                root = xmlDoc.SelectSingleNode("/Spectral/Devices");
            }

            var newNode = xmlDoc.CreateElement("Device");
            newNode.InnerXml = "<InUse>" + (inUse ? "true" : "false") +
                        "</InUse>" + "<IsConnected>" + (isConnected ? "true" : "false") + "</IsConnected>" + toAdd.ToXml();

            root.AppendChild(newNode);

            try
            {
                xmlDoc.Save(xpFilename_);
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// Edits the first matching entry and saves only if a flag's text differs. For example,
        /// with stored InUse false and IsConnected true, a call of (true, true) rewrites only InUse
        /// and saves once. Missing child elements are skipped.
        /// </summary>
        private void UpdateDevice(XmlDocument xmlDoc, Tag toUpdate, Boolean inUse, Boolean isConnected)
        {
            var saved = false;
            var node = xmlDoc.SelectSingleNode("/Spectral/Devices/Device [SerialNumber='" + toUpdate.SerialNumber + "']/InUse");
            if (node != null)
            {
                if (node.InnerText != (inUse ? "true" : "false"))
                {
                    saved = true;
                    node.InnerText = inUse ? "true" : "false";
                }
            }
            var node2 = xmlDoc.SelectSingleNode("/Spectral/Devices/Device [SerialNumber='" + toUpdate.SerialNumber + "']/IsConnected");
            if (node2 != null)
            {
                if (node2.InnerText != (isConnected ? "true" : "false"))
                {
                    saved = true;
                    node2.InnerText = isConnected ? "true" : "false";
                }
            }

            //save only if changed
            if (saved)
            {
                try
                {
                    xmlDoc.Save(xpFilename_);
                }
                catch (IOException)
                {
                }
            }
        }

        /// <summary>
        /// With XmlResolver set to null, external DTDs and entities are not fetched while loading.
        /// </summary>
        private XmlDocument GetDocument()
        {
            var xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            // A missing file yields an empty document, so later lookups find nothing and updates
            // are skipped.
            if (File.Exists(xpFilename_))
            {
                xmlDoc.Load(xpFilename_);
            }
            return xmlDoc;
        }

        /// <summary>
        /// Returns the document together with the node, so the caller can save the same document
        /// after changing the node.
        /// </summary>
        private XmlDocument GetNode(String serialNumber, string nodeName, out XmlNode xmlNode)
        {
            var xmlDoc = GetDocument();
            xmlNode = xmlDoc.SelectSingleNode("/Spectral/Devices/Device [SerialNumber='" + serialNumber + "']/" + nodeName);
            return xmlDoc;
        }

        /// <summary>
        /// A null node or unchanged text writes nothing. Unlike AddDevice and UpdateDevice, an
        /// IOException from Save is not caught here; it reaches the caller after the caller's
        /// finally releases the mutex.
        /// </summary>
        private void SetNodeValue(XmlDocument xmlDoc, XmlNode xmlNode, string newValue)
        {
            if (xmlNode != null && xmlNode.InnerText != newValue)
            {
                xmlNode.InnerText = newValue;
                xmlDoc.Save(xpFilename_);
            }
        }

        /// <summary>
        /// A serial number with no Device entry is appended; otherwise its flags are updated in
        /// place. The result is true whenever the method returns, and load failures arrive as
        /// exceptions.
        /// </summary>
        internal Boolean UpdateOrAddDevice(Tag tag, Boolean inUse, Boolean isConnected)
        {
            Boolean someErrorsOccurred = false;
            Lock();
            try
            {
                var xmlDoc = GetDocument();
                if (xmlDoc != null)
                {
                    var node =
                        xmlDoc.SelectSingleNode("/Spectral/Devices/Device [SerialNumber='" + tag.SerialNumber + "']");
                    if (node == null)
                    {
                        AddDevice(xmlDoc, tag, inUse, isConnected);
                    }
                    else
                    {
                        UpdateDevice(xmlDoc, tag, inUse, isConnected);
                    }
                }
            }
            finally
            {
                Unlock();
            }
            return !someErrorsOccurred;
        }

        /// <summary>
        /// Reports false when the file or the entry is missing, or when the text is anything but
        /// "true".
        /// </summary>
        internal Boolean IsConnected(string serialNumber)
        {
            var isConnected = false;
            Lock();
            try
            {
                XmlNode connectionNode = null;
                GetNode(serialNumber, "IsConnected", out connectionNode);
                if (connectionNode != null)
                {
                    isConnected = connectionNode.InnerText == "true";
                }
            }
            finally
            {
                Unlock();
            }
            return isConnected;
        }

        /// <summary>
        /// Connect, Disconnect, UseDevice and FreeDevice only edit an existing entry; an unknown
        /// serial number leaves the file untouched.
        /// </summary>
        internal void Connect( string serialNumber )
        {
            Lock();
            try
            {
                XmlNode connectionNode = null;
                var xmlDoc = GetNode(serialNumber, "IsConnected", out connectionNode);
                SetNodeValue(xmlDoc, connectionNode, "true");
            }
            finally
            {
                Unlock();
            }
        }

        internal void Disconnect(string serialNumber)
        {
            Lock();
            try
            {
                XmlNode connectionNode = null;
                var xmlDoc = GetNode(serialNumber, "IsConnected", out connectionNode);
                SetNodeValue(xmlDoc, connectionNode, "false");
            }
            finally
            {
                Unlock();
            }
        }

        internal void UseDevice(String serialNumber)
        {
            Lock();
            try
            {
                XmlNode connectionNode = null;
                var xmlDoc = GetNode(serialNumber, "InUse", out connectionNode);
                SetNodeValue(xmlDoc, connectionNode, "true");
            }
            finally
            {
                Unlock();
            }
        }

        internal void FreeDevice(string serialNumber)
        {
            Lock();
            try
            {
                XmlNode connectionNode = null;
                var xmlDoc = GetNode(serialNumber, "InUse", out connectionNode);
                SetNodeValue(xmlDoc, connectionNode, "false");
            }
            finally
            {
                Unlock();
            }
        }

        /// <summary>
        /// One lock covers the whole list, but the file is loaded, and saved if changed, once per
        /// device.
        /// </summary>
        internal void FreeDevices(List<SpectralDevice> devices)
        {
            Lock();
            try
            {
                foreach (var dev in devices)
                {
                    XmlNode connectionNode = null;
                    var xmlDoc = GetNode(dev.SerialNumber, "InUse", out connectionNode);
                    SetNodeValue(xmlDoc, connectionNode, "false");
                }
            }
            finally
            {
                Unlock();
            }
        }

        /// <summary>
        /// Overwrites any existing file, dropping every entry; save failures are not caught.
        /// </summary>
        internal void InitializeCrossProcessFile()
        {
            Lock();
            try
            {
                //Create xml doc
                var xmlDoc = new XmlDocument();

                xmlDoc.LoadXml(firstXmlAccess);

                //save the root xml out to a file
                xmlDoc.Save(xpFilename_);
            }
            finally
            {
                Unlock();
            }
        }

    }
}
