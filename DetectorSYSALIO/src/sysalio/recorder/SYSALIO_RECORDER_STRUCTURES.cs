/*
 * Holds the recorder's compression parameter struct. It is laid out sequentially with 1-byte
 * packing, so its five doubles occupy 40 contiguous bytes in declaration order when marshalled.
 */
using sysalio.recorder;
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Windows;

namespace sysalio.recorder
{
    public static class SYSALIO_RECORDER_STRUCTURES
    {

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        public struct SYSALIO_Recorder_CompressionParams
        {
            public Double dGainK;
            public Double dDarkNoise_e;   
            public Double dDSNU_e;        
            public Double dPRNU_pct;      
            public Double dLightSourceNoise_pct;
            /// <summary>
            /// The arguments fill the fields in the same order as the fields are declared.
            /// </summary>
            public SYSALIO_Recorder_CompressionParams(double gain, double darkNoise, double dsnu, double prnu, double lightSourceNoise)
            {
                dGainK = gain;
                dDarkNoise_e = darkNoise;
                dDSNU_e = dsnu;
                dPRNU_pct = prnu;
                dLightSourceNoise_pct = lightSourceNoise;
            }
        };
    }
}
