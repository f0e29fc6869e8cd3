/*
 * Reads and writes the start-frequency setting with the VSTART mnemonic through the SendReceive
 * delegate that SMD3 passes in. Read parses two data fields into a ProfileItem and range-checks
 * the first. Write sends one invariant-culture number and, if the device echoes a value, requires
 * it to match.
 */
using System;
using System.IO;
using System.Globalization;

namespace Valberio.Equipment.SMD3Api
{
    class StartFrequencyClass
    {
        private SMD3.ProfileItem startFrequencyValues = new SMD3.ProfileItem();
        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);
        private readonly SendReceiveCallback _SendReceive;

        public StartFrequencyClass(SendReceiveCallback sendReceive)
        {
            _SendReceive = sendReceive;
        }

        protected string Mnemonic
        {
            get
            {
                return "VSTART";
            }
        }

        public double EmulatedValueDefault
        {
            get
            {
                return 0.0;
            }
        }

        protected double MaximumValue
        {
            get
            {
                return 15000.0;
            }
        }

        protected double MinimumValue
        {
            get
            {
                return 0.0;
            }
        }

        public SMD3.ProfileItem Read()
        {
            var s = _SendReceive(Mnemonic, new string[0]);
            if (s[0].Contains("ERR"))
            {
                throw new InvalidDataException(string.Join(",", s));
            }
            // Needs at least two data fields, or indexing throws. The field is overwritten on each
            // read and returned as a struct copy.
            startFrequencyValues.User = double.Parse(s[0], CultureInfo.InvariantCulture);
            startFrequencyValues.Real = double.Parse(s[1], CultureInfo.InvariantCulture);
            // Only User is checked against 0 to 15000, after both fields are parsed; Real is
            // returned unchecked, so "16000" in the first field throws.
            if (startFrequencyValues.User > MaximumValue || startFrequencyValues.User < MinimumValue)
            {
                throw new ArgumentOutOfRangeException();
            }
            return startFrequencyValues;
        }

        public void Write(Double arg)
        {
            var s = _SendReceive(Mnemonic, new string[] { arg.ToString(CultureInfo.InvariantCulture) });
            // An empty reply is accepted unchecked. Otherwise the echo must equal arg exactly:
            // writing 1000.5 with echo "1000.5" passes, while echo "1000" throws
            // DataMissmatchException.
            if (0 < s.Length)
            {
                if (s[0].Contains("ERR"))
                {
                    throw new InvalidDataException(string.Join(",", s));
                }
                else if(Convert.ToDouble(s[0], CultureInfo.InvariantCulture) != arg)
                {
                    throw new DataMissmatchException();
                }
            }
        }
    }
}
