/*
 * Gets and sets the THIGH value through a caller-supplied send-and-receive callback. Read returns
 * a profile item that holds the user value and the real value from the reply. Write sends a number
 * and checks the echo, while SetValue sends raw text and ignores the reply.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Valberio.Equipment.SMD3Api
{
    internal class MicrostepTransitionClass
    {
        private SMD3.ProfileItem microstepTransitionValues;

        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);

        private readonly SendReceiveCallback _SendReceive;

        public MicrostepTransitionClass(SendReceiveCallback sendReceive)
        {
            _SendReceive = sendReceive;
        }

        protected string Mnemonic => "THIGH";
        public double EmulatedValueDefault => 100.0;
        protected double MaximumValue => 46875.0;
        protected double MinimumValue => 1.0;

        /// <summary>
        /// No error or echo check is made here, unlike Write.
        /// </summary>
        public void SetValue(string arg)
        {
            var messageSegments = new[] { arg};
            _SendReceive(Mnemonic, messageSegments);
        }

        public SMD3.ProfileItem Read()
        {
            var messageSegments = _SendReceive(Mnemonic, Array.Empty<string>());
            if (messageSegments[0].Contains("ERR"))
            {
                throw new InvalidDataException(string.Join(",", messageSegments));
            }

            // User comes from the first segment and Real from the second, so the reply needs at
            // least two segments or the indexing throws.
            microstepTransitionValues.User = double.Parse(messageSegments[0], CultureInfo.InvariantCulture);
            microstepTransitionValues.Real = double.Parse(messageSegments[1], CultureInfo.InvariantCulture);

            return microstepTransitionValues;
        }

        public void Write(double arg)
        {
            var messageSegments = _SendReceive(Mnemonic, new[] { arg.ToString(CultureInfo.InvariantCulture) });

            if (messageSegments.Any())
            {
                if (messageSegments[0].Contains("ERR"))
                {
                    throw new InvalidDataException(string.Join(",", messageSegments));
                }

                // This is an exact double comparison: sending 100 and receiving "100.0" passes, as
                // both parse to 100.
                if (Convert.ToDouble(messageSegments[0], CultureInfo.InvariantCulture) != arg)
                {
                    throw new DataMissmatchException();
                }
            }
        }
    }
}
