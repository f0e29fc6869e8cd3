using System;
using System.Globalization;
using System.IO;

namespace Valberio.Equipment.SMD3Api
{
    /// <summary>
    /// Wraps VMAX, the maximum step frequency, reading back both a user and a real value.
    /// </summary>
    internal class StepFrequencyClass
    {
        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);
        #region CONSTRUCTOR
        private readonly SendReceiveCallback _SendReceive; // SMD3 method
        public StepFrequencyClass(SendReceiveCallback sendReceive) { _SendReceive = sendReceive; } //constructor for class with SMD3 method
        #endregion CONSTRUCTOR
        #region COMMAND
        protected string Mnemonic { get { return "VMAX"; } }
        #endregion COMMAND
        #region EMULATED
        public double EmulatedValueDefault { get { return 500; } }
        #endregion EMULATED
        #region RANGE
        protected double MaximumValue { get { return 15000; } }
        protected double MinimumValue { get { return 1; } }
        #endregion RANGE
        #region MEASURE
        SMD3.ProfileItem stepFrequencyValues;
        #endregion MEASURE
        #region OPERATION
        /// <summary>
        /// Step frequency method. This method executes processing for reading the step frequency.
        /// </summary>
        public SMD3.ProfileItem Read()
        {
            string[] found = _SendReceive(Mnemonic, new string[0]); // _Sendreceive method in SMD3
            // The error check is on the first field only; the second field is parsed without one.
            if (found[0].Contains("ERR")) { throw new InvalidDataException(string.Join(",", found)); }
            stepFrequencyValues.User = double.Parse(found[0], CultureInfo.InvariantCulture);
            // A reply needs at least two fields; a single-field reply throws on the index.
            stepFrequencyValues.Real = double.Parse(found[1], CultureInfo.InvariantCulture);
            // Only the user value is range checked, 1 to 15000 inclusive; the real value is
            // returned as received.
            if (stepFrequencyValues.User > MaximumValue || stepFrequencyValues.User < MinimumValue) { throw new ArgumentOutOfRangeException(); }
            return stepFrequencyValues;
        }
        /// <summary>
        /// Step frequency method. This method executes processing for writing the step frequency.
        /// </summary>
        public void Write(double arg)
        {
            // Invariant culture keeps the decimal point as '.', e.g. 1500.5 is sent as "1500.5"
            // whatever the local culture.
            string[] found = _SendReceive(Mnemonic, new[] { arg.ToString(CultureInfo.InvariantCulture) }); // _Sendreceive method in SMD3    
            if (found.Length > 0)
            {
                if (found[0].Contains("ERR")) { throw new InvalidDataException(string.Join(",", found)); }
                // The echo is compared as an exact double, so any rounding by the device counts as
                // a mismatch.
                if (Convert.ToDouble(found[0], CultureInfo.InvariantCulture) != arg) { throw new DataMissmatchException(); }
            }
        }
        #endregion OPERATION
    } // class for step frequency.
}
