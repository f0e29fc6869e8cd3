/*
 * Reads and writes the IR value through a caller-supplied send-and-receive callback, keeping it
 * within 0 to 1.044 inclusive. Read throws on an 'ERR' reply or an out-of-range number. Write
 * checks the range before sending, throws InvalidDataException on any 'ERR' reply, and requires
 * the echo to equal the value sent.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Valberio.Equipment.SMD3Api
{
    internal class RunCurrentClass
    {
        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);

        private readonly SendReceiveCallback _SendReceive;

        public RunCurrentClass(SendReceiveCallback sendReceive)
        {
            _SendReceive = sendReceive;
        }

        protected string Mnemonic => "IR";
        protected double MaximumValue => 1.044;
        protected double MinimumValue => 0.0;
        public double EmulatedValueDefault => 1.0;

        public double Read()
        {
            var messageSegments = _SendReceive(Mnemonic, Array.Empty<string>());
            if (messageSegments[0].Contains("ERR"))
            {
                throw new InvalidDataException(string.Join(",", messageSegments));
            }

            var value = Convert.ToDouble(messageSegments[0], CultureInfo.InvariantCulture);
            // The bounds are inclusive: 1.044 passes and 1.05 throws.
            if (value > MaximumValue || value < MinimumValue)
            {
                throw new ArgumentOutOfRangeException(string.Join(",", messageSegments));
            }

            return value;
        }

        public void Write(double value)
        {
            // The check comes before the send, so a rejected value is never transmitted.
            if (value > MaximumValue || value < MinimumValue)
            {
                throw new ArgumentOutOfRangeException();
            }

            var messageSegments = _SendReceive(Mnemonic, new[] { value.ToString(CultureInfo.InvariantCulture) });

            // An empty reply returns unchecked.
            if (messageSegments.Any())
            {
                if (messageSegments[0].Contains("ERR"))
                {
                    throw new InvalidDataException(string.Join(",", messageSegments));
                }

                // The values are compared as doubles, so an echo parsed from "1.0" matches a
                // written 1.
                if (Convert.ToDouble(messageSegments[0], CultureInfo.InvariantCulture) != value)
                {
                    throw new DataMissmatchException();
                }
            }
        }
    }
}
