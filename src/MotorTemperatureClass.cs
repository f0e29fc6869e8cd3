/*
 * Reads the motor temperature through the TMOT mnemonic. It throws InvalidDataException on an
 * 'ERR' reply, and ArgumentOutOfRangeException, named by the joined reply, when the value falls
 * outside -270 to 1260.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Valberio.Equipment.SMD3Api
{
    internal class MotorTemperatureClass
    {
        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);

        private readonly SendReceiveCallback _SendReceive;

        public MotorTemperatureClass(SendReceiveCallback sendReceive)
        {
            _SendReceive = sendReceive;
        }

        protected string Mnemonic => "TMOT";

        public double EmulatedValueDefault => 70.0;

        protected double MaximumValue => 1260.0;

        protected double MinimumValue => -270.0;

        public double Read()
        {
            var messageSegments = _SendReceive(Mnemonic, Array.Empty<string>());
            if (messageSegments[0].Contains("ERR"))
            {
                throw new InvalidDataException(string.Join(",", messageSegments));
            }

            // The value is parsed with the invariant culture, so the decimal separator must be
            // '.'.
            var value = Convert.ToDouble(messageSegments[0], CultureInfo.InvariantCulture);
            // Both bounds are inclusive: 1260 passes and 1260.5 throws.
            if (value > MaximumValue || value < MinimumValue)
            {
                throw new ArgumentOutOfRangeException(string.Join(",", messageSegments));
            }

            return value;
        }
    }
}
