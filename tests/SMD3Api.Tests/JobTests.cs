/*
 * Runs one test a job through SMD3 against an SMD3Device, each class on its own COM name so every
 * test gets its own link in the folder and a fresh device state from DeviceTest. Expected values
 * are traced from the device's replies: its fixed identity strings, rates rounded to a step,
 * status bits built from its flags, and motion that advances with elapsed time whenever a command
 * arrives.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Valberio.Equipment.SMD3Api;
using Xunit;
using static Valberio.Equipment.SMD3Api.ResponseFlags;

// One test a job of ../shared/JOBS.md, each through SMD3 connected to the stand-in controller.

public class ConnectTests() : DeviceTest("COM11")
{
    [Fact]
    public void J1_connects_on_a_named_port_and_disconnects()
    {
        var other = new SMD3();
        // Neither LPT1, which is not a COM name, nor COM98, which has no link here, may connect,
        // and Connect reports false instead of throwing.
        Assert.False(other.Connect("LPT1"));
        Assert.False(other.Connect("COM98"));
        Smd3.Disconnect();
        // The fixture's client is closed first so that a second client can open the same link.
        Assert.True(other.Connect(Port));
        Assert.True(other.PortIsOpen);
        Assert.Equal(Port, other.PortName);
        // The device sets no line speed on its pseudo-terminal, so 115200 is only what the driver
        // reports.
        Assert.Equal(115200, other.PortBaud);
        other.Disconnect();
        Assert.False(other.PortIsOpen);
    }

    [Fact]
    public void J2_a_scan_where_the_OS_lists_no_controller_gives_false()
    {
        Assert.False(new SMD3().Connect("COM"));
    }
}

public class IdentityTests() : DeviceTest("COM12")
{
    [Fact]
    public void J3_reads_identity_and_state()
    {
        var firmware = Smd3.FirmwareVersion;
        // The device answers FW with 24153.12: year 2024, day 153, which in that leap year is June
        // 1 (31+29+31+30+31 = 152 days before it), and build 12.
        Assert.Equal(new DateTime(2024, 6, 1), firmware.Date);
        Assert.Equal(12, firmware.BuildNumber);
        Assert.Equal("22117-042", Smd3.Serial);
        // At rest TMOT is 25 + 10 × IH, and IH starts at 1.044, giving 35.44.
        Assert.Equal(35.44, Smd3.MotorTemperature);
        // VACT reads 0 while nothing moves.
        Assert.Equal(0, Smd3.ActualStepFrequency);
    }
}

public class ProfileTests() : DeviceTest("COM13")
{
    [Fact]
    public void J4_sets_and_reads_the_motion_profile_as_user_then_real()
    {
        Smd3.Acceleration = 1000;
        Smd3.Deceleration = 2000;
        Smd3.StartFrequency = 50;
        Smd3.StopFrequency = 40;
        Smd3.StepFrequency = 3000;
        Smd3.MicrostepTransition = 700;
        // Real is the setting rounded to the nearest multiple of its step, so it lies within half
        // a step and differs from User unless the value is an exact multiple: 1000 / 65.48361853 ≈
        // 15.27, rounded to 15, gives about 982.25.
        foreach (var (values, set, step) in new[] {
            (Smd3.AccelerationValues, 1000.0, 65.48361853), (Smd3.DecelerationValues, 2000, 65.48361853),
            (Smd3.StartFrequencyValues, 50, 0.7152557373), (Smd3.StopFrequencyValues, 40, 0.7152557373),
            (Smd3.StepFrequencyValues, 3000, 0.7152557373), (Smd3.MicrostepTransitionValues, 700, 0.7152557373) })
        {
            Assert.Equal(set, values.User);
            Assert.NotEqual(values.User, values.Real);
            Assert.InRange(values.Real, set - step / 2, set + step / 2);
        }
        // 20000 passes the driver but exceeds VSTART's 15000, so the device answers ERR and keeps
        // 50.
        Assert.Throws<InvalidDataException>(() => Smd3.StartFrequency = 20000);
        Assert.Equal(50, Smd3.StartFrequencyValues.User);
    }
}

public class CurrentTests() : DeviceTest("COM14")
{
    [Fact]
    public void J5_sets_and_reads_currents_and_delays()
    {
        Smd3.RunCurrent = 0.8;
        Smd3.HoldCurrent = 0.3;
        // 1.044, 327, 0 and 2796 lie on the device's bounds, showing that both ends are accepted.
        Smd3.AccelerationCurrent = 1.044;
        Smd3.CurrentReductionDelay = 327;
        Smd3.PowerdownDelay = 0;
        Smd3.ZerowaitTime = 2796;
        // These values have no step in the device, so each reads back exactly as set.
        Assert.Equal(new[] { 0.8, 0.3, 1.044, 327, 0, 2796 },
            new[] { Smd3.RunCurrent, Smd3.HoldCurrent, Smd3.AccelerationCurrent, Smd3.CurrentReductionDelay, Smd3.PowerdownDelay, Smd3.ZerowaitTime });
        // 2.0 is refused by the driver itself, as the exception type shows, so nothing reaches the
        // device.
        Assert.Throws<ArgumentOutOfRangeException>(() => Smd3.RunCurrent = 2.0);
        Assert.Equal(0.8, Smd3.RunCurrent);
    }
}

public class DriveTests() : DeviceTest("COM15")
{
    [Fact]
    public void J6_configures_the_drive()
    {
        Smd3.Mode = Mode.Joystick;
        Smd3.Resolution = Res.MicroStep_64;
        Smd3.StepEdge = Edge.Both;
        Smd3.StepInterpolation = Interp.Interp256Microstep;
        Smd3.Freewheel = Freewheel.CoilShortedLS;
        Smd3.UseExternalEnable = true;
        Smd3.JoyStickMode = Jsmode.Single_Step;
        Smd3.JoyStickAutoSelect = true;
        Smd3.SensorSelect = Tsel.RTD;
        Smd3.Identify = true;
        Assert.Equal(Mode.Joystick, Smd3.Mode);
        Assert.Equal(Res.MicroStep_64, Smd3.Resolution);
        Assert.Equal(Edge.Both, Smd3.StepEdge);
        Assert.Equal(Interp.Interp256Microstep, Smd3.StepInterpolation);
        Assert.Equal(Freewheel.CoilShortedLS, Smd3.Freewheel);
        Assert.True(Smd3.UseExternalEnable);
        Assert.Equal(Jsmode.Single_Step, Smd3.JoyStickMode);
        Assert.True(Smd3.JoyStickAutoSelect);
        Assert.Equal(Tsel.RTD, Smd3.SensorSelect);
        Assert.True(Smd3.Identify);
        // IDENT set to 1 adds status bit 0x10, which Flags reports as IdentModeActive.
        Assert.True(Smd3.Flags().Status.HasFlag(States.IdentModeActive));
        // 3 is no defined Res and lies below the device's minimum of 8, so the device refuses it.
        Assert.Throws<InvalidDataException>(() => Smd3.Resolution = (Res)3);
        Assert.Equal(Res.MicroStep_64, Smd3.Resolution);
    }
}

public class LimitTests() : DeviceTest("COM16")
{
    [Fact]
    public void J7_configures_the_limit_switches()
    {
        Smd3.LimitsEnable = true;
        Smd3.LimitPositiveEnable = true;
        Smd3.LimitNegativeEnable = false;
        Smd3.LimitPositivePolarity = Polarity.Active_Low;
        Smd3.LimitNegativePolarity = Polarity.Active_High;
        Smd3.LimitsStopMode = StopMode.Hard_Stop;
        Assert.True(Smd3.LimitsEnable);
        Assert.True(Smd3.LimitPositiveEnable);
        Assert.False(Smd3.LimitNegativeEnable);
        Assert.Equal(Polarity.Active_Low, Smd3.LimitPositivePolarity);
        Assert.Equal(Polarity.Active_High, Smd3.LimitNegativePolarity);
        Assert.Equal(StopMode.Hard_Stop, Smd3.LimitsStopMode);
        // LP sets LP+ and LP- together, so the negative side changes from Active_High as well.
        Smd3.GlobalLimitPolarity(Polarity.Active_Low);
        Assert.Equal(Polarity.Active_Low, Smd3.LimitNegativePolarity);
        Assert.Equal(Polarity.Active_Low, Smd3.LimitPositivePolarity);
    }
}

public class PositionTests() : DeviceTest("COM17")
{
    [Fact]
    public void J8_reads_and_sets_positions()
    {
        Smd3.ActualPosition = 1200;
        // The device stores relativeZero = 1200 − 200 = 1000 and reads PREL as position minus it.
        Smd3.RelativePosition = 200;
        Assert.Equal(1200, Smd3.ActualPosition);
        Assert.Equal(200, Smd3.RelativePosition);
        Smd3.ActualPosition = 1500;
        // Setting PACT moves position but not relativeZero, so PREL becomes 1500 − 1000 = 500.
        Assert.Equal(500, Smd3.RelativePosition);
        Assert.Throws<ArgumentOutOfRangeException>(() => Smd3.ActualPosition = 9000000);
        Assert.Equal(1500, Smd3.ActualPosition);
    }
}

public class MoveTests() : DeviceTest("COM18")
{
    [Fact]
    public async Task J9_moves_to_a_position_and_waits_for_it()
    {
        // 15000 is VMAX's maximum, so the device covers a few thousand steps in well under a
        // second; 3000 steps take about 0.2 s.
        Smd3.StepFrequency = 15000;
        Smd3.MoveAbsolute(3000);
        // An exact target right after the call means MoveAbsolute returned only once the device's
        // timed move was done; a read mid-move would give a partial position.
        Assert.Equal(3000, Smd3.ActualPosition);
        Smd3.MoveRelative(-1000);
        Assert.Equal(2000, Smd3.ActualPosition);
        await Smd3.MoveAbsoluteAsync(-500);
        Assert.Equal(-500, Smd3.ActualPosition);
        await Smd3.MoveRelativeAsync(700);
        // -500 + 700 = 200.
        Assert.Equal(200, Smd3.ActualPosition);
        Smd3.WaitUntilAtTargetPosition(1000);
        var e = Assert.Throws<AggregateException>(() => Smd3.MoveAbsolute(9000000));
        Assert.IsType<ArgumentOutOfRangeException>(e.InnerException);
        // A reply later than the read timeout fails the move, and the move is not sent again.
        Device.ReplyDelay = 2500;
        // The device starts the move in Handle before holding back its reply, and the test takes
        // the driver's read timeout to be shorter than 2500 ms.
        e = Assert.Throws<AggregateException>(() => Smd3.MoveRelative(100));
        Assert.IsType<TimeoutException>(e.InnerException);
        Thread.Sleep(1000);
        Smd3.WaitUntilAtTargetPosition(1000);
        // 300 is 200 plus one move of 100, made although the caller saw a timeout.
        Assert.Equal(300, Smd3.ActualPosition);
    }
}

public class RunTests() : DeviceTest("COM19")
{
    [Fact]
    public void J10_runs_continuously_homes_and_stops()
    {
        Smd3.StepFrequency = 15000;
        // RUNV starts an endless run; VACT is then the sign times the real VMAX, and status bit
        // 0x100 shows as TargetVelocityReached.
        Smd3.MoveVelocity(Direction.Positive);
        Assert.True(Smd3.ActualStepFrequency > 0);
        Assert.True(Smd3.Flags().Status.HasFlag(States.TargetVelocityReached));
        // An endless run never reaches a target, so the wait gives up after 300 ms.
        var e = Assert.Throws<AggregateException>(() => Smd3.WaitUntilAtTargetPosition(300));
        Assert.IsType<TimeoutException>(e.InnerException);
        // STOP ends the run where Advance last put it, so the position keeps the distance run.
        Smd3.Stop();
        Assert.True(Smd3.ActualPosition > 0);
        Smd3.MoveVelocity(Direction.Negative);
        Assert.True(Smd3.ActualStepFrequency < 0);
        Smd3.QuickStop();
        // SSTOP clears moving; with no identify, bake or endless bit left, the status is 0x40
        // alone.
        Assert.Equal(States.MotorStandby, Smd3.Flags().Status);
        // The device only checks the direction of RUNH and always heads for position 0 at VMAX.
        Smd3.StartHome(Direction.Negative);
        Smd3.WaitUntilAtTargetPosition(5000);
        Assert.Equal(0, Smd3.ActualPosition);
    }
}

public class EmergencyStopTests() : DeviceTest("COM20")
{
    [Fact]
    public void J11_emergency_stop_refuses_moves_until_cleared()
    {
        Smd3.MoveVelocity(Direction.Positive);
        Smd3.EmergencyStop();
        // ESTOP sets error bit 0x20 and ends the motion, so standby shows too.
        Assert.Equal(Errors.EmergencyStop, Smd3.Flags().Error);
        Assert.True(Smd3.Flags().Status.HasFlag(States.MotorStandby));
        // While latched the device answers every move or bake with ERR -5, and each call surfaces
        // it its own way: wrapped, as InvalidDataException or as InvalidOperationException.
        var e = Assert.Throws<AggregateException>(() => Smd3.MoveRelative(10));
        Assert.Contains("ERR -5", e.InnerException.Message);
        Assert.Throws<InvalidDataException>(() => Smd3.MoveVelocity(Direction.Positive));
        Assert.Throws<InvalidOperationException>(() => Smd3.StartBake());
        Smd3.Clear();
        Assert.Equal(Errors.None, Smd3.Flags().Error);
        // CLR clears only the latch, so moves are taken again.
        Smd3.StepFrequency = 15000;
        Smd3.MoveRelative(10);
    }
}

public class SettingsTests() : DeviceTest("COM21")
{
    [Fact]
    public void J12_stores_loads_and_resets_settings()
    {
        Smd3.RunCurrent = 0.5;
        // STORE copies all settings, and LOAD copies them back, undoing the 0.7.
        Smd3.Store();
        Smd3.RunCurrent = 0.7;
        Smd3.Load();
        Assert.Equal(0.5, Smd3.RunCurrent);
        // LOADFD resets the working settings to the starting values, where IR is 1, but leaves the
        // stored copy, so the next Load gives 0.5 again.
        Smd3.FactoryReset();
        Assert.Equal(1.0, Smd3.RunCurrent);
        Smd3.Load();
        Assert.Equal(0.5, Smd3.RunCurrent);
    }
}

public class BakeTests() : DeviceTest("COM22")
{
    [Fact]
    public void J13_bakes()
    {
        Smd3.BakeTemperature = 150;
        Assert.Equal(150, Smd3.BakeTemperature);
        Smd3.StartBake();
        // RUNB sets the baking flag, status bit 0x80.
        Assert.True(Smd3.Flags().Status.HasFlag(States.BakeActive));
        // STOP clears baking as well as motion; SSTOP would clear motion only.
        Smd3.Stop();
        Assert.False(Smd3.Flags().Status.HasFlag(States.BakeActive));
        // 250 is over BAKET's 200 and is refused by the driver before sending, so 150 stays.
        Assert.Throws<ArgumentOutOfRangeException>(() => Smd3.BakeTemperature = 250);
        Assert.Equal(150, Smd3.BakeTemperature);
    }
}

public class FlagTests() : DeviceTest("COM23")
{
    [Fact]
    public void J14_reads_status_and_error_words_bit_by_bit()
    {
        var flags = Smd3.Flags();
        // A fresh device is at rest, so only bit 0x40 is set.
        Assert.Equal(States.MotorStandby, flags.Status);
        Assert.Equal(Errors.None, flags.Error);
        Smd3.Identify = true;
        Smd3.StartBake();
        Smd3.EmergencyStop();
        // Flags() is expected to hand back the very instance held in ResponseFlag.
        Assert.Same(Smd3.ResponseFlag, Smd3.Flags());
        // ESTOP clears motion but not baking, so 0x40, 0x10 and 0x80 all stay, with error 0x20.
        Assert.Equal(States.MotorStandby | States.IdentModeActive | States.BakeActive, Smd3.ResponseFlag.Status);
        Assert.Equal(Errors.EmergencyStop, Smd3.ResponseFlag.Error);
    }
}

public class DescriptionTests() : DeviceTest("COM24")
{
    [Fact]
    public void J15_shows_a_setting_by_its_name()
    {
        var converter = TypeDescriptor.GetConverter(typeof(Mode));
        // MODE starts at 2, which the converter shows by its description.
        Assert.Equal("USB remote control", converter.ConvertToString(Smd3.Mode));
        Smd3.Resolution = Res.MicroStep_32;
        Assert.Equal("32", TypeDescriptor.GetConverter(typeof(Res)).ConvertToString(Smd3.Resolution));
        // An undefined value shows as an empty string.
        Assert.Equal("", converter.ConvertToString((Mode)9));
    }
}

public class FirmwareVersionTests() : DeviceTest("COM25")
{
    [Fact]
    public void J16_parses_and_prints_a_firmware_version()
    {
        var version = new FirmwareVersion("21045.7");
        // Day 45 of 2021 is the 31 days of January plus 14.
        Assert.Equal(new DateTime(2021, 2, 14), version.Date);
        Assert.Equal(7, version.BuildNumber);
        Assert.Equal("21045.7", version.ToString());
        // Printing and parsing the device's 24153.12 gives the same date.
        Assert.Equal(Smd3.FirmwareVersion.Date, new FirmwareVersion(Smd3.FirmwareVersion.ToString()).Date);
        Assert.Throws<ArgumentException>(() => new FirmwareVersion("abc"));
    }

    [Fact]
    public void Years_2000_to_2009_print_two_digits_and_day_checks_take_the_year_length()
    {
        // The year keeps its leading zero, so 2009 prints as 09.
        Assert.Equal("09123.4", new FirmwareVersion("09123.4").ToString());
        // 2020 is a leap year, so day 366 is December 31; 2021 has only 365 days and day 0 is
        // none, so both of the next calls throw.
        Assert.Equal(new DateTime(2020, 12, 31), new FirmwareVersion("20366.1").Date);
        Assert.Throws<ArgumentException>(() => new FirmwareVersion("21366.1"));
        Assert.Throws<ArgumentException>(() => new FirmwareVersion("21000.1"));
    }
}
