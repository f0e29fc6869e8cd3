/*
 * Reads and writes the PDDEL value through a caller-supplied send-and-receive callback, keeping
 * values within 0 to 5570 inclusive in both directions. Write rejects an out-of-range value before
 * sending, turns any 'ERR' reply into InvalidDataException, and requires the echoed number to
 * equal the value sent.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Valberio.Equipment.SMD3Api
{
    internal class PowerdownDelayClass
    {
        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);

        private readonly SendReceiveCallback _SendReceive;

        public PowerdownDelayClass(SendReceiveCallback sendReceive)
        {
            _SendReceive = sendReceive;
        }

        protected string Mnemonic => "PDDEL";

        public double EmulatedValueDefault => 10.0;
        protected double MaximumValue => 5570.0;
        protected double MinimumValue => 0.0;

        public double Read()
        {
            var messageSegments = _SendReceive(Mnemonic, Array.Empty<string>());
            if (messageSegments[0].Contains("ERR"))
            {
                throw new InvalidDataException(string.Join(",", messageSegments));
            }

            var value = Convert.ToDouble(messageSegments[0], CultureInfo.InvariantCulture);
            // A reply out of range, such as 5570.5, throws with the joined reply as the
            // exception's parameter name.
            if (value > MaximumValue || value < MinimumValue)
            {
                throw new ArgumentOutOfRangeException(string.Join(",", messageSegments));
            }

            return value;
        }

        public void Write(double value)
        {
            // The check comes before sending, so a value such as -1 or 6000 never reaches the
            // device.
            if (value > MaximumValue || value < MinimumValue)
            {
                throw new ArgumentOutOfRangeException();
            }

            var messageSegments = _SendReceive(Mnemonic, new[] { value.ToString(CultureInfo.InvariantCulture) });

            // An empty reply skips the error and echo checks.
            if (messageSegments.Any())
            {
                if (messageSegments[0].Contains("ERR"))
                {
                    throw new InvalidDataException(string.Join(",", messageSegments));
                }

                if (Convert.ToDouble(messageSegments[0], CultureInfo.InvariantCulture) != value)
                {
                    throw new DataMissmatchException();
                }
            }
        }
    }
}
