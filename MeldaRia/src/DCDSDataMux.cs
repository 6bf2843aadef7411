/*
 * Plain container of independent boolean selection flags, all false on construction, with no
 * behaviour of its own.
 */
using System;

namespace MeldaRia
{
    public class DCDSDataMux
    {
        public Boolean ClampedData;
        public Boolean CDSData;
        public Boolean DarkAvg;
        public Boolean RefAvgSig;
        public Boolean TestData;
        public Boolean SigAvgSig;
        public Boolean RefLevelRaw;
        public Boolean SigLevelRaw;

        // methods
        public DCDSDataMux() { }
    }
}
