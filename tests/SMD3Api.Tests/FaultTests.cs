/*
 * Checks both failure paths: a value outside the driver's range throws ArgumentOutOfRangeException
 * before sending, so the device keeps its position, and an argument the device refuses comes back
 * as InvalidDataException, leaving the setting unchanged.
 */
using System;
using System.IO;
using Valberio.Equipment.SMD3Api;
using Xunit;

// The rules that the jobs rest on: the driver's own range checks and the device's refusals.

public class FaultTests() : DeviceTest("COM26")
{
    [Fact]
    public void Range_checks_take_both_bounds_inclusive_and_throw_before_sending()
    {
        Smd3.ActualPosition = -8388608;
        Smd3.ActualPosition = 8388607;
        Assert.Throws<ArgumentOutOfRangeException>(() => Smd3.ActualPosition = -8388609);
        Assert.Throws<ArgumentOutOfRangeException>(() => Smd3.ZerowaitTime = -1);
        Assert.Throws<ArgumentOutOfRangeException>(() => Smd3.BakeTemperature = -1);
        var e = Assert.Throws<AggregateException>(() => Smd3.MoveRelative(-8388608));
        Assert.IsType<ArgumentOutOfRangeException>(e.InnerException);
        Assert.Equal(8388607, Smd3.ActualPosition);
    }

    [Fact]
    public void A_command_argument_the_device_refuses_reaches_the_caller_as_InvalidDataException()
    {
        // 5 is no defined Polarity, so the device's Check throws and LP answers with ERR -2.
        Assert.Throws<InvalidDataException>(() => Smd3.GlobalLimitPolarity((Polarity)5));
        Assert.Equal(Polarity.Active_High, Smd3.LimitPositivePolarity);
    }
}
