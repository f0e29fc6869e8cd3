/*
 * Drives a motion controller over a serial line by sending comma-separated mnemonic commands and
 * reading one-line replies. Every exchange goes through SendReceive. The per-setting helper
 * objects built in BuildProperties are handed SendReceive for their reads and writes. Action
 * methods such as moves, stops and Store send their helper's mnemonic themselves and turn ERR
 * replies into exceptions. Each reply's status and error words are parsed into the shared
 * ResponseFlag object, which Flags and the standby wait read back. Commands need an open port,
 * which Connect provides after choosing a port by the resource pattern and checking the device's
 * replies.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Threading.Tasks;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Valberio.Equipment.SMD3Api
{
    /// <summary>
    /// One instance can be shared between threads for serial traffic, since locker serializes each
    /// write-read exchange; moves additionally poll for standby outside any single lock.
    /// </summary>
    public class SMD3
    {

        /// <summary>
        /// Pair returned by the profile readers: User is parsed from the first data field of the
        /// reply and Real from the second, as StartFrequencyClass.Read shows.
        /// </summary>
        public struct ProfileItem
        {
            public double User;
            public double Real;
        }

/// <summary>
/// The parameterless constructor creates it unconfigured; Connect sets its name, SerialConnect sets
/// its line settings, and Disconnect closes and disposes it.
/// </summary>
protected SerialPort _serialPort;
/// <summary>
/// Nothing in this class sets it; a derived class can turn it on. Then the action methods skip the
/// port, and moves and homing only store their argument in the helper's EmulatedValue. Property
/// reads and writes still go through SendReceive unless a derived class overrides it.
/// </summary>
protected bool _emulationMode = false;
/// <summary>
/// Action helpers built by BuildMethods without the SendReceive callback; the action methods below
/// read their Mnemonic, limits and EmulatedValue and do the exchange themselves.
/// </summary>
private ClearClass clear;
private EmergencyStopClass emergencyStop;
private FactoryResetClass factoryReset;
private LimitsPolarityClass limitsPolarity;
private LoadClass load;
private MoveAbsoluteClass moveAbsolute;
private MoveRelativeClass moveRelative;
private MoveVelocityClass moveVelocity;
private QuickStopClass quickStop;
private StartBakeClass startBake;
private StartHomeClass startHome;
private StopClass stop;
private StoreClass store;
/// <summary>
/// Setting helpers built by BuildProperties, each given SendReceive so that its Read and Write run
/// their own exchanges.
/// </summary>
private AccelerationClass acceleration;
private AccelerationCurrentClass accelerationCurrent;
private ActualPositionClass actualPosition;
private ActualStepFrequencyClass actualStepFrequency;
private BakeTemperatureClass bakeTemperature;
private CurrentReductionDelayClass currentReductionDelay;
private DecelerationClass deceleration;
private FirmwareVersionClass firmwareVersion;
private FreewheelClass freeWheel;
private HoldCurrentClass holdCurrent;
private IdentifyClass identify;
private JoystickAutoSelectClass joystickAutoSelect;
private JoystickModeClass joystickMode;
private LimitNegativeEnableClass limitNegativeEnable;
private LimitNegativePolarityClass limitNegativePolarity;
private LimitPositiveEnableClass limitPositiveEnable;
private LimitPositivePolarityClass limitPositivePolarity;
private LimitsEnableClass limitsEnable;
private LimitsStopModeClass limitsStopMode;
private MicrostepTransitionClass microstepTransition;
private ModeClass mode;
private MotorTemperatureClass motorTemperature;
private PowerdownDelayClass powerdownDelay;
private RelativePositionClass relativePosition;
private ResolutionClass resolution;
private RunCurrentClass runCurrent;
private SensorSelectClass sensorSelect;
private SerialNumberClass serialNumber;
private StartFrequencyClass startFrequency;
private StepEdgeClass stepEdge;
private StepFrequencyClass stepFrequency;
private StepInterpolationClass stepInterpolation;
private StopFrequencyClass stopFrequency;
private UseExternalEnableClass useExternalEnable;
private ZeroWaitTimeClass zerowaitTime;
/// <summary>
/// Guards each write-read exchange in SendReceive and, in Flags, the position read together with
/// the flag return.
/// </summary>
private readonly object locker;
/// <summary>
/// A single object updated in place by every reply, so a reference obtained from Flags keeps
/// changing as later commands run. It stays null after the SerialPort constructor until the first
/// parsed reply creates it.
/// </summary>
public ResponseFlags ResponseFlag { get; protected set; }

        /// <summary>
        /// Moves and homing take the direction as a single sign character. Every value other than
        /// Positive maps to "-".
        /// </summary>
        private static string DirectionToSmdArgument(Direction direction)
        {
            if (direction == Direction.Positive)
            {
                return "+";
            }
            else
            {
                return "-";
            }
        }

    /// <summary>
    /// Connect tests these in list order and uses the index of the first match to choose between
    /// scanning every port and opening a named one.
    /// </summary>
    protected List<Regex> resourceStrings = new List<Regex>();
    /// <summary>
    /// Creates an unopened port; nothing is sent during construction, so helpers can be built
    /// before locker is assigned.
    /// </summary>
    public SMD3()
    {
        ResponseFlag = new ResponseFlags();
        _serialPort = new SerialPort();
        BuildProperties();
        BuildRegex();
        BuildMethods();
        locker = new object();
    }
    
    /// <summary>
    /// Uses the caller's port as given, but SerialConnect overwrites its baud rate, framing,
    /// newline and timeouts on Connect, and Disconnect disposes it.
    /// </summary>
    public SMD3(SerialPort serialPort)
    {
        _serialPort = serialPort;
        BuildProperties();
        BuildRegex();
        BuildMethods();
        locker = new object();
    }
    
    /// <summary>
    /// Connect treats a match on index 0 as a scan of every port and any later index as a named
    /// port, so the generic pattern must stay first.
    /// </summary>
    private void BuildRegex()
    {
        // VISA protocol "SERIAL::COM#::INSTR" (not implemented) and Base protocol "COM[10-99]" share regular expressions
        resourceStrings.Add(new Regex(@"^COM$", RegexOptions.IgnoreCase));          // Generic "COM" for all
        // Anchored at both ends: "COM3" and "com12" match, while "COM3 extra" matches neither
        // pattern and "COM" alone matches only the first.
        resourceStrings.Add(new Regex(@"^COM[0-9]+$", RegexOptions.IgnoreCase));    // COM[10-99]
    }
    
    /// <summary>
    /// Passing SendReceive as a method group binds to the virtual method, so an override in a
    /// derived class serves every property read and write.
    /// </summary>
    private void BuildProperties()
    {
        acceleration = new AccelerationClass(SendReceive);
        accelerationCurrent = new AccelerationCurrentClass(SendReceive);
        actualPosition = new ActualPositionClass(SendReceive);
        actualStepFrequency = new ActualStepFrequencyClass(SendReceive);
        bakeTemperature = new BakeTemperatureClass(SendReceive);
        currentReductionDelay = new CurrentReductionDelayClass(SendReceive);
        deceleration = new DecelerationClass(SendReceive);
        firmwareVersion = new FirmwareVersionClass(SendReceive);
        freeWheel = new FreewheelClass(SendReceive);
        holdCurrent = new HoldCurrentClass(SendReceive);
        identify = new IdentifyClass(SendReceive);
        joystickAutoSelect = new JoystickAutoSelectClass(SendReceive);
        joystickMode = new JoystickModeClass(SendReceive);
        limitNegativeEnable = new LimitNegativeEnableClass(SendReceive);
        limitNegativePolarity = new LimitNegativePolarityClass(SendReceive);
        limitPositiveEnable = new LimitPositiveEnableClass(SendReceive);
        limitPositivePolarity = new LimitPositivePolarityClass(SendReceive);
        limitsEnable = new LimitsEnableClass(SendReceive);
        limitsStopMode = new LimitsStopModeClass(SendReceive);
        microstepTransition = new MicrostepTransitionClass(SendReceive);
        mode = new ModeClass(SendReceive);
        motorTemperature = new MotorTemperatureClass(SendReceive);
        powerdownDelay = new PowerdownDelayClass(SendReceive);
        relativePosition = new RelativePositionClass(SendReceive);
        resolution = new ResolutionClass(SendReceive);
        runCurrent = new RunCurrentClass(SendReceive);
        sensorSelect = new SensorSelectClass(SendReceive);
        serialNumber = new SerialNumberClass(SendReceive);
        startFrequency = new StartFrequencyClass(SendReceive);
        stepEdge = new StepEdgeClass(SendReceive);
        stepFrequency = new StepFrequencyClass(SendReceive);
        stepInterpolation = new StepInterpolationClass(SendReceive);
        stopFrequency = new StopFrequencyClass(SendReceive);
        useExternalEnable = new UseExternalEnableClass(SendReceive);
        zerowaitTime = new ZeroWaitTimeClass(SendReceive);
    }
        
    private void BuildMethods()
    {
        clear = new ClearClass();
        emergencyStop = new EmergencyStopClass();
        factoryReset = new FactoryResetClass();
        limitsPolarity = new LimitsPolarityClass();
        load = new LoadClass();
        moveAbsolute = new MoveAbsoluteClass();
        moveRelative = new MoveRelativeClass();
        moveVelocity = new MoveVelocityClass();
        quickStop = new QuickStopClass();
        startBake = new StartBakeClass();
        startHome = new StartHomeClass();
        stop = new StopClass();
        store = new StoreClass();
    }

    public bool PortIsOpen
    {
        get
        {
            return _serialPort.IsOpen;
        }
    }
    
    public string PortName
    {
        get
        {
            return _serialPort.PortName;
        }
    }
    
    public int PortBaud
    {
        get
        {
            return _serialPort.BaudRate;
        }
    }

    /// <summary>
    /// The Acceleration setter below is write-only; the configured value is read back through this
    /// pair instead.
    /// </summary>
    public ProfileItem AccelerationValues
    {
        get
        {
            return acceleration.Read();
        }
    }

    public double Acceleration
    {
        set
        {
            acceleration.Write(value);
        }
    }

    public double AccelerationCurrent
    {
        get
        {
            return accelerationCurrent.Read();
        }
        set
        {
            accelerationCurrent.Write(value);
        }
    }

    /// <summary>
    /// Each getter and setter from here on hands straight to its helper's Read or Write, which were
    /// given SendReceive; no value is cached in this class.
    /// </summary>
    public double ActualPosition
    {
        get
        {
            return actualPosition.Read();
        }
        set
        {
            actualPosition.Write(value);
        }
    }

    public double ActualStepFrequency
    {
        get
        {
            return actualStepFrequency.Read();
        }
    }

    public int BakeTemperature
    {
        get
        {
            return bakeTemperature.Read();
        }
        set
        {
            bakeTemperature.Write(value);
        }
    }

    public double CurrentReductionDelay
    {
        get
        {
            return currentReductionDelay.Read();
        }
        set
        {
            currentReductionDelay.Write(value);
        }
    }

    public ProfileItem DecelerationValues
    {
        get
        {
            return deceleration.Read();
        }
    }

    public double Deceleration
    {
        set
        {
            deceleration.Write(value);
        }
    }

    public FirmwareVersion FirmwareVersion
    {
        get
        {
            return firmwareVersion.Read();
        }
    }

    public ResponseFlags Flags()
    {
        // The lock (re-entered by SendReceive) keeps other callers' replies out between the read
        // and taking its flags.
        lock (locker)
        {
            // The position value is thrown away; the query is sent only because every reply
            // refreshes ResponseFlag.
            actualPosition.Read();
            return ResponseFlag;
        }
    }

    public Freewheel Freewheel
    {
        get
        {
            return freeWheel.Read();
        }
        set
        {
            freeWheel.Write(value);
        }
    }

    public double HoldCurrent
    {
        get
        {
            return holdCurrent.Read();
        }
        set
        {
            holdCurrent.Write(value);
        }
    }

    public bool Identify
    {
        get
        {
            return identify.Read();
        }
        set
        {
            identify.Write(value);
        }
    }

    public bool JoyStickAutoSelect
    {
        get
        {
            return joystickAutoSelect.Read();
        }
        set
        {
            joystickAutoSelect.Write(value);
        }
    }

    public Jsmode JoyStickMode
    {
        get
        {
            return joystickMode.Read();
        }
        set
        {
            joystickMode.Write(value);
        }
    }

    public bool LimitNegativeEnable
    {
        get
        {
            return limitNegativeEnable.Read();
        }
        set
        {
            limitNegativeEnable.Write(value);
        }
    }

    public Polarity LimitNegativePolarity
    {
        get
        {
            return limitNegativePolarity.Read();
        }
        set
        {
            limitNegativePolarity.Write(value);
        }
    }

    public bool LimitPositiveEnable
    {
        get
        {
            return limitPositiveEnable.Read();
        }
        set
        {
            limitPositiveEnable.Write(value);
        }
    }

    public Polarity LimitPositivePolarity
    {
        get
        {
            return limitPositivePolarity.Read();
        }
        set
        {
            limitPositivePolarity.Write(value);
        }
    }

    public bool LimitsEnable
    {
        get
        {
            return limitsEnable.Read();
        }
        set
        {
            limitsEnable.Write(value);
        }
    }

    public StopMode LimitsStopMode
    {
        get
        {
            return limitsStopMode.Read();
        }
        set
        {
            limitsStopMode.Write(value);
        }
    }

    public ProfileItem MicrostepTransitionValues
    {
        get
        {
            return microstepTransition.Read();
        }
    }

    public double MicrostepTransition
    {
        set
        {
            microstepTransition.Write(value);
        }
    }

    public Mode Mode
    {
        get
        {
            return mode.Read();
        }
        set
        {
            mode.Write(value);
        }
    }

    public double MotorTemperature
    {
        get
        {
            return motorTemperature.Read();
        }
    }

    public double PowerdownDelay
    {
        get
        {
            return powerdownDelay.Read();
        }
        set
        {
            powerdownDelay.Write(value);
        }
    }

    public double RelativePosition
    {
        get
        {
            return relativePosition.Read();
        }
        set
        {
            relativePosition.Write(value);
        }
    }

    public Res Resolution
    {
        get
        {
            return resolution.Read();
        }
        set
        {
            resolution.Write(value);
        }
    }

    public double RunCurrent
    {
        get
        {
            return runCurrent.Read();
        }
        set
        {
            runCurrent.Write(value);
        }
    }

    public Tsel SensorSelect
    {
        get
        {
            return sensorSelect.Read();
        }
        set
        {
            sensorSelect.Write(value);
        }
    }

    public string Serial
    {
        get
        {
            return serialNumber.Read();
        }
    }

    public ProfileItem StartFrequencyValues
    {
        get
        {
            return startFrequency.Read();
        }
    }

    public double StartFrequency
    {
        set
        {
            startFrequency.Write(value);
        }
    }

    public Edge StepEdge
    {
        get
        {
            return stepEdge.Read();
        }
        set
        {
            stepEdge.Write(value);
        }
    }

    public ProfileItem StepFrequencyValues
    {
        get
        {
            return stepFrequency.Read();
        }
    }

    public double StepFrequency
    {
        set
        {
            stepFrequency.Write(value);
        }
    }

    public Interp StepInterpolation
    {
        get
        {
            return stepInterpolation.Read();
        }
        set
        {
            stepInterpolation.Write(value);
        }
    }

    public ProfileItem StopFrequencyValues
    {
        get
        {
            return stopFrequency.Read();
        }
    }

    public double StopFrequency
    {
        set
        {
            stopFrequency.Write(value);
        }
    }

    public bool UseExternalEnable
    {
        get
        {
            return useExternalEnable.Read();
        }
        set
        {
            useExternalEnable.Write(value);
        }
    }

    public double ZerowaitTime
    {
        get
        {
            return zerowaitTime.Read();
        }
        set
        {
            zerowaitTime.Write(value);
        }
    }


    /// <summary>
    /// In emulation mode nothing is sent. Otherwise the mnemonic goes out with no arguments, and a
    /// reply with no data fields counts as success.
    /// </summary>
    public void Clear()
    {
        if (!_emulationMode)
        {
            var s = SendReceive(clear.Mnemonic, new string[0]);
            // Only the first data field is examined; if it holds no "ERR" text, the call succeeds
            // silently.
            if (0 < s.Length)
            {
                // The specific codes must be tested before the bare "ERR" check, which would match
                // them too. Example: "ERR -2" gives InvalidDataException, "ERR -7" gives a plain
                // Exception.
                if (s[0].Contains("ERR -2"))
                {
                    throw new InvalidDataException(string.Join(",", s));
                }
                else if (s[0].Contains("ERR -1"))
                {
                    throw new InvalidOperationException(string.Join(",", s));
                }
                else if (s[0].Contains("ERR -5"))
                {
                    // Unlike the other branches, this exception carries no reply text.
                    throw new InvalidOperationException();
                }
                else if (s[0].Contains("ERR"))
                {
                    throw new Exception(string.Join(",", s));
                }
            }
        }
    }

    /// <summary>
    /// Same send and reply check as Clear, with this helper's mnemonic.
    /// </summary>
    public void EmergencyStop()
    {
        if (!_emulationMode)
        {
            var s = SendReceive(emergencyStop.Mnemonic, new string[0]);
            if (0 < s.Length)
            {
                if (s[0].Contains("ERR -2"))
                {
                    throw new InvalidDataException(string.Join(",", s));
                }
                else if (s[0].Contains("ERR -1"))
                {
                    throw new InvalidOperationException(string.Join(",", s));
                }
                else if (s[0].Contains("ERR -5"))
                {
                    throw new InvalidOperationException();
                }
                else if (s[0].Contains("ERR"))
                {
                    throw new Exception(string.Join(",", s));
                }
            }
        }
    }

    /// <summary>
    /// Same send and reply check as Clear.
    /// </summary>
    public void FactoryReset()
    {
        if (!_emulationMode)
        {
            var s = SendReceive(factoryReset.Mnemonic, new string[0]);
            if (0 < s.Length)
            {
                if (s[0].Contains("ERR -2"))
                {
                    throw new InvalidDataException(string.Join(",", s));
                }
                else if (s[0].Contains("ERR -1"))
                {
                    throw new InvalidOperationException(string.Join(",", s));
                }
                else if (s[0].Contains("ERR -5"))
                {
                    throw new InvalidOperationException();
                }
                else if (s[0].Contains("ERR"))
                {
                    throw new Exception(string.Join(",", s));
                }
            }
        }
    }

    /// <summary>
    /// Same reply check as Clear, but one argument is sent.
    /// </summary>
    public void GlobalLimitPolarity(Polarity value)
    {
        if (!_emulationMode)
        {
            // Convert.ToInt32 on the enum yields its underlying number, so a member with value 1
            // goes out as the mnemonic followed by ",1".
            var s = SendReceive(limitsPolarity.Mnemonic, new string[] { Convert.ToInt32(value, CultureInfo.InvariantCulture).ToString() });
            if (0 < s.Length)
            {
                if (s[0].Contains("ERR -2"))
                {
                    throw new InvalidDataException(string.Join(",", s));
                }
                else if (s[0].Contains("ERR -1"))
                {
                    throw new InvalidOperationException(string.Join(",", s));
                }
                else if (s[0].Contains("ERR -5"))
                {
                    throw new InvalidOperationException();
                }
                else if (s[0].Contains("ERR"))
                {
                    throw new Exception(string.Join(",", s));
                }
            }
        }
    }

    /// <summary>
    /// Same send and reply check as Clear.
    /// </summary>
    public void Load()
    {
        if (!_emulationMode)
        {
            var s = SendReceive(load.Mnemonic, new string[0]);
            if (0 < s.Length)
            {
                if (s[0].Contains("ERR -2"))
                {
                    throw new InvalidDataException(string.Join(",", s));
                }
                else if (s[0].Contains("ERR -1"))
                {
                    throw new InvalidOperationException(string.Join(",", s));
                }
                else if (s[0].Contains("ERR -5"))
                {
                    throw new InvalidOperationException();
                }
                else if (s[0].Contains("ERR"))
                {
                    throw new Exception(string.Join(",", s));
                }
            }
        }
    }

    /// <summary>
    /// Polls Flags until the status has the MotorStandby bit. A null timeout compares against
    /// long.MaxValue and so waits without limit; with 1000 the loop checks about ten times before
    /// TimeoutException. Time spent in each serial exchange counts toward the timeout, and an
    /// exception from Flags ends the wait.
    /// </summary>
    public async Task WaitUntilAtTargetPositionAsync(int? timeout = null)
    {
        Stopwatch sw = new Stopwatch();
        sw.Start();
        while (sw.ElapsedMilliseconds < (timeout ?? long.MaxValue))
        {
            // Tested before the first delay, so a motor already in standby returns at once.
            if (Flags().Status.HasFlag(ResponseFlags.States.MotorStandby))
            {
                return;
            }
            // Delay yields the thread between polls rather than blocking it.
            await Task.Delay(100);
        }
        throw new TimeoutException();
    }

    /// <summary>
    /// Runs the async loop on the thread pool and blocks on it; failures arrive wrapped in
    /// AggregateException from Wait.
    /// </summary>
    public void WaitUntilAtTargetPosition(int? timeout = null)
    {
        Task.Run(() => WaitUntilAtTargetPositionAsync(timeout)).Wait();
    }

    /// <summary>
    /// In emulation mode the value is stored with no range check. Otherwise it must lie within the
    /// helper's limits before anything is sent.
    /// </summary>
    public async Task MoveAbsoluteAsync(int value)
    {
        if (_emulationMode)
        {
            moveAbsolute.EmulatedValue = value;
        }
        else
        {
            // Out-of-range values throw here without touching the port.
            if (value > moveAbsolute.MaximumValue || value < moveAbsolute.MinimumValue)
            {
                throw new ArgumentOutOfRangeException();
            }
            var s = SendReceive(moveAbsolute.Mnemonic, new string[] { value.ToString() });
            // There is no "ERR -5" branch here, so that reply lands in the generic Exception.
            if (0 < s.Length)
            {
                if (s[0].Contains("ERR -2"))
                {
                    throw new InvalidDataException(string.Join(",", s));
                }
                else if (s[0].Contains("ERR -1"))
                {
                    throw new InvalidOperationException(string.Join(",", s));
                }
                else if (s[0].Contains("ERR"))
                {
                    throw new Exception(string.Join(",", s));
                }
            }
            else
            {
                // Only an empty data reply starts the standby wait, and it waits without a
                // timeout; a reply with data but no "ERR" returns at once.
                await WaitUntilAtTargetPositionAsync();
            }
        }
    }
    /// <summary>
    /// Blocks until the move and its standby wait finish; errors come wrapped in
    /// AggregateException.
    /// </summary>
    public void MoveAbsolute(int value)
    {
        Task.Run(() => MoveAbsoluteAsync(value)).Wait();
    }

    /// <summary>
    /// Same flow as MoveAbsoluteAsync, checked against the relative helper's limits.
    /// </summary>
    public async Task MoveRelativeAsync(int value)
    {
        if (_emulationMode)
        {
            moveRelative.EmulatedValue = value;
        }
        else
        {
            if (value > moveRelative.MaximumValue || value < moveRelative.MinimumValue)
            {
                throw new ArgumentOutOfRangeException();
            }
            var s = SendReceive(moveRelative.Mnemonic, new string[] { value.ToString() });
            if (0 < s.Length)
            {
                if (s[0].Contains("ERR -2"))
                {
                    throw new InvalidDataException(string.Join(",", s));
                }
                else if (s[0].Contains("ERR -1"))
                {
                    throw new InvalidOperationException(string.Join(",", s));
                }
                else if (s[0].Contains("ERR"))
                {
                    throw new Exception(string.Join(",", s));
                }
            }
            else
            {
                await WaitUntilAtTargetPositionAsync();
            }
        }
    }

    /// <summary>
    /// Blocking wrapper; errors come wrapped in AggregateException.
    /// </summary>
    public void MoveRelative(int value)
    {
        Task.Run(() => MoveRelativeAsync(value)).Wait();
    }

    /// <summary>
    /// Sends only a direction sign, for example "+" for Direction.Positive, and returns without
    /// waiting for any motion.
    /// </summary>
    public void MoveVelocity(Direction direction)
    {
        if (_emulationMode)
        {
            moveVelocity.EmulatedValue = DirectionToSmdArgument(direction);
        }
        else
        {
            var s = SendReceive(moveVelocity.Mnemonic, new string[] { DirectionToSmdArgument(direction) });
            if (0 < s.Length)
            {
                // Any reply text containing "ERR", whatever its code, becomes
                // InvalidDataException.
                if (s[0].Contains("ERR"))
                {
                    throw new InvalidDataException(string.Join(",", s));
                }
            }
        }
    }

    /// <summary>
    /// Same send and reply check as Clear.
    /// </summary>
    public void QuickStop()
    {
        if (!_emulationMode)
        {
            var s = SendReceive(quickStop.Mnemonic, new string[0]);
            if (0 < s.Length)
            {
                if (s[0].Contains("ERR -2"))
                {
                    throw new InvalidDataException(string.Join(",", s));
                }
                else if (s[0].Contains("ERR -1"))
                {
                    throw new InvalidOperationException(string.Join(",", s));
                }
                else if (s[0].Contains("ERR -5"))
                {
                    throw new InvalidOperationException();
                }
                else if (s[0].Contains("ERR"))
                {
                    throw new Exception(string.Join(",", s));
                }
            }
        }
    }

    /// <summary>
    /// Same send and reply check as Clear.
    /// </summary>
    public void StartBake()
    {
        if (!_emulationMode)
        {
            var s = SendReceive(startBake.Mnemonic, new string[0]);
            if (0 < s.Length)
            {
                if (s[0].Contains("ERR -2"))
                {
                    throw new InvalidDataException(string.Join(",", s));
                }
                else if (s[0].Contains("ERR -1"))
                {
                    throw new InvalidOperationException(string.Join(",", s));
                }
                else if (s[0].Contains("ERR -5"))
                {
                    throw new InvalidOperationException();
                }
                else if (s[0].Contains("ERR"))
                {
                    throw new Exception(string.Join(",", s));
                }
            }
        }
    }

    /// <summary>
    /// Same shape as MoveVelocity: sends the sign and returns without waiting for homing to finish.
    /// </summary>
    public void StartHome(Direction direction)
    {
        if (_emulationMode)
        {
            startHome.EmulatedValue = DirectionToSmdArgument(direction);
        }
        else
        {
            var s = SendReceive(startHome.Mnemonic, new string[] { DirectionToSmdArgument(direction) });
            if (0 < s.Length)
            {
                if (s[0].Contains("ERR"))
                {
                    throw new InvalidDataException(string.Join(",", s));
                }
            }
        }
    }

    /// <summary>
    /// Same send and reply check as Clear.
    /// </summary>
    public void Stop()
    {
        if (!_emulationMode)
        {
            var s = SendReceive(stop.Mnemonic, new string[0]);
            if (0 < s.Length)
            {
                if (s[0].Contains("ERR -2"))
                {
                    throw new InvalidDataException(string.Join(",", s));
                }
                else if (s[0].Contains("ERR -1"))
                {
                    throw new InvalidOperationException(string.Join(",", s));
                }
                else if (s[0].Contains("ERR -5"))
                {
                    throw new InvalidOperationException();
                }
                else if (s[0].Contains("ERR"))
                {
                    throw new Exception(string.Join(",", s));
                }
            }
        }
    }

    /// <summary>
    /// Same send and reply check as Clear.
    /// </summary>
    public void Store()
    {
        if (!_emulationMode)
        {
            var s = SendReceive(store.Mnemonic, new string[0]);
            if (0 < s.Length)
            {
                if (s[0].Contains("ERR -2"))
                {
                    throw new InvalidDataException(string.Join(",", s));
                }
                else if (s[0].Contains("ERR -1"))
                {
                    throw new InvalidOperationException(string.Join(",", s));
                }
                else if (s[0].Contains("ERR -5"))
                {
                    throw new InvalidOperationException();
                }
                else if (s[0].Contains("ERR"))
                {
                    throw new Exception(string.Join(",", s));
                }
            }
        }
    }

    /// <summary>
    /// Returns true once a port opens and passes SerialConnect's checks, and false otherwise. A
    /// resource matching neither pattern returns false without touching the port; a null resource
    /// throws at Split.
    /// </summary>
    public bool Connect(string resource)
    {
        // On the named path, the port name is the text before the first space; because the
        // patterns are anchored, that is the whole resource.
        var r = resource.Split(' ');
        for (int i = 0; i < resourceStrings.Count; i++)
        {
            if (resourceStrings[i].IsMatch(resource))
            {
                // Generic "COM": tries every port the system lists, in that order, and keeps the
                // first that passes.
                if (0 == i)
                {
                    String[] s = SerialPort.GetPortNames();
                    for (int j = 0; j < s.Length; j++)
                    {
                        try
                        {
                            _serialPort.PortName = s[j];
                            SerialConnect();
                            return true;
                        }
                        catch (UnauthorizedAccessException)
                        {
                            // Open reports a port held elsewhere this way; the scan moves on to
                            // the next name.
                            Console.WriteLine("Already Connected");
                        }
                        catch (Exception)
                        {
                            // A port that opened but failed the checks is closed, so the shared
                            // _serialPort can be renamed for the next try.
                            _serialPort.Close();
                        }
                    }
                    return false;
                }
                else
                {
                    // Named port: a single attempt, with the same failure handling as the scan.
                    try
                    {
                        _serialPort.PortName = r[0];
                        SerialConnect();
                        return true;
                    }
                    catch (UnauthorizedAccessException)
                    {
                        Console.WriteLine("Already Connected");
                        return false;
                    }
                    catch (Exception)
                    {                        
                        _serialPort.Close();
                        return false;
                    }
                }
            }
        }
        // Reached only when no pattern matched.
        return false;
    }

    /// <summary>
    /// Applies fixed settings of 115200 baud, 8 data bits, no parity, one stop bit, no handshake,
    /// CRLF lines and 2 s timeouts, replacing anything the caller set beforehand.
    /// </summary>
    private void SerialConnect()
    {
        _serialPort.BaudRate = 115200;
        _serialPort.Handshake = Handshake.None;
        _serialPort.Parity = Parity.None;
        _serialPort.DataBits = 8;
        _serialPort.StopBits = StopBits.One;
        _serialPort.NewLine = "\r\n";
        _serialPort.ReadTimeout = 2000;
        _serialPort.WriteTimeout = 2000;
        _serialPort.Open();
        
        try
        {
            // The device must answer "MODE,2" with a first data field containing "Remote" or
            // "ERR". An empty data reply makes s[0] throw IndexOutOfRangeException, which also
            // fails the check.
            string[] s = SendReceive("MODE", new string[] { "2" });

            if (!s[0].Contains("Remote") && !s[0].Contains("ERR"))
            {
                throw new Exception();
            }
            // The second check passes only if "RSMODE" is rejected with "Invalid mnemonic" text.
            s = SendReceive("RSMODE", new string[0]);
            if (!s[0].Contains("Invalid mnemonic"))
            {
                throw new Exception();
            }

        }
        catch(Exception ex)
        {
            // Passes the failure up to Connect, which closes the port; the port is still open at
            // this point.
            throw ex;
        }
        // Drops any bytes still buffered after the checks.
        _serialPort.DiscardInBuffer();
        _serialPort.DiscardOutBuffer();
    }

    /// <summary>
    /// Does nothing when the port is already closed; otherwise it closes and disposes it.
    /// </summary>
    public void Disconnect()
    {
        if (_serialPort.IsOpen)
        {
            _serialPort.Close();
            _serialPort.Dispose();
        }
    }

    /// <summary>
    /// Sends "MNEMONIC[,arg,...]" and reads one line of reply in the form "status,error[,data...]"
    /// with hex status and error words. It returns only the data fields, and returns an empty array
    /// when the reply has none. Any failure but a read timeout is retried once, and the second failure
    /// is rethrown; a timed-out command is not sent again, since the device may have run it.
    /// </summary>
    protected virtual string[] SendReceive(string mnemonic, string[] arguments)
    {
        String[] s = new String[] { " " };
        for (int i = 0; i <= 1; i++)
        {
            try
            {

                string tosend;
                // Example: mnemonic "VSTART" with argument "500" goes out as "VSTART,500", and
                // with no arguments as "VSTART"; WriteLine appends the CRLF set in SerialConnect.
                if (arguments.Length == 0)
                {
                    tosend = mnemonic;
                }
                else
                {
                    tosend = mnemonic + "," + string.Join(",", arguments);
                }
                string[] rec = null;
                // The write, the read and the flag update are held under one lock so that
                // concurrent callers cannot take each other's reply lines or flags. A late reply
                // to a timed-out command is dropped before the next command is sent.
                lock (locker)
                {
                    _serialPort.DiscardInBuffer();
                    _serialPort.WriteLine(tosend);
                    // ReadLine waits up to the ReadTimeout set in SerialConnect and returns the
                    // line without its CRLF.
                    rec = _serialPort.ReadLine().Split(',');
                    // Fewer than two fields means there is no status and error pair; this counts
                    // as an ordinary failure and is retried once.
                    if (rec.Length < 2)
                    {
                        throw new InvalidDataException(string.Join(",", rec));
                    }
                    // Created here for instances built with a caller-supplied port.
                    if (ResponseFlag == null)
                    {
                        ResponseFlag = new ResponseFlags();
                    }
                    // Parsed as hex, so "1A" gives 26; non-hex text throws FormatException, which
                    // the retry treats like any other failure.
                    int value = Convert.ToInt32(rec[0], 16);
                    // Values above 0xFFFF are rejected so that both words stay within 16 bits.
                    if (value > UInt16.MaxValue)
                    {
                        throw new InvalidDataException(string.Join(",", rec));
                    }
                    // Status is stored before the error word is checked, so a rejected error word
                    // leaves the new status paired with the previous error.
                    ResponseFlag.Status = (ResponseFlags.States)value;
                    value = Convert.ToInt32(rec[1], 16);
                    if (value > UInt16.MaxValue)
                    {
                        throw new InvalidDataException(string.Join(",", rec));
                    }
                    ResponseFlag.Error = (ResponseFlags.Errors)value;
                }
                // Example: reply "0,0,5.0,5.0" returns ["5.0","5.0"], and "0,0" returns an empty
                // array, which callers treat as success.
                s = new string[rec.Length - 2];
                if (rec.Length > 2)
                {
                    Array.Copy(rec, 2, s, 0, rec.Length - 2);
                }
                return s;
            }
            catch (Exception ex)
            {
                // i is 0 on the first pass, so only a first failure other than a timeout reaches
                // the second pass and resends the whole command.
                if(i >= 1 || ex is TimeoutException)
                {
                    throw ex;
                }
            }
        }
        return s;
    }
}
}
