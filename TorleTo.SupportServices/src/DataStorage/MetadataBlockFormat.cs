using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using TorleTo.Utility;

namespace TorleTo.DataStorage {
  public sealed class MetadataBlockFormat : IEquatable<MetadataBlockFormat> {
    /// <summary>Gets the empty metadata block format.</summary>
    public static MetadataBlockFormat Empty { get { return empty_; } }

    /// <remarks>
    /// This overload sets the stride to the sum of stride lengths of the members of
    /// <paramref name="metadataFormats"/>. Use the other overload to specify a stride larger than that.
    /// </remarks>
    public MetadataBlockFormat(IEnumerable<MetadataFormat> metadataFormats) :
      this(metadataFormats != null ? metadataFormats.ToList().AsReadOnly() : null) { }

    public MetadataBlockFormat(IEnumerable<MetadataFormat> metadataFormats, int stride) :
      this(metadataFormats != null ? metadataFormats.ToList().AsReadOnly() : null, (int?)stride) { }

    /// <summary>
    /// Gets a new <see cref="MetadataBlockFormat"/> composed of this instance with one or both of the properties
    /// changed to the specified values.
    /// </summary>
    /// <remarks>
    /// <para>
    /// When the <paramref name="metadataFormats"/> is specified without a <paramref name="stride"/>, the method
    /// calculates the value of <paramref name="stride"/> as the sum of strides of
    /// <paramref name="metadataFormats"/> if that sum is different from the <see cref="Stride"/>.
    /// </para>
    /// <para>
    /// If both <paramref name="metadataFormats"/> and <paramref name="stride"/>, but the new value of
    /// <paramref name="stride"/> is smaller than the sum of strides of <paramref name="metadataFormats"/>,
    /// either directly or implicitly from this <see cref="MetadataFormats">MetadataFormats</see>, then
    /// <see cref="ArgumentOutOfRangeException"/> is thrown.
    /// </para>
    /// </remarks>
    public MetadataBlockFormat With(
      IEnumerable<MetadataFormat> metadataFormats = default(IEnumerable<MetadataFormat>), int? stride = null) {
      var newMetadataFormats =
        (metadataFormats == null) ? null :
        ((metadataFormats == MetadataFormats) || metadataFormats.SequenceEqual(MetadataFormats)) ? MetadataFormats :
        metadataFormats.ToList().AsReadOnly();

      if (!stride.HasValue) {
        int newSize = GetSize(newMetadataFormats ?? MetadataFormats);
        int currentSize = Size;
        int currentStride = Stride;

        Assume.That(currentSize <= currentStride);

        if (newSize != currentStride) stride = newSize;
      }

      if ((newMetadataFormats != null) && (newMetadataFormats != MetadataFormats) || stride.HasValue && (stride.Value != Stride)) {
        return new MetadataBlockFormat(newMetadataFormats ?? MetadataFormats, (int?)(stride ?? Stride));
      }

      return this;
    }

    /// <summary>Gets a read-only collection of <see cref="MetadataFormat"/> objects in this instance.</summary>
    /// <value>A readonly collection of <see cref="MetadataFormat"/> objects in this instance.</value>
    public ReadOnlyCollection<MetadataFormat> MetadataFormats { get; private set; }

    /// <summary>
    /// Gets the actual total length of <see cref="MetadataFormat">metadata formats</see> in this instance in bytes.
    /// </summary>
    /// <value>The actual total length of metadata formats in this instance in bytes.</value>
    public int Size { get; private set; }

    /// <summary>Gets the total length of the metadata block of each frame in bytes.</summary>
    /// <value>the total length of the metadata block of each frame in bytes.</value>
    public int Stride { get; private set; }

    /// <inheritdoc/>
    public override bool Equals(object obj) { return Equals(obj as MetadataBlockFormat); }

    /// <inheritdoc/>
    public override int GetHashCode() {
      return unchecked(MetadataFormats.Count.GetHashCode() ^ Size);
    }

    [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object,System.Object)",
      Justification = "Only debug information. Culture is irrelevant.")]
    public override string ToString() {
      return string.Format("{0}, {1}/{2} total bytes",
                           (MetadataFormats.Count == 1) ? MetadataFormats[0].ToString() :
                                                          string.Format("{0} items", MetadataFormats.Count),
                           Size, Stride);
    }

    public static bool operator ==(MetadataBlockFormat a, MetadataBlockFormat b) {
      if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return ReferenceEquals(a, b);
      return a.Equals(b);
    }

    public static bool operator !=(MetadataBlockFormat a, MetadataBlockFormat b) { return !(a == b); }

    public bool Equals(MetadataBlockFormat other) {
      if (ReferenceEquals(other, null)) return false;
      if (ReferenceEquals(this, other)) return true;
      return (Size == other.Size) && (Stride == other.Stride) &&
             ((MetadataFormats == other.MetadataFormats) || MetadataFormats.SequenceEqual(other.MetadataFormats));
    }

    private MetadataBlockFormat(ReadOnlyCollection<MetadataFormat> metadataFormats, int? stride = null) {
      if (metadataFormats == null) throw new ArgumentNullException("metadataFormats");

      int newSize = GetSize(metadataFormats);

      if (!stride.HasValue) stride = newSize;

      if ((stride < newSize) && stride.HasValue) {
        throw new ArgumentOutOfRangeException("stride", stride, "Stride must be greater than or equal to " +
                                              "the total metadata stride in bytes.");
      }

      if (newSize == 0) {
        if ((stride != 0) || (stride == default(int?))) {
          throw new ArgumentOutOfRangeException("stride", stride, "Stride must be zero if no metadata formats.");
        }
      }

      MetadataFormats = metadataFormats;

      Size = newSize;
      Stride = stride.Value;
    }

    private static int GetSize(ReadOnlyCollection<MetadataFormat> metadataFormats) {
      return metadataFormats.Sum(f => f.Stride);
    }

    private static readonly MetadataBlockFormat empty_ = new MetadataBlockFormat(Enumerable.Empty<MetadataFormat>());
  }
}
