/*
 * Reads and writes the stop mode through the LSM mnemonic, using a send-and-receive callback
 * supplied at construction that returns the reply as an array of strings. Read parses the first
 * segment's integer, ignores anything from a '(' onward, and casts it to StopMode. Write sends the
 * mode's integer, maps error replies to exceptions and requires the echo to equal the value sent.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Valberio.Equipment.SMD3Api
{
    internal class LimitsStopModeClass
    {
        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);

        private readonly SendReceiveCallback _SendReceive;

        public LimitsStopModeClass(SendReceiveCallback sendReceive)
        {
            _SendReceive = sendReceive;
        }

        protected string Mnemonic => "LSM";

        public StopMode EmulatedValueDefault => StopMode.Soft_Stop;

        public StopMode Read()
        {
            // The reply must hold at least one segment, since the first is indexed without a
            // length check.
            var messageSegments = _SendReceive(Mnemonic, Array.Empty<string>());
            if (messageSegments[0].Contains("ERR"))
            {
                throw new InvalidDataException(string.Join(",", messageSegments));
            }

            int value;
            var index = messageSegments[0].IndexOf('(');
            if (index != -1)
            {
                value = Convert.ToInt32(messageSegments[0].Substring(0, index), CultureInfo.InvariantCulture);
            }
            else
            {
                value = Convert.ToInt32(messageSegments[0], CultureInfo.InvariantCulture);
            }

            // The cast does not check the enum, so an integer with no named StopMode member is
            // still returned.
            return (StopMode)value;
        }

        public void Write(StopMode value)
        {
            var messageSegments = _SendReceive(Mnemonic,
                                               new[] { Convert.ToInt32(value, CultureInfo.InvariantCulture).ToString() });

            // An empty reply skips every check, so Write returns without confirmation.
            if (messageSegments.Any())
            {
                // 'ERR -2' and 'ERR -1' are tested before the bare 'ERR', which would also match
                // them.
                if (messageSegments[0].Contains("ERR -2"))
                {
                    throw new InvalidDataException(string.Join(",", messageSegments));
                }

                if (messageSegments[0].Contains("ERR -1"))
                {
                    throw new InvalidOperationException(string.Join(",", messageSegments));
                }

                if (messageSegments[0].Contains("ERR"))
                {
                    throw new Exception(string.Join(",", messageSegments));
                }

                // The echo is parsed up to any parenthesised suffix, as in Read.
                if (Convert.ToInt32(messageSegments[0].Split('(')[0], CultureInfo.InvariantCulture) != (int)value)
                {
                    throw new DataMissmatchException();
                }
            }
        }
    }
}
