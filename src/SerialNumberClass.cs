/*
 * Reads the serial number as text through the SER mnemonic. It throws InvalidDataException on an
 * 'ERR' reply, and otherwise returns the first segment up to any '('.
 */
using System;
using System.IO;
using System.Linq;

namespace Valberio.Equipment.SMD3Api
{
    internal class SerialNumberClass
    {
        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);

        private readonly SendReceiveCallback _SendReceive;

        public SerialNumberClass(SendReceiveCallback sendReceive)
        {
            _SendReceive = sendReceive;
        }

        protected string Mnemonic => "SER";

        public string EmulatedValueDefault => "00000-000";

        public string Read()
        {
            // The reply needs at least one segment, because the first is read without a check.
            var messageSegments = _SendReceive(Mnemonic, Array.Empty<string>());
            if (messageSegments[0].Contains("ERR"))
            {
                throw new InvalidDataException(string.Join(",", messageSegments));
            }

            string value;
            // For example, "12345-678(text)" returns "12345-678", and without a '(' the whole
            // segment is returned.
            var index = messageSegments[0].IndexOf('(');
            if (index != -1)
            {
                value = messageSegments[0].Substring(0, index);
            }
            else
            {
                value = messageSegments[0];
            }

            return value;
        }
    }
}
