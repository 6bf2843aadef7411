// Stand-in for the IDS peak .NET API (ids_peak_dotnet): no camera is attached, so the device manager lists no device and every device call throws.
using System;
using System.Collections;
using System.Collections.Generic;
using peak.core;
using peak.core.nodes;

namespace peak
{
    public static class Library
    {
        /// <summary>
        /// Initialize does nothing in this stub. The IDS peak library must be initialized this way
        /// before any other call, and Close, also empty here, releases it.
        /// </summary>
        public static void Initialize() { }
        public static void Close() { }
    }

    public class DeviceManager
    {
        private static readonly DeviceManager instance = new DeviceManager();
        private DeviceManager() { }

        public static DeviceManager Instance() => instance;
        /// <summary>
        /// Update does nothing in this stub. In IDS peak it searches the system for cameras and
        /// refreshes the list that Devices returns, so here Devices stays empty even after Update.
        /// </summary>
        public void Update() { }
        /// <summary>No camera is attached: the list is empty.</summary>
        public DeviceDescriptorCollection Devices() => new DeviceDescriptorCollection();
    }
}

namespace peak.core
{
    public enum DeviceAccessType { Control }
    public enum DataStreamFlushMode { DiscardAll }
    public enum AcquisitionStopMode { Default }

    /// <summary>The error of every call that needs a camera.</summary>
    public class NoDeviceException : InvalidOperationException
    {
        public NoDeviceException() : base("No IDS peak camera is attached.") { }
    }

    /// <summary>A read-only list that callers index and enumerate.</summary>
    public class ReadOnlyList<T> : IEnumerable<T>
    {
        private readonly List<T> items = new List<T>();
        public T this[int index] => items[index];
        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    public class DeviceDescriptorCollection : ReadOnlyList<DeviceDescriptor> { }
    public class DataStreamDescriptorCollection : ReadOnlyList<DataStreamDescriptor> { }
    public class NodeMapCollection : ReadOnlyList<NodeMap> { }
    public class BufferCollection : ReadOnlyList<Buffer> { }

    public class DeviceDescriptor
    {
        private DeviceDescriptor() { }
        public bool IsOpenable(DeviceAccessType accessType) => throw new NoDeviceException();
        public string SerialNumber() => throw new NoDeviceException();
        public Device OpenDevice(DeviceAccessType accessType) => throw new NoDeviceException();
    }

    public class Device : IDisposable
    {
        private Device() { }
        public string SerialNumber() => throw new NoDeviceException();
        public RemoteDevice RemoteDevice() => throw new NoDeviceException();
        public DataStreamDescriptorCollection DataStreams() => throw new NoDeviceException();
        public void Dispose() { }
    }

    public class RemoteDevice
    {
        private RemoteDevice() { }
        public NodeMapCollection NodeMaps() => throw new NoDeviceException();
    }

    public class DataStreamDescriptor
    {
        private DataStreamDescriptor() { }
        public DataStream OpenDataStream() => throw new NoDeviceException();
    }

    public class DataStream
    {
        private DataStream() { }
        public void Flush(DataStreamFlushMode mode) => throw new NoDeviceException();
        public BufferCollection AnnouncedBuffers() => throw new NoDeviceException();
        public void RevokeBuffer(Buffer buffer) => throw new NoDeviceException();
        public ulong NumBuffersAnnouncedMinRequired() => throw new NoDeviceException();
        public Buffer AllocAndAnnounceBuffer(uint size) => throw new NoDeviceException();
        public void QueueBuffer(Buffer buffer) => throw new NoDeviceException();
        public void StartAcquisition() => throw new NoDeviceException();
        public void StopAcquisition(AcquisitionStopMode mode) => throw new NoDeviceException();
        public Buffer WaitForFinishedBuffer(ulong timeoutMilliseconds) => throw new NoDeviceException();
    }

    public class Buffer
    {
        private Buffer() { }
        public ulong Width() => throw new NoDeviceException();
        public ulong Height() => throw new NoDeviceException();
        public ulong PixelFormat() => throw new NoDeviceException();
        public IntPtr BasePtr() => throw new NoDeviceException();
        public ulong Size() => throw new NoDeviceException();
    }

    public class NodeMap
    {
        private NodeMap() { }
        public T FindNode<T>(string name) where T : Node => throw new NoDeviceException();
        public bool HasNode(string name) => throw new NoDeviceException();
        public NodeCollection Nodes() => throw new NoDeviceException();
        public CategoryNode FindNodeCategory(string name) => throw new NoDeviceException();
    }
}

namespace peak.core.nodes
{
    public enum NodeType { Category }
    public enum NodeAccessStatus { NotAvailable, NotImplemented }
    public enum NodeNamespace { }
    public enum NodeVisibility { }

    public class NodeCollection : ReadOnlyList<Node> { }
    public class EnumerationEntryNodeCollection : ReadOnlyList<EnumerationEntryNode> { }

    /// <summary>A camera feature; nodes exist only on a camera, so none is ever made here.</summary>
    public abstract class Node
    {
        internal Node() { }
        public string Name() => throw new NoDeviceException();
        public string DisplayName() => throw new NoDeviceException();
        public string Description() => throw new NoDeviceException();
        public string ToolTip() => throw new NoDeviceException();
        public NodeNamespace Namespace() => throw new NoDeviceException();
        public NodeType Type() => throw new NoDeviceException();
        public NodeVisibility Visibility() => throw new NoDeviceException();
        public NodeAccessStatus AccessStatus() => throw new NoDeviceException();
        public bool IsFeature() => throw new NoDeviceException();
        public NodeMap ParentNodeMap() => throw new NoDeviceException();
    }

    public class IntegerNode : Node
    {
        private IntegerNode() { }
        public long Value() => throw new NoDeviceException();
        public void SetValue(long value) => throw new NoDeviceException();
        public long Minimum() => throw new NoDeviceException();
        public long Maximum() => throw new NoDeviceException();
    }

    public class FloatNode : Node
    {
        private FloatNode() { }
        public double Value() => throw new NoDeviceException();
        public void SetValue(double value) => throw new NoDeviceException();
        public double Minimum() => throw new NoDeviceException();
        public double Maximum() => throw new NoDeviceException();
        public bool HasConstantIncrement() => throw new NoDeviceException();
        public double Increment() => throw new NoDeviceException();
    }

    public class BooleanNode : Node
    {
        private BooleanNode() { }
        public bool Value() => throw new NoDeviceException();
        public void SetValue(bool value) => throw new NoDeviceException();
    }

    public class EnumerationNode : Node
    {
        private EnumerationNode() { }
        public void SetCurrentEntry(string symbolicValue) => throw new NoDeviceException();
        public EnumerationEntryNodeCollection Entries() => throw new NoDeviceException();
    }

    public class EnumerationEntryNode : Node
    {
        private EnumerationEntryNode() { }
        public string SymbolicValue() => throw new NoDeviceException();
    }

    public class CommandNode : Node
    {
        private CommandNode() { }
        public void Execute() => throw new NoDeviceException();
        public void WaitUntilDone() => throw new NoDeviceException();
    }

    public class CategoryNode : Node
    {
        private CategoryNode() { }
        public NodeCollection SubNodes() => throw new NoDeviceException();
    }
}

namespace std
{
    // Detector.cs imports this namespace but uses none of its members.
    internal static class NamespaceAnchor { }
}
