/*
 * Choices for text encoding (hex, ASCII, binary) and sort direction.
 */
namespace PeldaRa.Library.Tools
{
    
    public enum EncodingType
    {
        Hex,
        Ascii,
        Binary
    }

    public enum OrderByDirection
    {
        Ascending,
        Descending,
    }
}
