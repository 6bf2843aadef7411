namespace PeldaRa.Hardware.LightSource
{
    /// <summary>
    /// Explicit values keep these numbers fixed even if the members are reordered.
    /// </summary>
    public enum Status { Unknown = 0, PowerOn = 1, LaserOn = 2, LaserLocked = 3, Error = 4 };
    public enum Type { Laser, CalibrationLamp, Cobolt, StarBright, Sapphire, omicron_cwa_l,
        // names used by the settings plug-in
        LDLS, HG50W, HG75W, HG105W }
}
