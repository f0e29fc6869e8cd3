using System;
using System.Globalization;
using System.IO;

namespace Valberio.Equipment.SMD3Api
{
    /// <summary>
    /// Wraps the EDGE setting; every exchange goes through the send/receive callback given at
    /// construction.
    /// </summary>
    internal class StepEdgeClass
    {
        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);
        private readonly SendReceiveCallback _SendReceive; // SMD3 class method
        public StepEdgeClass(SendReceiveCallback sendReceive) { _SendReceive = sendReceive; } //constructor for class with SMD3 method
        #region COMMAND
        protected string Mnemonic { get { return "EDGE"; } }
        #endregion COMMAND
        #region EMULATED
        public Edge EmulatedValueDefault { get { return Edge.Rising; } }
        #endregion EMULATED
        #region OPERATION
        /// <summary>
        /// Step edge method. This method executes processing for reading the step edge.
        /// </summary>
        public Edge Read()
        {
            string[] found = _SendReceive(Mnemonic, new string[0]); // _Sendreceive method in SMD3
            // Any reply containing "ERR" is rejected before parsing, so a device error never
            // reaches the integer conversion.
            if (found[0].Contains("ERR")) { throw new InvalidDataException(string.Join(",", found)); }
            int retVal;
            // A reply may carry trailing text in parentheses; only the digits before '(' are
            // parsed, e.g. "1(...)" gives 1.
            int pos = found[0].IndexOf('(');
            if (pos != -1) { retVal = Convert.ToInt32(found[0].Substring(0, pos), CultureInfo.InvariantCulture); }
            else { retVal = Convert.ToInt32(found[0], CultureInfo.InvariantCulture); }
            // The cast does not check the number, so a value other than 0 or 1 comes back as an
            // undefined Edge.
            return (Edge)retVal;
        }
        /// <summary>
        /// Step edge method. This method executes processing for writing the step edge.
        /// </summary>
        public void Write(Edge value)
        {
            string[] found = _SendReceive(Mnemonic, new[] { Convert.ToInt32(value, CultureInfo.InvariantCulture).ToString() }); // _Sendreceive method in SMD3
            // An empty reply is accepted without checks, so a write with no echo passes silently.
            if (found.Length > 0)
            {
                // "ERR -2" must be tested before "ERR -1" and plain "ERR", since the broader
                // matches would otherwise catch it first.
                if (found[0].Contains("ERR -2")) { throw new InvalidDataException(string.Join(",", found)); }
                if (found[0].Contains("ERR -1")) { throw new InvalidOperationException(string.Join(",", found)); }
                if (found[0].Contains("ERR")) { throw new Exception(string.Join(",", found)); }
                // The echo must equal the written number; a device that stores a different value
                // raises a mismatch.
                if (Convert.ToInt32(found[0], CultureInfo.InvariantCulture) != (int)(value)) { throw new DataMissmatchException(); }
            }
        }
        #endregion OPERATION
    } // class for step edge.
}
