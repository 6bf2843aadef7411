namespace TorleTo.DataStorage
{
    using System;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>Describes the layout of data for a type of frame metadata.</summary>
    [SuppressMessage("Microsoft.Security", "CA2104:DoNotDeclareReadOnlyMutableReferenceTypes",
        Justification = "Implementors will not create mutable fields with format types.")]
    public abstract class MetadataFormat : IEquatable<MetadataFormat>
    {
        /// <summary>
        /// Static fields initialize in textual order, so these must stay above commonFormats_,
        /// which would otherwise capture nulls.
        /// </summary>
        static readonly PrimitiveMetadataFormat
            frameTrackingNumber_ = new PrimitiveMetadataFormat("FrameTrackingNumber", typeof(long), 64, 8);
        /// <summary>
        /// Delay and width share the group name "GateTracking" and differ only in their component
        /// name.
        /// </summary>
        static readonly ComponentMetadataFormat
            gateTrackingDelay_ = new ComponentMetadataFormat("GateTracking", "Delay", typeof(double), 64, 8),
            gateTrackingWidth_ = new ComponentMetadataFormat("GateTracking", "Width", typeof(double), 64, 8),
            modulationTrackingPhase_ = new ComponentMetadataFormat("ModulationTracking", "Phase", typeof(double), 64, 8);
        /// <summary>
        /// The backing array is typed PrimitiveMetadataFormat[], so every entry, component formats
        /// included, must convert to PrimitiveMetadataFormat. CommonFormats holds the same
        /// instances that the named properties return.
        /// </summary>
        static readonly ReadOnlyCollection<MetadataFormat>
            commonFormats_ = new ReadOnlyCollection<MetadataFormat>(new PrimitiveMetadataFormat[]
            {
                frameTrackingNumber_,
                gateTrackingDelay_, gateTrackingWidth_, modulationTrackingPhase_
            });

        /// <summary>Gets a common primitive metadata format for tracking the current frame number.</summary>
        public static PrimitiveMetadataFormat FrameTrackingNumber => frameTrackingNumber_;

        /// <summary>Gets a common component metadata format for tracking the gate delay time.</summary>
        public static ComponentMetadataFormat GateTrackingDelay => gateTrackingDelay_;

        /// <summary>Gets a common component metadata format for tracking the gate width time.</summary>
        public static ComponentMetadataFormat GateTrackingWidth => gateTrackingWidth_;

        /// <summary>Gets a common component metadata format for tracking the modulation phase.</summary>
        public static ComponentMetadataFormat ModulationTrackingPhase => modulationTrackingPhase_;

        /// <summary>Gets a collection of all predefined metadata formats.</summary>
        public static ReadOnlyCollection<MetadataFormat> CommonFormats => commonFormats_;

        /// <summary>Gets the name of this metadata format.</summary>
        public string Name { get; private set; }

        /// <summary>Gets the size in bytes of this metadata format.</summary>
        public int Size { get; private set; }

        /// <summary>Gets the stride in bytes of this metadata format.</summary>
        public int Stride { get; private set; }

        /// <summary>Determines whether an object is equal to another.</summary>
        /// <param name="obj">The object to be examined.</param>
        /// <returns><see langword="true"/> if <paramref name="obj"/> is an identical metadata format.</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "Null ok here.")]
        public override bool Equals(object obj) => Equals(obj as MetadataFormat);

        /// <summary>Gets a hash code for this metadata format.</summary>
        /// <returns>An integer hash code for this metadata format.</returns>
        public override int GetHashCode() => Name.GetHashCode() ^ Size ^ (Stride << 16);

        /// <summary>Gets a text summary of this metadata format.</summary>
        /// <returns>A string containing the format name and size.</returns>
        public override string ToString() => string.Format("{0}, {1}/{2} bytes", Name, Size, Stride);


        /// <summary>Determines whether two objects are identical.</summary>
        /// <param name="a">The first metadata format to compare.</param>
        /// <param name="b">The second metadata format to compare.</param>
        /// <returns><see langword="true"/> if <paramref name="a"/> and <paramref name="b"/> are identical.</returns>
        public static bool operator ==(MetadataFormat a, MetadataFormat b)
        {
            // Two nulls are equal and a null against an instance is not.
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) { return ReferenceEquals(a, b); }
            return a.Equals(b);
        }

        /// <summary>Determines whether two objects are not identical.</summary>
        /// <param name="a">The first metadata format to compare.</param>
        /// <param name="b">The second metadata format to compare.</param>
        /// <returns><see langword="false"/> if <paramref name="a"/> and <paramref name="b"/> are identical.</returns>
        public static bool operator !=(MetadataFormat a, MetadataFormat b) => !(a == b);


        /// <summary>Determines whether this metadata format is identical to another.</summary>
        /// <param name="other">A metadata format to compare with this metadata format.</param>
        /// <returns><see langword="true"/> if the type and size are identical.</returns>
        public virtual bool Equals(MetadataFormat other)
        {
            // This method is virtual so derived formats can compare more. The base check ignores
            // runtime type, so two different derived types with equal Name, Size and Stride
            // compare equal unless one overrides this.
            if (ReferenceEquals(other, null)) { return false; }
            if (ReferenceEquals(this, other)) { return true; }
            return Name == other.Name && Size == other.Size && Stride == other.Stride;
        }

        /// <summary>Initializes a new instance of <see cref="MetadataFormat"/> using the specified name and size.</summary>
        /// <param name="name">The identifying name for the metadata format.</param>
        /// <param name="size">The size of the metadata value in bytes.</param>
        /// <exception cref="ArgumentNullException"><paramref name="name"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentException"><paramref name="name"/> is empty.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="size"/> is zero or negative.</exception>
        protected MetadataFormat(string name, int size) : this(name, size, size) {}
        
        /// <summary>Initializes a new instance of <see cref="MetadataFormat"/> using the specified name, size and stride.</summary>
        /// <param name="name">The identifying name for the metadata format.</param>
        /// <param name="size">The size of the metadata value in bytes.</param>
        /// <param name="stride">The stride of the metadata in bytes.</param>
        /// <exception cref="ArgumentNullException"><paramref name="name"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentException"><paramref name="name"/> is empty.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="size"/> is zero or negative.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="stride"/> is less than the metadata size.</exception>
        protected MetadataFormat(string name, int size, int stride)
        {
            // Name is checked for null before empty, so each failure raises its own exception
            // type.
            if (name == null) { throw new ArgumentNullException("name"); }
            if (name == string.Empty) { throw new ArgumentException("Name cannot be empty.", "name"); }
            // Size must be at least one byte. The two-argument constructor passes the size as the
            // stride, which gives a packed format.
            if (size < 1) { throw new ArgumentOutOfRangeException("size", size, "Size must be positive."); }
            // Any stride beyond the size is padding after the value. For example, size 8 with
            // stride 16 leaves 8 padding bytes.
            if (stride < size)
            {
                throw new ArgumentOutOfRangeException("stride", stride,
                    "Stride must be greater than or equal to the size.");
            }
            Name = name;
            Size = size;
            Stride = stride;
        }
    }
}
