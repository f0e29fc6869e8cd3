/*
 * Wraps a set of short text commands, one small class per setting, each sending a mnemonic through
 * a SendReceiveCallback given at construction and getting the reply back as a string array. A read
 * sends the mnemonic with no arguments, throws if element 0 contains "ERR", parses element 0 with
 * the invariant culture and, for most numeric settings, checks it against fixed inclusive bounds.
 * A write checks bounds first where a class defines them, sends the value as one argument, and
 * treats an empty reply as success. A non-empty reply must echo the written value, or
 * DataMissmatchException is thrown. Enum-valued settings drop a "(...)" suffix before parsing and
 * map "ERR -2" and "ERR -1" to distinct exception types, while three classes hold only a mnemonic
 * and a default and send nothing.
 */
namespace Valberio.Equipment.SMD3Api
{
    #region Using Directives

    using System;
    using System.Runtime.Serialization;

    #endregion

    /// <summary>
    /// Thrown by the Write methods when the reply parses to a value other than the one just sent.
    /// The four constructors follow the usual Exception pattern, so an instance can carry a
    /// message, wrap an inner exception and be serialized.
    /// </summary>
    [Serializable()]
    public class DataMissmatchException : Exception
    {
        public DataMissmatchException()
            : base()
        {
        }

        public DataMissmatchException(string message)
            : base(message)
        {
        }

        public DataMissmatchException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Used by serialization to rebuild the exception, and only passes the stored state on to
        /// the Exception base.
        /// </summary>
        protected DataMissmatchException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}

namespace Valberio.Equipment.SMD3Api
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;

    #endregion

    /// <summary>
    /// Reads and writes the "IA" setting as a double bounded to 0.0 through 1.044 inclusive.
    /// Besides the callback, it keeps an EmulatedValue that this class only stores and returns.
    /// </summary>
    internal class AccelerationCurrentClass
    {
        /// <summary>
        /// Delegate given by the creator, and every Read and Write goes through it. The parsing
        /// below depends on its reply format: element 0 holds either the value or an ERR text.
        /// </summary>
        private readonly SendReceiveCallback _SendReceive;

        /// <summary>
        /// Backing store for EmulatedValue; nothing in this class sends it or compares it with a
        /// reply.
        /// </summary>
        private double _EmulatedValue;

        public AccelerationCurrentClass(SendReceiveCallback sendReceive)
        {
            _SendReceive = sendReceive;
        }

        #region Protected Properties

        protected string Mnemonic => "IA";

        #endregion

        #region Public Properties

        /// <summary>
        /// 1.0 lies inside the 0.0 to 1.044 range, so it would pass Write's bound check.
        /// </summary>
        public double EmulatedValueDefault => 1.0;

        public double EmulatedValue
        {
            get => _EmulatedValue;
            set => _EmulatedValue = value;
        }

        #endregion

        #region Protected Properties

        /// <summary>
        /// Both bounds are inclusive: 1.044 passes, while 1.0441 or -0.001 throws in Read and in
        /// Write.
        /// </summary>
        protected double MaximumValue => 1.044;

        protected double MinimumValue => 0.0;

        #endregion

        public double Read()
        {
            double result;
            // An empty argument array makes this a query. The reply must have at least one
            // element, or indexing element 0 throws IndexOutOfRangeException.
            var SendResult = _SendReceive(Mnemonic, new string[0]);

            // Any element-0 text containing "ERR" is treated as an error. The whole reply is
            // joined with commas into the exception message, so later elements are kept too.
            if (SendResult[0].Contains("ERR"))
            {
                throw new InvalidDataException(String.Join(",", SendResult));
            }

            // The invariant culture makes "0.5" parse as one half whatever the host's decimal
            // separator is. Text that is not a number throws FormatException.
            result = Convert.ToDouble(SendResult[0], CultureInfo.InvariantCulture);

            // A reply outside the bounds is rejected, not clamped. The single string given to
            // ArgumentOutOfRangeException becomes its parameter name, which here holds the reply
            // text.
            if ((result > MaximumValue) || (result < MinimumValue))
            {
                throw new ArgumentOutOfRangeException(String.Join(",", SendResult));
            }

            return result;
        }

        public void Write(double value)
        {
            // Bounds are checked before anything is sent, so an out-of-range value never reaches
            // the callback.
            if ((value > MaximumValue) || (value < MinimumValue))
            {
                throw new ArgumentOutOfRangeException();
            }

            List<string> args = new List<string>();
            // Formatted with the invariant culture, so 0.5 is sent as "0.5" and not "0,5" on hosts
            // that use a comma.
            args.Add(value.ToString(CultureInfo.InvariantCulture));

            var SendResult = _SendReceive(Mnemonic, args.ToArray());

            // An empty reply counts as success, with no echo to check. A non-empty reply is
            // checked for ERR first and then compared with the sent value.
            if (SendResult.Length != 0)
            {
                if (SendResult[0].Contains("ERR"))
                {
                    throw new InvalidDataException(String.Join(",", SendResult));
                }

                // This is an exact double comparison. Writing 0.5 and getting back "0.500" passes,
                // while an echo of "0.49" throws DataMissmatchException.
                if (Convert.ToDouble(SendResult[0], CultureInfo.InvariantCulture) != value)
                {
                    throw new DataMissmatchException();
                }
            }
        }

        /// <summary>
        /// Each class declares its own nested delegate of this shape, so the types are distinct
        /// even though the signatures match, and a caller must create one for each class.
        /// </summary>
        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);
    }
}

namespace Valberio.Equipment.SMD3Api
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;

    #endregion

    /// <summary>
    /// Reads and writes the "AMAX" setting. A read returns two numbers, User and Real, in an
    /// SMD3.ProfileItem; a write sends one number.
    /// </summary>
    internal class AccelerationClass
    {
        /// <summary>
        /// Read assigns into this field and then returns it, so the field keeps the last values
        /// parsed between calls.
        /// </summary>
        private SMD3.ProfileItem accelerationValues;

        private readonly SendReceiveCallback _SendReceive;

        public AccelerationClass(SendReceiveCallback sendReceive)
        {
            _SendReceive = sendReceive;
        }

        #region Protected Properties

        protected string Mnemonic => "AMAX";

        #endregion

        #region Public Properties

        public double EmulatedValueDefault => 100.0;

        #endregion

        #region Protected Properties

        /// <summary>
        /// The upper bound is 65535 (2^16 - 1) times 65.48361853, about 4.29 million. It applies
        /// only to the User value of a read.
        /// </summary>
        protected double MaximumValue => (Math.Pow(2, 16) - 1) * 65.48361853;

        protected double MinimumValue => 0.0;

        #endregion

        public SMD3.ProfileItem Read()
        {
            var SendResult = _SendReceive(Mnemonic, new string[0]);

            if (SendResult[0].Contains("ERR"))
            {
                throw new InvalidDataException(String.Join(",", SendResult));
            }

            // Needs reply elements 0 and 1. A one-element reply throws IndexOutOfRangeException on
            // the next line, after User has already been overwritten from that reply.
            accelerationValues.User = Double.Parse(SendResult[0], CultureInfo.InvariantCulture);
            accelerationValues.Real = Double.Parse(SendResult[1], CultureInfo.InvariantCulture);

            // Only User is bounded; Real is returned as parsed. This exception carries no message
            // and no parameter name.
            if ((accelerationValues.User > MaximumValue) || (accelerationValues.User < MinimumValue))
            {
                throw new ArgumentOutOfRangeException();
            }

            return accelerationValues;
        }

        /// <summary>
        /// Sends the value as given, with no bound check, so the outcome rests on the reply alone.
        /// </summary>
        public void Write(double arg)
        {
            List<string> args = new List<string>();
            args.Add(arg.ToString(CultureInfo.InvariantCulture));

            var SendResult = _SendReceive(Mnemonic, args.ToArray());

            if (SendResult.Length != 0)
            {
                if (SendResult[0].Contains("ERR"))
                {
                    throw new InvalidDataException(String.Join(",", SendResult));
                }

                // Only element 0 of the echo is compared with the sent value; any second element
                // is ignored here.
                if (Convert.ToDouble(SendResult[0], CultureInfo.InvariantCulture) != arg)
                {
                    throw new DataMissmatchException();
                }
            }
        }

        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);
    }
}
namespace Valberio.Equipment.SMD3Api
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;

    #endregion

    /// <summary>
    /// Reads and writes the "PACT" setting as a signed double kept within the range of a 24-bit
    /// two's-complement integer.
    /// </summary>
    internal class ActualPositionClass
    {
        private readonly SendReceiveCallback _SendReceive;

        public ActualPositionClass(SendReceiveCallback sendReceive)
        {
            _SendReceive = sendReceive;
        }

        #region Protected Properties

        protected string Mnemonic => "PACT";

        #endregion

        #region Public Properties

        public double EmulatedValueDefault => 0.0;

        #endregion

        #region Protected Properties

        /// <summary>
        /// 2^23 - 1 = 8,388,607 and -2^23 = -8,388,608, so the accepted range is -8,388,608 through
        /// 8,388,607 inclusive.
        /// </summary>
        protected double MaximumValue => Math.Pow(2, 23) - 1;

        protected double MinimumValue => -Math.Pow(2, 23);

        #endregion

        public double Read()
        {
            double result;
            var SendResult = _SendReceive(Mnemonic, new string[0]);

            if (SendResult[0].Contains("ERR"))
            {
                throw new InvalidDataException(String.Join(",", SendResult));
            }

            result = Convert.ToDouble(SendResult[0], CultureInfo.InvariantCulture);

            if ((result > MaximumValue) || (result < MinimumValue))
            {
                throw new ArgumentOutOfRangeException(String.Join(",", SendResult));
            }

            return result;
        }

        public void Write(double value)
        {
            // -8,388,609 fails the lower check here and is never sent.
            if ((value > MaximumValue) || (value < MinimumValue))
            {
                throw new ArgumentOutOfRangeException();
            }

            List<string> args = new List<string>();
            args.Add(value.ToString(CultureInfo.InvariantCulture));

            var SendResult = _SendReceive(Mnemonic, args.ToArray());

            if (SendResult.Length != 0)
            {
                if (SendResult[0].Contains("ERR"))
                {
                    throw new InvalidDataException(String.Join(",", SendResult));
                }

                // Writing 1000 sends "1000". An echo of "1000" passes, while "999" throws
                // DataMissmatchException.
                if (Convert.ToDouble(SendResult[0], CultureInfo.InvariantCulture) != value)
                {
                    throw new DataMissmatchException();
                }
            }
        }

        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);
    }
}
namespace Valberio.Equipment.SMD3Api
{
    #region Using Directives

    using System;
    using System.Globalization;
    using System.IO;

    #endregion

    /// <summary>
    /// Gives read-only access to "VACT". No Write is defined, so the value can only be queried and
    /// range-checked.
    /// </summary>
    internal class ActualStepFrequencyClass
    {
        private readonly SendReceiveCallback _SendReceive;

        public ActualStepFrequencyClass(SendReceiveCallback sendReceive)
        {
            _SendReceive = sendReceive;
        }

        #region Protected Properties

        protected string Mnemonic => "VACT";

        #endregion

        #region Public Properties

        public double EmulatedValueDefault => 0.0;

        #endregion

        #region Protected Properties

        /// <summary>
        /// The bounds are symmetric about zero: (2^23 - 1) times 0.7152557373, with the same factor
        /// on each side.
        /// </summary>
        protected double MaximumValue => (Math.Pow(2, 23) - 1) * 0.7152557373;

        protected double MinimumValue => -(Math.Pow(2, 23) - 1) * 0.7152557373;

        #endregion

        public double Read()
        {
            double result;
            var SendResult = _SendReceive(Mnemonic, new string[0]);

            if (SendResult[0].Contains("ERR"))
            {
                throw new InvalidDataException(String.Join(",", SendResult));
            }

            result = Convert.ToDouble(SendResult[0], CultureInfo.InvariantCulture);

            // A reply just beyond either bound throws ArgumentOutOfRangeException, with the reply
            // text as the parameter name.
            if ((result > MaximumValue) || (result < MinimumValue))
            {
                throw new ArgumentOutOfRangeException(String.Join(",", SendResult));
            }

            return result;
        }

        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);
    }
}
namespace Valberio.Equipment.SMD3Api
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;

    #endregion

    /// <summary>
    /// Reads and writes "BAKET" as an integer from 0 to 200 inclusive. Unlike the double-valued
    /// classes, parsing uses Convert.ToInt32.
    /// </summary>
    internal class BakeTemperatureClass
    {
        private readonly SendReceiveCallback _SendReceive;

        public BakeTemperatureClass(SendReceiveCallback sendReceive)
        {
            _SendReceive = sendReceive;
        }

        #region Protected Properties

        protected string Mnemonic => "BAKET";

        #endregion

        #region Public Properties

        /// <summary>
        /// The default equals MaximumValue, which the inclusive checks accept.
        /// </summary>
        public int EmulatedValueDefault => 200;

        #endregion

        #region Protected Properties

        protected int MaximumValue => 200;

        protected int MinimumValue => 0;

        #endregion

        public int Read()
        {
            int result;
            var SendResult = _SendReceive(Mnemonic, new string[0]);

            if (SendResult[0].Contains("ERR"))
            {
                throw new InvalidDataException(String.Join(",", SendResult));
            }

            // Convert.ToInt32 rejects fractional text, so a reply like "150.0" throws
            // FormatException instead of being rounded.
            result = Convert.ToInt32(SendResult[0], CultureInfo.InvariantCulture);

            if ((result > MaximumValue) || (result < MinimumValue))
            {
                throw new ArgumentOutOfRangeException(String.Join(",", SendResult));
            }

            return result;
        }

        public void Write(int value)
        {
            // 201 or -1 is refused here, before any exchange takes place.
            if ((value > MaximumValue) || (value < MinimumValue))
            {
                throw new ArgumentOutOfRangeException();
            }

            List<string> args = new List<string>();
            args.Add(value.ToString(CultureInfo.InvariantCulture));

            var SendResult = _SendReceive(Mnemonic, args.ToArray());

            if (SendResult.Length != 0)
            {
                if (SendResult[0].Contains("ERR"))
                {
                    throw new InvalidDataException(String.Join(",", SendResult));
                }

                // The echo is compared as an integer: writing 150 passes on "150", while "149"
                // throws DataMissmatchException.
                if (Convert.ToInt32(SendResult[0], CultureInfo.InvariantCulture) != value)
                {
                    throw new DataMissmatchException();
                }
            }
        }

        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);
    }
}
namespace Valberio.Equipment.SMD3Api
{
    #region Using Directives

    using System;

    #endregion

    /// <summary>
    /// Holds only the "CLR" mnemonic and a default value. It has no callback and sends nothing, so
    /// issuing the command is left to whoever reads the mnemonic.
    /// </summary>
    internal class ClearClass
    {
        #region Public Properties

        public string Mnemonic => "CLR";

        public double EmulatedValueDefault => 1.0;

        #endregion
    }
}
namespace Valberio.Equipment.SMD3Api
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;

    #endregion

    /// <summary>
    /// Reads and writes "IHD" as a double from 0.0 to 327 inclusive, following the same query,
    /// error, parse and bound steps as the other double settings.
    /// </summary>
    internal class CurrentReductionDelayClass
    {
        private readonly SendReceiveCallback _SendReceive;

        public CurrentReductionDelayClass(SendReceiveCallback sendReceive)
        {
            _SendReceive = sendReceive;
        }

        #region Protected Properties

        protected string Mnemonic => "IHD";

        #endregion

        #region Public Properties

        public double EmulatedValueDefault => 10.0;

        #endregion

        #region Protected Properties

        /// <summary>
        /// The bound is 327 with no fractional part, so 327.0 passes and 327.5 throws on both read
        /// and write.
        /// </summary>
        protected double MaximumValue => 327;

        protected double MinimumValue => 0.0;

        #endregion

        public double Read()
        {
            double result;
            var SendResult = _SendReceive(Mnemonic, new string[0]);

            if (SendResult[0].Contains("ERR"))
            {
                throw new InvalidDataException(String.Join(",", SendResult));
            }

            // Parsing uses the invariant culture, so "12.5" yields 12.5 even on comma-decimal
            // hosts.
            result = Convert.ToDouble(SendResult[0], CultureInfo.InvariantCulture);

            if ((result > MaximumValue) || (result < MinimumValue))
            {
                throw new ArgumentOutOfRangeException(String.Join(",", SendResult));
            }

            return result;
        }

        public void Write(double value)
        {
            if ((value > MaximumValue) || (value < MinimumValue))
            {
                throw new ArgumentOutOfRangeException();
            }

            List<string> args = new List<string>();
            args.Add(value.ToString(CultureInfo.InvariantCulture));

            var SendResult = _SendReceive(Mnemonic, args.ToArray());

            if (SendResult.Length != 0)
            {
                if (SendResult[0].Contains("ERR"))
                {
                    throw new InvalidDataException(String.Join(",", SendResult));
                }

                // Writing 10.0 sends "10". An echo of "10" or "10.0" parses back to 10.0 and
                // passes.
                if (Convert.ToDouble(SendResult[0], CultureInfo.InvariantCulture) != value)
                {
                    throw new DataMissmatchException();
                }
            }
        }

        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);
    }
}

namespace Valberio.Equipment.SMD3Api
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;

    #endregion

    /// <summary>
    /// Reads and writes "DMAX" with the same two-value read and unbounded write as the "AMAX"
    /// class, including the same User bound.
    /// </summary>
    internal class DecelerationClass
    {
        /// <summary>
        /// Read assigns into this field and then returns it, so the last parsed pair stays here
        /// between calls.
        /// </summary>
        private SMD3.ProfileItem decelerationValues;

        private readonly SendReceiveCallback _SendReceive;

        public DecelerationClass(SendReceiveCallback sendReceive)
        {
            _SendReceive = sendReceive;
        }

        #region Protected Properties

        protected string Mnemonic => "DMAX";

        #endregion

        #region Public Properties

        public double EmulatedValueDefault => 100.0;

        #endregion

        #region Protected Properties

        protected double MaximumValue => (Math.Pow(2, 16) - 1) * 65.48361853;

        protected double MinimumValue => 0.0;

        #endregion

        public SMD3.ProfileItem Read()
        {
            var SendResult = _SendReceive(Mnemonic, new string[0]);

            if (SendResult[0].Contains("ERR"))
            {
                throw new InvalidDataException(String.Join(",", SendResult));
            }

            // Needs reply elements 0 and 1. If element 1 is missing or not a number, User has
            // already been replaced before the exception is thrown.
            decelerationValues.User = Double.Parse(SendResult[0], CultureInfo.InvariantCulture);
            decelerationValues.Real = Double.Parse(SendResult[1], CultureInfo.InvariantCulture);

            // Only User is checked against the bounds; Real is passed through as parsed.
            if ((decelerationValues.User > MaximumValue) || (decelerationValues.User < MinimumValue))
            {
                throw new ArgumentOutOfRangeException();
            }

            return decelerationValues;
        }

        /// <summary>
        /// The value is sent without a bound check, so a negative value is still transmitted and
        /// judged only by the reply.
        /// </summary>
        public void Write(double arg)
        {
            List<string> args = new List<string>();
            args.Add(arg.ToString(CultureInfo.InvariantCulture));
            var SendResult = _SendReceive(Mnemonic, args.ToArray());

            if (SendResult.Length != 0)
            {
                if (SendResult[0].Contains("ERR"))
                {
                    throw new InvalidDataException(String.Join(",", SendResult));
                }

                if (Convert.ToDouble(SendResult[0], CultureInfo.InvariantCulture) != arg)
                {
                    throw new DataMissmatchException();
                }
            }
        }

        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);
    }
}
namespace Valberio.Equipment.SMD3Api
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Globalization;

    #endregion

    /// <summary>
    /// Holds only the "ESTOP" mnemonic and an integer default. It has no callback, so sending the
    /// stop is done elsewhere with this mnemonic.
    /// </summary>
    internal class EmergencyStopClass
    {
        #region Public Properties

        public string Mnemonic => "ESTOP";

        public int EmulatedValueDefault => 0;

        #endregion
    }
}

namespace Valberio.Equipment.SMD3Api
{
    #region Using Directives

    using System;

    #endregion

    /// <summary>
    /// Holds only the "LOADFD" mnemonic and a default of 1. It has no callback and performs no
    /// exchange itself.
    /// </summary>
    internal class FactoryResetClass
    {
        #region Public Properties

        public string Mnemonic => "LOADFD";

        public int EmulatedValueDefault => 1;

        #endregion
    }
}
namespace Valberio.Equipment.SMD3Api
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;

    #endregion

    /// <summary>
    /// Queries "FW" and passes element 0, unparsed, to the FirmwareVersion constructor. The bounds
    /// declared in this class are not applied by Read.
    /// </summary>
    internal class FirmwareVersionClass
    {
        private readonly SendReceiveCallback _SendReceive;

        public FirmwareVersionClass(SendReceiveCallback sendReceive)
        {
            _SendReceive = sendReceive;
        }

        #region Protected Properties

        protected string Mnemonic => "FW";

        #endregion

        #region Public Properties

        public double EmulatedValueDefault => 100.1;

        #endregion

        #region Protected Properties

        protected double MaximumValue => 1000000.0;

        protected double MinimumValue => 0.0;

        #endregion

        public FirmwareVersion Read()
        {
            var SendResult = _SendReceive(Mnemonic, new string[0]);

            if (SendResult[0].Contains("ERR"))
            {
                throw new InvalidDataException(String.Join(",", SendResult));
            }

            // Any further reply elements are dropped. How the text is interpreted, and what
            // happens if it is malformed, depends on FirmwareVersion.
            return new FirmwareVersion(SendResult[0]);
        }

        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);
    }
}
namespace Valberio.Equipment.SMD3Api
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;

    #endregion

    /// <summary>
    /// Reads and writes "F" as the Freewheel enum, sending the member's integer value and decoding
    /// replies back into the enum.
    /// </summary>
    internal class FreewheelClass
    {
        private readonly SendReceiveCallback _SendReceive;

        public FreewheelClass(SendReceiveCallback sendReceive)
        {
            _SendReceive = sendReceive;
        }

        #region Protected Properties

        protected string Mnemonic => "F";

        #endregion

        #region Public Properties

        public Freewheel EmulatedValueDefault => Freewheel.Normal_Operation;

        #endregion

        public Freewheel Read()
        {
            int result;
            var SendResult = _SendReceive(Mnemonic, new string[0]);

            if (SendResult[0].Contains("ERR"))
            {
                throw new InvalidDataException(String.Join(",", SendResult));
            }

            // A read reply may carry text in parentheses after the number. Only the part before
            // the first "(" is parsed, so "1(text)" yields 1.
            int stringEnd = SendResult[0].IndexOf('(');
            if (stringEnd != -1)
            {
                result = Convert.ToInt32(SendResult[0].Substring(0, stringEnd), CultureInfo.InvariantCulture);
            }
            else
            {
                result = Convert.ToInt32(SendResult[0], CultureInfo.InvariantCulture);
            }

            // The cast does not check the integer against the enum's defined members, so an
            // unknown code still comes back as a Freewheel value.
            return (Freewheel)result;
        }

        public void Write(Freewheel value)
        {
            List<string> args = new List<string>();
            // Convert.ToInt32 on the enum gives its underlying number, which is sent as plain
            // digits.
            args.Add(Convert.ToInt32(value).ToString());

            var SendResult = _SendReceive(Mnemonic, args.ToArray());

            if (SendResult.Length != 0)
            {
                // The checks run from most specific to least. "ERR -2" and "ERR -1" both also
                // contain "ERR", so reordering them would send every error to the generic
                // Exception.
                if (SendResult[0].Contains("ERR -2"))
                {
                    throw new InvalidDataException(String.Join(",", SendResult));
                }

                if (SendResult[0].Contains("ERR -1"))
                {
                    // "ERR -1" is reported as InvalidOperationException, so a caller can tell it
                    // apart from the "ERR -2" data error.
                    throw new InvalidOperationException(String.Join(",", SendResult));
                }

                if (SendResult[0].Contains("ERR"))
                {
                    // Any other ERR text becomes a plain Exception, with the joined reply as its
                    // message.
                    throw new Exception(String.Join(",", SendResult));
                }

                // The echo is parsed up to the "(...)" suffix seen on reads.
                if (Convert.ToInt32(SendResult[0].Split('(')[0], CultureInfo.InvariantCulture) != (int)value)
                {
                    throw new DataMissmatchException();
                }
            }
        }

        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);
    }
}
namespace Valberio.Equipment.SMD3Api
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;

    #endregion

    /// <summary>
    /// Reads and writes "IH" as a double bounded to 0.0 through 1.044 inclusive, the same range as
    /// the "IA" setting.
    /// </summary>
    internal class HoldCurrentClass
    {
        private readonly SendReceiveCallback _SendReceive;

        public HoldCurrentClass(SendReceiveCallback sendReceive)
        {
            _SendReceive = sendReceive;
        }

        #region Protected Properties

        protected string Mnemonic => "IH";

        #endregion

        #region Public Properties

        /// <summary>
        /// The default sits exactly on MaximumValue, which the inclusive checks accept.
        /// </summary>
        public double EmulatedValueDefault => 1.044;

        #endregion

        #region Protected Properties

        protected double MaximumValue => 1.044;

        protected double MinimumValue => 0.0;

        #endregion

        public double Read()
        {
            double result;
            var SendResult = _SendReceive(Mnemonic, new string[0]);

            if (SendResult[0].Contains("ERR"))
            {
                throw new InvalidDataException(String.Join(",", SendResult));
            }

            result = Convert.ToDouble(SendResult[0], CultureInfo.InvariantCulture);

            if ((result > MaximumValue) || (result < MinimumValue))
            {
                throw new ArgumentOutOfRangeException(String.Join(",", SendResult));
            }

            return result;
        }

        public void Write(double value)
        {
            if ((value > MaximumValue) || (value < MinimumValue))
            {
                // The check runs before sending, so 1.05 never reaches the callback.
                throw new ArgumentOutOfRangeException();
            }

            List<string> args = new List<string>();
            args.Add(value.ToString(CultureInfo.InvariantCulture));

            var SendResult = _SendReceive(Mnemonic, args.ToArray());

            if (SendResult.Length != 0)
            {
                if (SendResult[0].Contains("ERR"))
                {
                    throw new InvalidDataException(String.Join(",", SendResult));
                }

                // This is an exact double comparison: writing 1.044 passes on "1.044" and throws
                // on "1.04".
                if (Convert.ToDouble(SendResult[0], CultureInfo.InvariantCulture) != value)
                {
                    throw new DataMissmatchException();
                }
            }
        }

        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);
    }
}
namespace Valberio.Equipment.SMD3Api
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;

    #endregion

    /// <summary>
    /// Reads and writes "IDENT" as a boolean carried as integer text: 1 for true, 0 for false.
    /// </summary>
    internal class IdentifyClass
    {
        private readonly SendReceiveCallback _SendReceive;

        public IdentifyClass(SendReceiveCallback sendReceive)
        {
            _SendReceive = sendReceive;
        }

        #region Protected Properties

        protected string Mnemonic => "IDENT";

        #endregion

        #region Public Properties

        public bool EmulatedValueDefault => false;

        #endregion

        public bool Read()
        {
            var SendResult = _SendReceive(Mnemonic, new string[0]);

            if (SendResult[0].Contains("ERR"))
            {
                throw new InvalidDataException(String.Join(",", SendResult));
            }

            // Element 0 must be integer text. "0" gives false, and any other integer, such as "1"
            // or "2", gives true; "true" or "1.0" throws FormatException.
            return Convert.ToBoolean(Convert.ToInt32(SendResult[0]));
        }

        public void Write(bool value)
        {
            List<string> args = new List<string>();
            // true becomes 1.0 and false becomes 0.0, whose ToString gives "1" and "0", so the
            // callback receives integer text.
            args.Add(Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString());

            var SendResult = _SendReceive(Mnemonic, args.ToArray());

            if (SendResult.Length != 0)
            {
                if (SendResult[0].Contains("ERR"))
                {
                    throw new InvalidDataException(String.Join(",", SendResult));
                }

                // Both sides are compared as doubles, so writing true expects an echo that parses
                // to 1; an echo of "0" throws DataMissmatchException.
                if (Convert.ToDouble(SendResult[0], CultureInfo.InvariantCulture) != Convert.ToDouble(value, CultureInfo.InvariantCulture))
                {
                    throw new DataMissmatchException();
                }
            }
        }

        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);
    }
}
namespace Valberio.Equipment.SMD3Api
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;

    #endregion

    /// <summary>
    /// Reads and writes "AUTOJS" as a boolean, using the same 0 or 1 text encoding and echo check
    /// as "IDENT".
    /// </summary>
    internal class JoystickAutoSelectClass
    {
        private readonly SendReceiveCallback _SendReceive;

        public JoystickAutoSelectClass(SendReceiveCallback sendReceive)
        {
            _SendReceive = sendReceive;
        }

        #region Protected Properties

        protected string Mnemonic => "AUTOJS";

        #endregion

        #region Public Properties

        public bool EmulatedValueDefault => false;

        #endregion

        public bool Read()
        {
            var SendResult = _SendReceive(Mnemonic, new string[0]);

            if (SendResult[0].Contains("ERR"))
            {
                throw new InvalidDataException(String.Join(",", SendResult));
            }

            // Zero gives false and any other integer gives true; non-integer text throws
            // FormatException.
            return Convert.ToBoolean(Convert.ToInt32(SendResult[0]));
        }

        public void Write(bool value)
        {
            List<string> args = new List<string>();
            // Sends "1" for true and "0" for false.
            args.Add(Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString());

            var SendResult = _SendReceive(Mnemonic, args.ToArray());

            if (SendResult.Length != 0)
            {
                if (SendResult[0].Contains("ERR"))
                {
                    throw new InvalidDataException(String.Join(",", SendResult));
                }

                if (Convert.ToDouble(SendResult[0], CultureInfo.InvariantCulture) != Convert.ToDouble(value, CultureInfo.InvariantCulture))
                {
                    throw new DataMissmatchException();
                }
            }
        }

        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);
    }
}
namespace Valberio.Equipment.SMD3Api
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;

    #endregion

    /// <summary>
    /// Reads and writes "JSMODE" as the Jsmode enum, with the same suffix stripping and error
    /// mapping as the other enum settings.
    /// </summary>
    internal class JoystickModeClass
    {
        private readonly SendReceiveCallback _SendReceive;

        public JoystickModeClass(SendReceiveCallback sendReceive)
        {
            _SendReceive = sendReceive;
        }

        #region Protected Properties

        protected string Mnemonic => "JSMODE";

        #endregion

        #region Public Properties

        public Jsmode EmulatedValueDefault => Jsmode.Continuous;

        #endregion

        public Jsmode Read()
        {
            int result;
            var SendResult = _SendReceive(Mnemonic, new string[0]);

            if (SendResult[0].Contains("ERR"))
            {
                throw new InvalidDataException(String.Join(",", SendResult));
            }

            int stringEnd = SendResult[0].IndexOf('(');
            if (stringEnd != -1)
            {
                // These Convert.ToInt32 calls pass no format provider, so the current culture is
                // used. Plain digit text parses the same either way.
                result = Convert.ToInt32(SendResult[0].Substring(0, stringEnd));
            }
            else
            {
                result = Convert.ToInt32(SendResult[0]);
            }

            // The integer is cast without checking the defined Jsmode members.
            return (Jsmode)result;
        }

        public void Write(Jsmode value)
        {
            List<string> args = new List<string>();
            args.Add(Convert.ToInt32(value).ToString());

            var SendResult = _SendReceive(Mnemonic, args.ToArray());

            if (SendResult.Length != 0)
            {
                // "ERR -2" must be tested before the plain "ERR" check, which would also match it.
                if (SendResult[0].Contains("ERR -2"))
                {
                    throw new InvalidDataException(String.Join(",", SendResult));
                }

                if (SendResult[0].Contains("ERR -1"))
                {
                    throw new InvalidOperationException(String.Join(",", SendResult));
                }

                if (SendResult[0].Contains("ERR"))
                {
                    throw new Exception(String.Join(",", SendResult));
                }

                // The echo is cut at the first "(" before comparing, so "2(text)" matches a
                // written value of 2.
                if (Convert.ToInt32(SendResult[0].Split('(')[0], CultureInfo.InvariantCulture) != (int)value)
                {
                    throw new DataMissmatchException();
                }
            }
        }

        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);
    }
}
namespace Valberio.Equipment.SMD3Api
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;

    #endregion

    /// <summary>
    /// Reads and writes "L-" as a boolean carried as integer text, 1 for true and 0 for false.
    /// </summary>
    internal class LimitNegativeEnableClass
    {
        private readonly SendReceiveCallback _SendReceive;

        public LimitNegativeEnableClass(SendReceiveCallback sendReceive)
        {
            _SendReceive = sendReceive;
        }

        #region Protected Properties

        protected string Mnemonic => "L-";

        #endregion

        #region Public Properties

        public bool EmulatedValueDefault => false;

        #endregion

        public bool Read()
        {
            var SendResult = _SendReceive(Mnemonic, new string[0]);

            if (SendResult[0].Contains("ERR"))
            {
                throw new InvalidDataException(String.Join(",", SendResult));
            }

            // Zero gives false and any other integer gives true.
            return Convert.ToBoolean(Convert.ToInt32(SendResult[0]));
        }

        public void Write(bool value)
        {
            List<string> args = new List<string>();
            args.Add(Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString());

            var SendResult = _SendReceive(Mnemonic, args.ToArray());

            if (SendResult.Length != 0)
            {
                if (SendResult[0].Contains("ERR"))
                {
                    throw new InvalidDataException(String.Join(",", SendResult));
                }

                // Writing false expects an echo that parses to 0.
                if (Convert.ToDouble(SendResult[0], CultureInfo.InvariantCulture) != Convert.ToDouble(value, CultureInfo.InvariantCulture))
                {
                    throw new DataMissmatchException();
                }
            }
        }

        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);
    }
}
namespace Valberio.Equipment.SMD3Api
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;

    #endregion

    /// <summary>
    /// Reads and writes "LP-" as the Polarity enum, sending its underlying integer and decoding
    /// replies that may carry a parenthesized suffix.
    /// </summary>
    internal class LimitNegativePolarityClass
    {
        private readonly SendReceiveCallback _SendReceive;

        public LimitNegativePolarityClass(SendReceiveCallback sendReceive)
        {
            _SendReceive = sendReceive;
        }

        #region Protected Properties

        protected string Mnemonic => "LP-";

        #endregion

        #region Public Properties

        public Polarity EmulatedValueDefault => Polarity.Active_High;
        
        #endregion

        public Polarity Read()
        {
            int result;
            var SendResult = _SendReceive(Mnemonic, new string[0]);

            if (SendResult[0].Contains("ERR"))
            {
                throw new InvalidDataException(String.Join(",", SendResult));
            }

            // Only the digits before the first "(" are parsed; if there is no "(", the whole
            // element is parsed.
            int stringEnd = SendResult[0].IndexOf('(');
            if (stringEnd != -1)
            {
                result = Convert.ToInt32(SendResult[0].Substring(0, stringEnd), CultureInfo.InvariantCulture);
            }
            else
            {
                result = Convert.ToInt32(SendResult[0], CultureInfo.InvariantCulture);
            }

            return (Polarity)result;
        }

        public void Write(Polarity value)
        {
            List<string> args = new List<string>();
            args.Add(Convert.ToInt32(value).ToString());

            var SendResult = _SendReceive(Mnemonic, args.ToArray());

            if (SendResult.Length != 0)
            {
                // These checks run from specific to generic because every coded error text also
                // contains "ERR".
                if (SendResult[0].Contains("ERR -2"))
                {
                    throw new InvalidDataException(String.Join(",", SendResult));
                }

                if (SendResult[0].Contains("ERR -1"))
                {
                    throw new InvalidOperationException(String.Join(",", SendResult));
                }

                if (SendResult[0].Contains("ERR"))
                {
                    throw new Exception(String.Join(",", SendResult));
                }

                // Splitting on "(" and taking element 0 gives the whole string when there is no
                // "(", so plain "1" and "1(text)" compare alike.
                if (Convert.ToInt32(SendResult[0].Split('(')[0], CultureInfo.InvariantCulture) != (int)value)
                {
                    throw new DataMissmatchException();
                }
            }
        }

        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);
    }
}
namespace Valberio.Equipment.SMD3Api
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;

    #endregion

    /// <summary>
    /// Reads and writes "L+" as a boolean carried as integer text. Here the default is protected,
    /// so only this class and its subclasses can read it.
    /// </summary>
    internal class LimitPositiveEnableClass
    {
        private readonly SendReceiveCallback _SendReceive;

        public LimitPositiveEnableClass(SendReceiveCallback sendReceive)
        {
            _SendReceive = sendReceive;
        }

        #region Protected Properties

        protected string Mnemonic => "L+";

        #endregion

        #region Protected Properties

        protected bool EmulatedValueDefault => false;

        #endregion

        public bool Read()
        {
            var SendResult = _SendReceive(Mnemonic, new string[0]);

            if (SendResult[0].Contains("ERR"))
            {
                throw new InvalidDataException(String.Join(",", SendResult));
            }

            // Zero gives false and any other integer gives true; an empty or fractional reply
            // throws FormatException.
            return Convert.ToBoolean(Convert.ToInt32(SendResult[0]));
        }

        public void Write(bool value)
        {
            List<string> args = new List<string>();
            args.Add(Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString());

            var SendResult = _SendReceive(Mnemonic, args.ToArray());

            if (SendResult.Length != 0)
            {
                if (SendResult[0].Contains("ERR"))
                {
                    throw new InvalidDataException(String.Join(",", SendResult));
                }

                // Writing true expects an echo that parses to 1.
                if (Convert.ToDouble(SendResult[0], CultureInfo.InvariantCulture) != Convert.ToDouble(value, CultureInfo.InvariantCulture))
                {
                    throw new DataMissmatchException();
                }
            }
        }

        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);
    }
}
namespace Valberio.Equipment.SMD3Api
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;

    #endregion

    /// <summary>
    /// Reads and writes "LP+" as the Polarity enum, with the same parsing and error mapping as
    /// "LP-".
    /// </summary>
    internal class LimitPositivePolarityClass
    {
        private readonly SendReceiveCallback _SendReceive;

        public LimitPositivePolarityClass(SendReceiveCallback sendReceive)
        {
            _SendReceive = sendReceive;
        }

        #region Protected Properties

        protected string Mnemonic => "LP+";

        #endregion

        #region Public Properties

        public Polarity EmulatedValueDefault => Polarity.Active_High;

        #endregion

        public Polarity Read()
        {
            int result;
            var SendResult = _SendReceive(Mnemonic, new string[0]);

            if (SendResult[0].Contains("ERR"))
            {
                throw new InvalidDataException(String.Join(",", SendResult));
            }

            int stringEnd = SendResult[0].IndexOf('(');
            if (stringEnd != -1)
            {
                result = Convert.ToInt32(SendResult[0].Substring(0, stringEnd), CultureInfo.InvariantCulture);
            }
            else
            {
                result = Convert.ToInt32(SendResult[0], CultureInfo.InvariantCulture);
            }

            return (Polarity)result;
        }

        public void Write(Polarity value)
        {
            List<string> args = new List<string>();
            // Convert.ToInt32 with a provider still gives the enum's underlying number, sent as
            // digits.
            args.Add(Convert.ToInt32(value, CultureInfo.InvariantCulture).ToString());

            var SendResult = _SendReceive(Mnemonic, args.ToArray());

            if (SendResult.Length != 0)
            {
                if (SendResult[0].Contains("ERR -2"))
                {
                    throw new InvalidDataException(String.Join(",", SendResult));
                }

                if (SendResult[0].Contains("ERR -1"))
                {
                    throw new InvalidOperationException(String.Join(",", SendResult));
                }

                if (SendResult[0].Contains("ERR"))
                {
                    throw new Exception(String.Join(",", SendResult));
                }

                // The echo is cut at the first "(" and compared as an integer with the written
                // member's value.
                if (Convert.ToInt32(SendResult[0].Split('(')[0], CultureInfo.InvariantCulture) != (int)value)
                {
                    throw new DataMissmatchException();
                }
            }
        }

        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);
    }
}
namespace Valberio.Equipment.SMD3Api
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;

    #endregion

    /// <summary>
    /// Reads and writes "L" as a boolean carried as integer text, using the same encoding as the
    /// separate "L+" and "L-" settings.
    /// </summary>
    internal class LimitsEnableClass
    {
        private readonly SendReceiveCallback _SendReceive;

        public LimitsEnableClass(SendReceiveCallback sendReceive)
        {
            _SendReceive = sendReceive;
        }

        #region Protected Properties

        protected string Mnemonic => "L";

        #endregion

        #region Public Properties

        public bool EmulatedValueDefault => false;

        #endregion

        public bool Read()
        {
            var SendResult = _SendReceive(Mnemonic, new string[0]);

            if (SendResult[0].Contains("ERR"))
            {
                throw new InvalidDataException(String.Join(",", SendResult));
            }

            // Both conversions take the invariant culture. As with the other boolean reads, zero
            // is false and any other integer is true.
            return Convert.ToBoolean(Convert.ToInt32(SendResult[0], CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
        }

        public void Write(bool value)
        {
            List<string> args = new List<string>();
            args.Add(Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString());

            var SendResult = _SendReceive(Mnemonic, args.ToArray());

            if (SendResult.Length != 0)
            {
                if (SendResult[0].Contains("ERR"))
                {
                    throw new InvalidDataException(String.Join(",", SendResult));
                }

                // Writing true expects an echo that parses to 1, and false expects 0; any other
                // echo throws DataMissmatchException.
                if (Convert.ToDouble(SendResult[0], CultureInfo.InvariantCulture) != Convert.ToDouble(value, CultureInfo.InvariantCulture))
                {
                    throw new DataMissmatchException();
                }
            }
        }

        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);
    }
}
