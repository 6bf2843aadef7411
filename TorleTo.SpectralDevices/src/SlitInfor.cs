/*
 * Immutable record of one optical port on a monochromator: its location, name, type, the owning
 * device's tag and an optional shutter type, all set once in the constructor and exposed
 * read-only. Compare treats two records as the same port when device enum, location, type and name
 * all match.
 */
#region Using Statements

using System;

using TorleTo.Interop;
using TorleTo.Interop.Arc.Monochromator;

#endregion // Using Statements

namespace TorleTo.SpectralDevices
    {
    class SlitInfor
        {
        private OpticalPortType slitType;
        private String slitName;
        private Tag MonoTag;
        private OpticalPortLocation diverterPosition;
        private OpticalPortShutterType? shutterType;
        
        public OpticalPortShutterType? ShutterType
            {
            get { return shutterType; }
            }

        public SlitInfor(OpticalPortLocation slitLocation, String slitName, OpticalPortType slitType, Tag tag, OpticalPortShutterType? shutterType = null)
            {
            this.diverterPosition = slitLocation;
            this.slitName = slitName;
            this.slitType = slitType;
            this.MonoTag = tag;
            this.shutterType = shutterType;
            }

        /// <summary>
        /// The shutter type plays no part in the match, and a null argument throws
        /// NullReferenceException. Names use ordinal, case-sensitive string equality.
        /// </summary>
        public bool Compare(SlitInfor si)
            {
            if ((si.monoEnum == this.MonoTag.MonoEnum) && (si.diverterPosition == this.diverterPosition)
                && (si.slitType == this.slitType) && (si.slitName == this.slitName))
                return true;

            return false;
            }

        /// <summary>
        /// Read from the stored tag on each access, so it follows any later change to that tag's
        /// MonoEnum.
        /// </summary>
        public int monoEnum
            {
            get { return this.MonoTag.MonoEnum; }
            }
        public OpticalPortLocation Location
            {
            get { return this.diverterPosition; }
            }
        public string SlitName
            {
            get { return this.slitName; }
            }
        public OpticalPortType Type
            {
            get { return this.slitType; }
            }
        }
    }
