using System;
using System.Globalization;
using System.IO;

namespace Valberio.Equipment.SMD3Api
{
    /// <summary>
    /// Wraps VSTOP, the stop frequency, returned as a user and real pair like the maximum
    /// frequency.
    /// </summary>
    internal class StopFrequencyClass
    {
        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);
        #region CONSTRUCTOR
        private readonly SendReceiveCallback _SendReceive; // SMD3 method
        public StopFrequencyClass(SendReceiveCallback sendReceive) { _SendReceive = sendReceive; } //constructor for class with SMD3 method
        #endregion CONSTRUCTOR
        #region COMMAND
        protected string Mnemonic { get { return "VSTOP"; } }
        #endregion COMMAND
        #region EMULATED
        public double EmulatedValueDefault { get { return 10; } }
        #endregion EMULATED
        #region RANGE
        protected double MaximumValue { get { return 15000; } }
        protected double MinimumValue { get { return 1; } }
        #endregion RANGE
        #region MEASURE
        /// <summary>
        /// The struct is a field, so each read overwrites the previous values before returning
        /// them.
        /// </summary>
        SMD3.ProfileItem stopFrequencyValues;
        #endregion MEASURE
        #region OPERATION
        /// <summary>
        /// Stop frequency method. This method executes processing for reading the stop frequency.
        /// </summary>
        public SMD3.ProfileItem Read()
        {
            string[] found = _SendReceive(Mnemonic, new string[0]); // _Sendreceive method in SMD3
            if (found[0].Contains("ERR")) { throw new InvalidDataException(string.Join(",", found)); }
            stopFrequencyValues.User = double.Parse(found[0], CultureInfo.InvariantCulture); // read received data in string type for user value
            // The second reply field is required; a reply with one field throws here.
            stopFrequencyValues.Real = double.Parse(found[1], CultureInfo.InvariantCulture); // read received data in string type for real value
            // The range, 1 to 15000, is checked only after reading and only on the user value;
            // writes are not range checked.
            if (stopFrequencyValues.User > MaximumValue || stopFrequencyValues.User < MinimumValue) { throw new ArgumentOutOfRangeException(); }
            return stopFrequencyValues;
        }
        /// <summary>
        /// Stop frequency method. This method executes processing for writing the stop frequency.
        /// </summary>
        public void Write(double arg)
        {
            string[] found = _SendReceive(Mnemonic, new[] { arg.ToString(CultureInfo.InvariantCulture) }); // _Sendreceive method in SMD3
            if (found.Length > 0)
            {
                if (found[0].Contains("ERR")) { throw new InvalidDataException(string.Join(",", found)); }
                // The exact double comparison fails if the device echoes a rounded value.
                if (Convert.ToDouble(found[0], CultureInfo.InvariantCulture) != arg) { throw new DataMissmatchException(); }
            }
        }
        #endregion OPERATION
    } // clas for stop frequency.
}
