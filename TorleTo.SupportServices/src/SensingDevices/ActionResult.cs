/*
 * Declares the value sets for trigger behavior, trigger source, trigger connection, input
 * termination and vacuum level. Each enum reserves zero as UninitializedEnum, hidden from
 * IntelliSense, so a field left at its default value stays distinct from every real setting. The
 * numbers are given explicitly and in TriggerResponse and TriggerSource do not follow the listing
 * order, so casts and comparisons must rely on the numbers, not on the position.
 */
namespace TorleTo.SensingDevices {
    
    public enum TriggerDetermination {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        UninitializedEnum = 0,
        
        PositivePolarity = 1,
        
        NegativePolarity = 2,
        
        RisingEdge = 3,
        
        FallingEdge = 4,
        
        AlternatingEdgeRising = 5,
        
        AlternatingEdgeFalling = 6,
    }
    
    public enum TriggerResponse {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        UninitializedEnum = 0,
        
        NoResponse = 1,
        
        /// <summary>
        /// Numbered 5 yet listed second, so ordering by value puts it after
        /// ExposeDuringTriggerPulse (4) and before GatePerTrigger (6).
        /// </summary>
        StartOnSingleTrigger = 5,
        
        ReadoutPerTrigger = 2,
        
        ShiftPerTrigger = 3,
        
        GatePerTrigger = 6,
        
        ExposeDuringTriggerPulse = 4,
    }
    
    public enum TriggerSource {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        UninitializedEnum = 0,
        
        /// <summary>
        /// The numbers run in reverse of the listing: None is 3 and External is 1.
        /// </summary>
        None = 3,
        
        Internal = 2,
        
        External = 1,
    }
    
    public enum TriggerStatus {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        UninitializedEnum = 0,
        
        NotConnected = 1,
        
        Connected = 2,
    }
    
    public enum TriggerTermination {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        UninitializedEnum = 0,
        
        FiftyOhms = 1,
        
        HighImpedance = 2,
    }
    
    public enum VacuumStatus {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        UninitializedEnum = 0,
        
        Sufficient = 1,
        
        Low = 2,
    }
}
