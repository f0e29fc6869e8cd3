// Stand-in for the SMD3 stepper-motor controller, which is a device and is not rebuilt here.
// It answers the driver's text protocol on a Linux pseudo-terminal that it links under a COM
// name in the current folder, so that SMD3.Connect("COM5") run from that folder reaches it.
// Its replies are computed from its own state; it models no real motor, sensor or switch.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Valberio.Equipment.SMD3Api;

public sealed class SMD3Device : IDisposable
{
    // Range, whole-number type (int or an enum, null for any number), step of the value the
    // device runs at (0: a value with one field) and starting value, as the driver's classes give.
    static readonly Dictionary<string, (double Min, double Max, Type Whole, double Step, string Start)> Values = new()
    {
        ["AMAX"] = (0, 65535 * 65.48361853, null, 65.48361853, "100"),
        ["DMAX"] = (0, 65535 * 65.48361853, null, 65.48361853, "100"),
        ["VSTART"] = (0, 15000, null, 0.7152557373, "0"),
        ["VSTOP"] = (1, 15000, null, 0.7152557373, "10"),
        ["VMAX"] = (1, 15000, null, 0.7152557373, "500"),
        ["THIGH"] = (1, 46875, null, 0.7152557373, "100"),
        ["IA"] = (0, 1.044, null, 0, "1"),
        ["IH"] = (0, 1.044, null, 0, "1.044"),
        ["IR"] = (0, 1.044, null, 0, "1"),
        ["IHD"] = (0, 327, null, 0, "10"),
        ["PDDEL"] = (0, 5570, null, 0, "10"),
        ["TZW"] = (0, 2796, null, 0, "100"),
        ["BAKET"] = (0, 200, typeof(int), 0, "200"),
        ["MODE"] = (0, 5, typeof(Mode), 0, "2"),
        ["RES"] = (8, 256, typeof(Res), 0, "256"),
        ["EDGE"] = (0, 1, typeof(Edge), 0, "0"),
        ["INTERP"] = (0, 1, typeof(Interp), 0, "0"),
        ["F"] = (0, 2, typeof(Freewheel), 0, "0"),
        ["EXTEN"] = (0, 1, typeof(int), 0, "0"),
        ["JSMODE"] = (0, 1, typeof(Jsmode), 0, "1"),
        ["AUTOJS"] = (0, 1, typeof(int), 0, "0"),
        ["TSEL"] = (0, 1, typeof(Tsel), 0, "0"),
        ["IDENT"] = (0, 1, typeof(int), 0, "0"),
        ["L"] = (0, 1, typeof(int), 0, "0"),
        ["L+"] = (0, 1, typeof(int), 0, "0"),
        ["L-"] = (0, 1, typeof(int), 0, "0"),
        ["LP+"] = (0, 1, typeof(Polarity), 0, "0"),
        ["LP-"] = (0, 1, typeof(Polarity), 0, "0"),
        ["LSM"] = (0, 1, typeof(StopMode), 0, "1"),
        ["PACT"] = (-8388608, 8388607, null, 0, null),
        ["PREL"] = (-8388608, 8388607, null, 0, null),
    };
    const double MoveLimit = 8388607;

    Dictionary<string, string> settings = Starting();
    Dictionary<string, string> stored = Starting();
    double position, relativeZero, from, target, speed;
    int sign;
    bool moving, endless, baking, emergencyStop;
    long started;
    readonly int master, slave;
    readonly string link;

    [DllImport("libc", SetLastError = true)] static extern int posix_openpt(int flags);
    [DllImport("libc", SetLastError = true)] static extern int grantpt(int fd);
    [DllImport("libc", SetLastError = true)] static extern int unlockpt(int fd);
    [DllImport("libc")] static extern IntPtr ptsname(int fd);
    [DllImport("libc", SetLastError = true)] static extern int open(string path, int flags);
    [DllImport("libc", SetLastError = true)] static extern nint read(int fd, byte[] buffer, nint count);
    [DllImport("libc", SetLastError = true)] static extern nint write(int fd, byte[] buffer, nint count);
    [DllImport("libc")] static extern int close(int fd);

    /// <summary>Opens a pseudo-terminal, links <paramref name="name"/> in the current folder to it and answers on it.</summary>
    public SMD3Device(string name)
    {
        const int O_RDWR = 2, O_NOCTTY = 0x100;
        master = posix_openpt(O_RDWR | O_NOCTTY);
        if (master < 0 || grantpt(master) != 0 || unlockpt(master) != 0)
        {
            throw new IOException("no pseudo-terminal: errno " + Marshal.GetLastPInvokeError());
        }
        SlavePath = Marshal.PtrToStringAnsi(ptsname(master));
        // Kept open so that the master side does not fail while no client is attached.
        slave = open(SlavePath, O_RDWR | O_NOCTTY);
        link = Path.GetFullPath(name);
        File.Delete(link);
        File.CreateSymbolicLink(link, SlavePath);
        new Thread(Answer) { IsBackground = true, Name = "SMD3 stand-in " + name }.Start();
    }

    public string SlavePath { get; }

    /// <summary>Milliseconds by which the next reply is held back; a test sets it to answer after the driver's read timeout.</summary>
    public int ReplyDelay;

    public void Dispose()
    {
        File.Delete(link);
        close(slave);
    }

    void Answer()
    {
        var buffer = new byte[256];
        var line = new StringBuilder();
        nint n;
        while ((n = read(master, buffer, buffer.Length)) > 0)
        {
            foreach (char c in Encoding.ASCII.GetString(buffer, 0, (int)n))
            {
                if (c == '\n')
                {
                    var reply = Encoding.ASCII.GetBytes(Reply(line.ToString().Trim()) + "\r\n");
                    Thread.Sleep(Interlocked.Exchange(ref ReplyDelay, 0));
                    write(master, reply, reply.Length);
                    line.Clear();
                }
                else
                {
                    line.Append(c);
                }
            }
        }
        close(master);
    }

    /// <summary>Handles one command line and gives the reply line, status and error words first.</summary>
    string Reply(string command)
    {
        var parts = command.Split(',');
        string mnemonic = parts[0].ToUpperInvariant(), arg = parts.Length > 1 ? parts[1] : null;
        Advance();
        string data;
        try
        {
            data = Handle(mnemonic, arg);
        }
        catch (ArgumentException e)
        {
            data = "ERR -2 " + e.Message;
        }
        int status = (moving ? 0 : 0x40) | (Number("IDENT") != 0 ? 0x10 : 0) | (baking ? 0x80 : 0) | (moving && endless ? 0x100 : 0);
        int error = emergencyStop ? 0x20 : 0;
        return $"{status:X4},{error:X4}" + (data == null ? "" : "," + data);
    }

    string Handle(string mnemonic, string arg)
    {
        if (emergencyStop && mnemonic is "RUNA" or "RUNR" or "RUNV" or "RUNH" or "RUNB")
        {
            return "ERR -5 Emergency stop latched";
        }
        if (arg != null && mnemonic is "FW" or "SER" or "TMOT" or "VACT")
        {
            return "ERR -1 Read-only value";
        }
        switch (mnemonic)
        {
            case "FW": return "24153.12";
            case "SER": return "22117-042";
            case "TMOT": return (25 + 10 * Number(moving ? "IR" : "IH")).ToString(CultureInfo.InvariantCulture);
            case "VACT": return (moving ? sign * speed : 0).ToString(CultureInfo.InvariantCulture);
            case "RUNA": Move(Check("PACT", arg, -MoveLimit, MoveLimit)); return null;
            case "RUNR": Move(position + Check("PACT", arg, -MoveLimit, MoveLimit)); return null;
            case "RUNH": Sign(arg); Move(0); return null;
            case "RUNV": Move(position, Sign(arg)); return null;
            case "RUNB": baking = true; return null;
            case "STOP": baking = moving = false; return null;
            case "SSTOP": moving = false; return null;
            case "ESTOP": emergencyStop = true; moving = false; return null;
            case "CLR": emergencyStop = false; return null;
            case "STORE": stored = new Dictionary<string, string>(settings); return null;
            case "LOAD": settings = new Dictionary<string, string>(stored); return null;
            case "LOADFD": settings = Starting(); return null;
            case "LP": settings["LP+"] = settings["LP-"] = Check("LP+", arg).ToString(CultureInfo.InvariantCulture); return null;
            case "PACT":
                if (arg != null) { double p = Check(mnemonic, arg); from += p - position; position = p; return arg; }
                return Math.Round(position).ToString(CultureInfo.InvariantCulture);
            case "PREL":
                if (arg != null) { relativeZero = position - Check(mnemonic, arg); return arg; }
                return Math.Round(position - relativeZero).ToString(CultureInfo.InvariantCulture);
        }
        if (!settings.ContainsKey(mnemonic))
        {
            return "ERR Invalid mnemonic " + mnemonic;
        }
        var value = Values[mnemonic];
        if (arg != null)
        {
            Check(mnemonic, arg);
            settings[mnemonic] = arg;
        }
        string answer = settings[mnemonic];
        if (mnemonic is "MODE" or "RES" or "INTERP" or "F" or "JSMODE" or "TSEL" or "LP+" or "LP-" or "LSM")
        {
            return answer + "(" + Enum.ToObject(value.Whole, int.Parse(answer, CultureInfo.InvariantCulture)) + ")";
        }
        return arg != null || value.Step == 0 ? answer : answer + "," + Real(mnemonic).ToString(CultureInfo.InvariantCulture);
    }

    static Dictionary<string, string> Starting() => Values.Where(v => v.Value.Start != null).ToDictionary(v => v.Key, v => v.Value.Start);

    double Number(string mnemonic) => double.Parse(settings[mnemonic], CultureInfo.InvariantCulture);

    /// <summary>The value that the device runs at: the value set, rounded to the device's step.</summary>
    double Real(string mnemonic) => Math.Round(Number(mnemonic) / Values[mnemonic].Step) * Values[mnemonic].Step;

    /// <summary>Parses an argument and checks it against the value's range and type; throws ArgumentException when it does not fit.</summary>
    static double Check(string mnemonic, string arg, double? min = null, double? max = null)
    {
        var value = Values[mnemonic];
        if (!double.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out double number)
            || number < (min ?? value.Min) || number > (max ?? value.Max)
            || (value.Whole != null && number != Math.Floor(number))
            || (value.Whole != null && value.Whole.IsEnum && !Enum.IsDefined(value.Whole, (int)number)))
        {
            throw new ArgumentException("Invalid argument " + arg);
        }
        return number;
    }

    static int Sign(string arg) => arg == "+" ? 1 : arg == "-" ? -1 : throw new ArgumentException("Invalid direction " + arg);

    /// <summary>Starts a move to <paramref name="to"/> at the step frequency the device runs at, or a run without end in direction <paramref name="forever"/>.</summary>
    void Move(double to, int forever = 0)
    {
        from = position;
        target = to;
        sign = forever != 0 ? forever : Math.Sign(to - position);
        speed = Real("VMAX");
        endless = forever != 0;
        moving = true;
        started = Stopwatch.GetTimestamp();
    }

    /// <summary>Brings the position up to now; a move that has reached its target ends in standby.</summary>
    void Advance()
    {
        if (!moving)
        {
            return;
        }
        double run = speed * Stopwatch.GetElapsedTime(started).TotalSeconds;
        if (!endless && run >= Math.Abs(target - from))
        {
            position = target;
            moving = false;
        }
        else
        {
            position = from + sign * run;
        }
    }

    public static void Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.Error.WriteLine("usage: SMD3Device COMn");
            Environment.Exit(2);
        }
        using var device = new SMD3Device(args[0]);
        Console.WriteLine($"SMD3 stand-in: {args[0]} in {Environment.CurrentDirectory} links to {device.SlavePath}; Ctrl+C stops it");
        var stop = new ManualResetEventSlim();
        using var interrupt = PosixSignalRegistration.Create(PosixSignal.SIGINT, s => { s.Cancel = true; stop.Set(); });
        using var terminate = PosixSignalRegistration.Create(PosixSignal.SIGTERM, s => { s.Cancel = true; stop.Set(); });
        stop.Wait();
    }
}
