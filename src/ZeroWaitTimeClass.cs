using System;
using System.Globalization;
using System.IO;

namespace Valberio.Equipment.SMD3Api
{
    /// <summary>
    /// Wraps TZW, the zero wait time, which is range checked on both read and write.
    /// </summary>
    internal class ZeroWaitTimeClass
    {
        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);
        #region CONSTRUCTOR
        private readonly SendReceiveCallback _SendReceive; // SMD3 method
        public ZeroWaitTimeClass(SendReceiveCallback sendReceive) { _SendReceive = sendReceive; } //constructor for class with SMD3 method
        #endregion CONSTRUCTOR
        #region COMMAND
        protected string Mnemonic { get { return "TZW"; } }
        #endregion COMMAND
        #region EMULATED
        public double EmulatedValueDefault { get { return 100; } }
        #endregion EMULATED
        #region RANGE
        protected double MaximumValue { get { return 2796; } }
        /// <summary>
        /// The range is 0 to 2796 inclusive; zero is allowed, unlike the frequencies.
        /// </summary>
        protected double MinimumValue { get { return 0; } }
        #endregion RANGE
        #region OPERATION
        /// <summary>
        /// Zero wait time method. This method executes processing for reading the zero wait time.
        /// </summary>
        public double Read()
        {
            double _retVal;
            string[] found = _SendReceive(Mnemonic, new string[0]); // _Sendreceive method in SMD3
            if (found[0].Contains("ERR")) { throw new InvalidDataException(string.Join(",", found)); }
            _retVal = Convert.ToDouble(found[0], CultureInfo.InvariantCulture);
            // A reading outside the range is reported with the raw reply text.
            if (_retVal > MaximumValue || _retVal < MinimumValue) { throw new ArgumentOutOfRangeException(string.Join(",", found)); }
            return _retVal;
        }
        /// <summary>
        /// Zero wait time method. This method executes processing for writing the zero wait time.
        /// </summary>
        public void Write(double value)
        {
            // The value is checked before sending, so an out-of-range write never reaches the
            // device.
            if (value > MaximumValue || value < MinimumValue) { throw new ArgumentOutOfRangeException(); }
            string[] found = _SendReceive(Mnemonic, new[] { value.ToString(CultureInfo.InvariantCulture) }); // _Sendreceive method in SMD3
            if (found.Length > 0)
            {
                if (found[0].Contains("ERR")) { throw new InvalidDataException(string.Join(",", found)); }
                // An empty reply skips the echo check; otherwise the echoed value must exactly
                // equal the requested one.
                if (Convert.ToDouble(found[0], CultureInfo.InvariantCulture) != value) { throw new DataMissmatchException(); }
            }
        }
        #endregion OPERATION
    } // class for zero wait time.
}
