/*
 * Reads and writes the PREL value through a caller-supplied send-and-receive callback, bounded to
 * the signed 24-bit range. Read throws on an 'ERR' reply or an out-of-range number. Write rejects
 * out-of-range input before sending, throws on an 'ERR' reply and requires the echo to equal the
 * value sent.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Valberio.Equipment.SMD3Api
{
    internal class RelativePositionClass
    {
        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);

        private readonly SendReceiveCallback _SendReceive;

        public RelativePositionClass(SendReceiveCallback sendReceive)
        {
            _SendReceive = sendReceive;
        }

        protected string Mnemonic => "PREL";

        public double EmulatedValueDefault => 0.0;
        protected double MaximumValue => Math.Pow(2.0, 23.0) - 1.0;
        /// <summary>
        /// The range is asymmetric, -8388608 to 8388607, so -8388608 is accepted while 8388608 is
        /// rejected.
        /// </summary>
        protected double MinimumValue => -Math.Pow(2.0, 23.0);

        public double Read()
        {
            var messageSegments = _SendReceive(Mnemonic, Array.Empty<string>());
            if (messageSegments[0].Contains("ERR"))
            {
                throw new InvalidDataException(string.Join(",", messageSegments));
            }

            var value = Convert.ToDouble(messageSegments[0], CultureInfo.InvariantCulture);
            if (value > MaximumValue || value < MinimumValue)
            {
                throw new ArgumentOutOfRangeException(string.Join(",", messageSegments));
            }

            return value;
        }

        public void Write(double value)
        {
            // Out-of-range input throws before any send, so the device is not contacted.
            if (value > MaximumValue || value < MinimumValue)
            {
                throw new ArgumentOutOfRangeException();
            }

            var messageSegments = _SendReceive(Mnemonic, new[] { value.ToString(CultureInfo.InvariantCulture) });

            if (messageSegments.Any())
            {
                if (messageSegments[0].Contains("ERR"))
                {
                    throw new InvalidDataException(string.Join(",", messageSegments));
                }

                // This is exact double equality: writing 5 and receiving "5.0" passes.
                if (Convert.ToDouble(messageSegments[0], CultureInfo.InvariantCulture) != value)
                {
                    throw new DataMissmatchException();
                }
            }
        }
    }
}
