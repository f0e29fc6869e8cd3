// The driver's short example: connects to the controller on the port named on the command line,
// reads its identity, sets a motion profile, moves, and prints what came back.
using System;
using Valberio.Equipment.SMD3Api;

var smd3 = new SMD3();
if (args.Length != 1 || !smd3.Connect(args[0]))
{
    Console.WriteLine($"No SMD3 controller answered on port {(args.Length == 1 ? args[0] : "(none given)")}.");
    return 1;
}

var firmware = smd3.FirmwareVersion;
Console.WriteLine($"Firmware: {firmware} (date {firmware.Date:yyyy-MM-dd}, build {firmware.BuildNumber})");
Console.WriteLine($"Serial number: {smd3.Serial}");
Console.WriteLine($"Motor temperature: {smd3.MotorTemperature}");

smd3.StepFrequency = 2000;
var step = smd3.StepFrequencyValues;
Console.WriteLine($"Step frequency: user {step.User}, real {step.Real}");
smd3.Acceleration = 1000;
var acceleration = smd3.AccelerationValues;
Console.WriteLine($"Acceleration: user {acceleration.User}, real {acceleration.Real}");

smd3.MoveRelative(500);
Console.WriteLine($"After MoveRelative(500): position {smd3.ActualPosition}");
smd3.MoveAbsolute(-200);
Console.WriteLine($"After MoveAbsolute(-200): position {smd3.ActualPosition}");

var flags = smd3.Flags();
Console.WriteLine($"Status: {flags.Status}; error: {flags.Error}");
smd3.Disconnect();
return 0;
