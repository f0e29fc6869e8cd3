using System;
using System.Globalization;
using System.IO;

namespace Valberio.Equipment.SMD3Api
{
    /// <summary>
    /// Wraps INTERP, the interpolation state, with the same read parsing and write error order as
    /// the edge setting.
    /// </summary>
    internal class StepInterpolationClass
    {
        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);
        #region CONSTRUCTOR
        private readonly SendReceiveCallback _SendReceive; // SMD3 method
        public StepInterpolationClass(SendReceiveCallback sendReceive) { _SendReceive = sendReceive; } //constructor for class with SMD3 method
        #endregion CONSTRUCTOR
        #region COMMAND
        protected string Mnemonic { get { return "INTERP"; } }
        #endregion COMMAND
        #region EMULATED
        public Interp EmulatedValueDefault { get { return Interp.Normal; } }
        #endregion EMULATED
        #region OPERATION
        /// <summary>
        /// Step interpolation method. This method executes processing for reading the step interpolation.
        /// </summary>
        public Interp Read()
        {
            string[] found = _SendReceive(Mnemonic, new string[0]); // _Sendreceive method in SMD3
            if (found[0].Contains("ERR")) { throw new InvalidDataException(string.Join(",", found)); }
            int retVal;
            int pos = found[0].IndexOf('(');
            // Text after '(' is dropped, so only the leading number decides the state.
            if (pos != -1) { retVal = Convert.ToInt32(found[0].Substring(0, pos), CultureInfo.InvariantCulture); }
            else { retVal = Convert.ToInt32(found[0], CultureInfo.InvariantCulture); }
            return (Interp)retVal;
        }
        /// <summary>
        /// Step interpolation method. This method executes processing for writing the step interpolation.
        /// </summary>
        public void Write(Interp value)
        {
            string[] found = _SendReceive(Mnemonic, new[] { Convert.ToInt32(value, CultureInfo.InvariantCulture).ToString() }); // _Sendreceive method in SMD3
            if (found.Length > 0)
            {
                // The more specific error codes are tested first; reordering them would change
                // which exception is thrown.
                if (found[0].Contains("ERR -2")) { throw new InvalidDataException(string.Join(",", found)); }
                if (found[0].Contains("ERR -1")) { throw new InvalidOperationException(string.Join(",", found)); }
                if (found[0].Contains("ERR")) { throw new Exception(string.Join(",", found)); }
                // An empty reply skips this echo check, as in the other writers.
                if (Convert.ToInt32(found[0].Split('(')[0], CultureInfo.InvariantCulture) != (int)(value)) { throw new DataMissmatchException(); }
            }
        }
        #endregion OPERATION
    } // class for step interpalotion.
}
