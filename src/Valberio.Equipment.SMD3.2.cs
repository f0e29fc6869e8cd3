using System;
using System.ComponentModel;

namespace Valberio.Equipment.SMD3Api
{
    #region project
    /// <summary>
    ///  Selected RTD probe function.
    /// </summary>
    [TypeConverter(typeof(MyDescriptionConverter))]
    public enum Tsel
    {
        /// <summary>
        /// For Thermocouple
        /// </summary>
        [Description("Thermocouple")]
        Thermocouple = 0,
        /// <summary>
        /// For RTD
        /// </summary>
        [Description("RTD")]
        RTD = 1,
    };
    /// <summary>
    /// Select Microstep resolution function.
    /// </summary>
    [TypeConverter(typeof(MyDescriptionConverter))]
    public enum Res
    {
        /// <summary>
        /// Microstep per step
        /// </summary>
        [Description("8")]
        MicroStep_8 = 8,
        /// <summary>
        /// Microstep per step
        /// </summary>
        [Description("16")]
        MicroStep_16 = 16,
        /// <summary>
        /// Microstep per step
        /// </summary>
        [Description("32")]
        MicroStep_32 = 32,
        /// <summary>
        /// Microstep per step
        /// </summary>
        [Description("64")]
        MicroStep_64 = 64 ,
        /// <summary>
        /// Microstep per step
        /// </summary>
        [Description("128")]
        MicroStep_128 = 128,
        /// <summary>
        /// Microstep per step
        /// </summary>
        [Description("256")]
        MicroStep_256 = 256,
    }
    /// <summary>
    ///Select mode of CHM-235/CHM-245 from 0 to 5. 
    /// </summary>
    [TypeConverter(typeof(MyDescriptionConverter))]
    public enum Mode
    {
        /// <summary>
        /// For step and direction
        /// </summary>
        [Description("Step and direction")]
        StepDir = 0,
        /// <summary>
        /// For step and direction triggered velocity.
        /// </summary>
        [Description("S/D triggered velocity")]
        StepDirTrigg = 1,
        /// <summary>
        /// For USB remote control.
        /// </summary>
        [Description("USB remote control")]
        Remote = 2,
        /// <summary>
        /// For joystick control.
        /// </summary>
        [Description("Joystick")]
        Joystick = 3,
        /// <summary>
        /// For bake mode.
        /// </summary>
        [Description("Bake")]
        Bake = 4,
        /// <summary>
        /// For home mode.
        /// </summary>
        [Description("Home")]
        Home = 5,
    };
    /// <summary>
    /// Select direction mode of step.
    /// </summary>
    public enum Direction
    {
        /// <summary>
        /// for clockwise which can selct positie and negative also
        /// </summary>
        Clockwise = 0,
        /// <summary>
        /// For counterclockwise which can select positive and negative also
        /// </summary>
        Counterclockwise = 1,
        /// <summary>
        /// For clockwise.
        /// </summary>
        CW = 0,
        /// <summary>
        /// For Counterclockwise.
        /// </summary>
        CCW = 1,
        /// <summary>
        /// For positive.
        /// </summary>
        Positive = 0,
        /// <summary>
        /// For negative.
        /// </summary>
        Negative = 1,
    };
    /// <summary>
    /// Select active high and low mode.
    /// </summary>
    [TypeConverter(typeof(MyDescriptionConverter))]
    public enum Polarity
    {
        /// <summary>
        /// Active high mode.
        /// </summary>
        [Description("H")]
        Active_High = 0,
        /// <summary>
        /// Active low mode.
        /// </summary>
        [Description("L")]
        Active_Low = 1,
    };
    #endregion project
    #region local
    /// <summary>
    /// Selecte rising edge mode and rising and falling mode.
    /// </summary>
    [TypeConverter(typeof(MyDescriptionConverter))]
    public enum Edge
    {
        /// <summary>
        /// for rising edge mode.
        /// </summary>
        [Description("Rising")]
        Rising = 0,
        /// <summary>
        /// for rising and falling edge mode.
        /// </summary>
        [Description("Rising and falling")]
        Both = 1,
    };
    /// <summary>
    /// Select phase current selection.
    /// </summary>
    [TypeConverter(typeof(MyDescriptionConverter))]
    public enum Freewheel
    {
        /// <summary>
        /// For normal operation.
        /// </summary>
        [Description("Normal")]
        Normal_Operation = 0,
        /// <summary>
        /// For Freewheel mode
        /// </summary>
        [Description("Freewheel")]
        Freewheel = 1,
        /// <summary>
        /// For Lower Short mode.
        /// </summary>
        [Description("Phase shorted")]
        CoilShortedLS = 2,
    };
    /// <summary>
    /// Select joystick continuous or single step operation mode.
    /// </summary>
    [TypeConverter(typeof(MyDescriptionConverter))]
    public enum Jsmode
    {
        /// <summary>
        /// For single step operation mode.
        /// </summary>
        [Description("Single step")]
        Single_Step = 0,
        /// <summary>
        /// For continuous mode.
        /// </summary>
        [Description("Continuous")]
        Continuous = 1,
    };
    /// <summary>
    /// Select hard or soft stop.
    /// </summary>
    [TypeConverter(typeof(MyDescriptionConverter))]
    public enum StopMode
    {
        /// <summary>
        /// For Hard stop.
        /// </summary>
        [Description("Hard")]
        Hard_Stop = 0,
        /// <summary>
        /// For soft stop.
        /// </summary>
        [Description("Soft")]
        Soft_Stop = 1,
    };
    /// <summary>
    /// Select interpolation state.
    /// </summary>
    [TypeConverter(typeof(MyDescriptionConverter))]
    public enum Interp
    {
        /// <summary>
        /// For interpolation state
        /// </summary>
        [Description("None")]
        Normal = 0,
        /// <summary>
        /// For interpolation state as 256.
        /// </summary>
        [Description("256x")]
        Interp256Microstep = 1,
    };
    #endregion local
} // namespace Valberio.Equipment.SMD3Api
