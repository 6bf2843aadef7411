namespace Setup.AutoAlignment
{
    /// <summary>
    /// How an align job searches the mirror: a full map of the range or a cross through the current position.
    /// </summary>
    public enum JobModes
    {
        Mapping,
        Cross
    }
}
