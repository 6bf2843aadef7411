/*
 * Pairs a serial string with an in-use flag; the shorter constructors chain to the two-argument
 * one.
 */
using TorleTo.SupportServices;

namespace TorleTo.SpectralDevices
{
    internal class Refound
    {
        public string      Serial    { get; set; }
        public bool  inUseHere  { get; set; }

        public Refound() :
            this("", false) { }

        public Refound(string      _Serial) :
               this(_Serial, false) { }

        public Refound(bool  _inUseHere) :
            this("", _inUseHere) { }

        /// <summary>
        /// Omitted arguments default to an empty serial and false; a null serial is stored as
        /// given.
        /// </summary>
        public Refound(string      _Serial, 
                       bool  _inUseHere)
        {
            Serial = _Serial;
            inUseHere = _inUseHere;
        }
    }
}
