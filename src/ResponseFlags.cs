/*
 * Holds two 16-bit flag sets, one for errors and one for states, whose bits combine with bitwise
 * OR. For example, an Error of 0x0C is MotorOverTemperature plus MotorShort. States has no 0x20
 * bit, and None is zero in both.
 */
using System;

namespace Valberio.Equipment.SMD3Api
{
    public class ResponseFlags
    {
        [Flags]
        public enum Errors : ushort
        {
            None = 0,
            TemperatureSensorShorted = 0x01,
            TemperatureSensorOpen = 0x02,
            MotorOverTemperature = 0x04,
            MotorShort = 0x08,
            ExternalInhibit = 0x10,
            EmergencyStop = 0x20,
            ConfigurationError = 0x40,
        }

        [Flags]
        public enum States : ushort
        {
            None = 0,
            JoystickConnected = 0x01,
            LimitNegative = 0x02,
            LimitPositive = 0x04,
            ExternalEnable = 0x08,
            IdentModeActive = 0x10,
            MotorStandby = 0x40,
            BakeActive = 0x80,
            TargetVelocityReached = 0x100,
        }

        public Errors Error { set; get; }

        public States Status { set; get; }
    }
}
