using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Valberio.Equipment.SMD3Api
{
    // Class to implement the Res command in the driver

    internal class ResolutionClass
    {
        /// <summary>
        /// This is the callback shape the owner passes in: a mnemonic and its arguments go out, and
        /// the reply comes back as an array of strings.
        /// </summary>
        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);

        private readonly SendReceiveCallback _SendReceive;

        public ResolutionClass(SendReceiveCallback sendReceive)
        {
            _SendReceive = sendReceive;
        }

        protected string Mnemonic => "RES";

        public Res EmulatedValueDefault => Res.MicroStep_256;

        /// <summary>
        /// Returns the first reply segment's integer, cut before any '(', cast to Res. For example,
        /// "8(text)" gives 8, and an integer with no named member still casts.
        /// </summary>
        public Res Read()
        {
            var messageSegments = _SendReceive(Mnemonic, Array.Empty<string>());
            // The first segment is indexed without a length check, so the reply must be non-empty.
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

            return (Res)value;
        }

        public void Write(Res value)
        {
            // Sends the enum's underlying integer as the sole argument.
            var messageSegments = _SendReceive(Mnemonic,
                                               new[] { Convert.ToInt32(value, CultureInfo.InvariantCulture).ToString() });

            // An empty reply returns without any check.
            if (messageSegments.Any())
            {
                // 'ERR -2' and 'ERR -1' are tested before the bare 'ERR', which would otherwise
                // match them first.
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
                    // Any other error reply throws a plain Exception carrying the joined segments.
                    throw new Exception(string.Join(",", messageSegments));
                }

                // The echo's leading integer, before any '(', must equal the integer sent.
                if (Convert.ToInt32(messageSegments[0].Split('(')[0], CultureInfo.InvariantCulture) != (int)value)
                {
                    throw new DataMissmatchException();
                }
            }
        }
    }
}
