/*
 * Reads and writes the mode through the MODE mnemonic and a caller-supplied send-and-receive
 * callback. Read casts the first segment's integer, cut at any '(', to Mode. Write sends the
 * mode's integer, turns 'ERR -2', 'ERR -1' and other 'ERR' replies into three exception types, and
 * compares the echo with the value sent.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Valberio.Equipment.SMD3Api
{
    internal class ModeClass
    {
        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);

        private readonly SendReceiveCallback _SendReceive;

        public ModeClass(SendReceiveCallback sendReceive)
        {
            _SendReceive = sendReceive;
        }

        protected string Mnemonic => "MODE";

        public Mode EmulatedValueDefault => Mode.Remote;

        public Mode Read()
        {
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
                // Unlike the parenthesised branch, this parse uses the current culture.
                value = Convert.ToInt32(messageSegments[0]);
            }

            return (Mode)value;
        }

        public void Write(Mode value)
        {
            var messageSegments = _SendReceive(Mnemonic,
                                               new[] { Convert.ToInt32(value, CultureInfo.InvariantCulture).ToString() });

            // An empty reply returns with no check.
            if (messageSegments.Any())
            {
                // The specific codes come first because a bare 'ERR' test would catch them too.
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

                // Only the echo's first character is compared: a reply of "2(text)" gives 2.
                if (Convert.ToInt32(messageSegments[0][0].ToString(), CultureInfo.InvariantCulture) != (int)value)
                {
                    throw new DataMissmatchException();
                }
            }
        }
    }
}
