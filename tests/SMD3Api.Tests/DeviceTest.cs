using System;
using Valberio.Equipment.SMD3Api;
using Xunit;

/// <summary>
/// Starts the stand-in controller in-process on the class's own COM name, in the test's working
/// folder, and connects an SMD3 to it; both are closed after each test.
/// </summary>
public abstract class DeviceTest : IDisposable
{
    protected readonly SMD3Device Device;
    protected readonly SMD3 Smd3 = new SMD3();

    protected DeviceTest(string port)
    {
        Port = port;
        Device = new SMD3Device(port);
        Assert.True(Smd3.Connect(port));
    }

    protected string Port { get; }

    public void Dispose()
    {
        Smd3.Disconnect();
        Device.Dispose();
    }
}
