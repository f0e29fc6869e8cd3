using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Valberio.Equipment.SMD3Api
{
    // Class to implement the Tsel command in the driver

    internal class SensorSelectClass
    {
        /// <summary>
        /// This is the callback shape the owner supplies: it sends a mnemonic with arguments and
        /// returns the reply as an array of strings.
        /// </summary>
        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);

        private readonly SendReceiveCallback _SendReceive;

        public SensorSelectClass(SendReceiveCallback sendReceive)
        {
            _SendReceive = sendReceive;
        }

        protected string Mnemonic => "TSEL";

        public Tsel EmulatedValueDefault => Tsel.Thermocouple;

        /// <summary>
        /// Parses the first segment's integer up to any '(' and casts it to Tsel. For example,
        /// "1(text)" yields 1, and the cast accepts integers with no named member.
        /// </summary>
        public Tsel Read()
        {
            var messageSegments = _SendReceive(Mnemonic, Array.Empty<string>());
            // An empty reply array would throw here, because the first element is read without a
            // check.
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

            return (Tsel)value;
        }

        public void Write(Tsel value)
        {
            // Sends the selection's underlying integer as the only argument.
            var messageSegments = _SendReceive(Mnemonic,
                                               new[] { Convert.ToInt32(value, CultureInfo.InvariantCulture).ToString() });

            // With no segments, no error or echo check is made.
            if (messageSegments.Any())
            {
                // The specific codes come first, since a bare 'ERR' test would also match 'ERR -2'
                // and 'ERR -1'.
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
                    // Other error replies raise a plain Exception with the joined segments.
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
