using System;
using System.Globalization;
using System.IO;

namespace Valberio.Equipment.SMD3Api
{
    /// <summary>
    /// Wraps EXTEN, the external enable flag, exchanged with the device as a number.
    /// </summary>
    internal class UseExternalEnableClass
    {
        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);
        #region CONSTRUCTOR
        private readonly SendReceiveCallback _SendReceive; // SMD3 method
        public UseExternalEnableClass(SendReceiveCallback sendReceive) { _SendReceive = sendReceive; } //constructor for class with SMD3 method
        #endregion CONSTRUCTOR

        #region COMMAND
        protected string Mnemonic { get { return "EXTEN"; } }
        #endregion COMMAND
        #region EMULATED
        public bool EmulatedValueDefault { get { return false; } }
        #endregion EMULATED
        #region OPRATION
        /// <summary>
        /// External Enable in and out method. This method excutes processing for reading the external Enable in and out.
        /// </summary>
        public bool Read()
        {
            string[] found = _SendReceive(Mnemonic, new string[0]); // _Sendreceive method in SMD3
            if (found[0].Contains("ERR")) { throw new InvalidDataException(string.Join(",", found)); }
            // Any nonzero reply reads as true and 0 as false; a non-numeric reply throws during
            // conversion.
            return Convert.ToBoolean(Convert.ToInt32(found[0], CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// External Enable in and out method. This method excutes processing for writing the external Enable in and out.
        /// </summary>
        public void Write(bool value)
        {
            // The flag is sent as a number, true as "1" and false as "0".
            string[] found = _SendReceive(Mnemonic, new[] { Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString() }); // _Sendreceive method in SMD3
            if (found.Length > 0)
            {
                // Every error code raises the same exception here, unlike the edge and
                // interpolation writers.
                if (found[0].Contains("ERR")) { throw new InvalidDataException(string.Join(",", found)); }
                // The echo is compared numerically, so "1" and "1.0" both match true.
                if (Convert.ToDouble(found[0], CultureInfo.InvariantCulture) != Convert.ToDouble(value, CultureInfo.InvariantCulture)) { throw new DataMissmatchException(); }
            }
        }
        #endregion OPERATION
    } // class for external enable.
}
