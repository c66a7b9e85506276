using System;
using System.IO;
using System.Threading;
using Xunit;

// STUB_DEVICES is process-wide, so the tests that set it share one collection and run in turn.
[CollectionDefinition("STUB_DEVICES")]
public class StubDevicesCollection { }

public sealed class StubFolder : IDisposable
{
    public readonly string path = Path.Combine(Path.GetTempPath(), "stub-devices-" + Guid.NewGuid());

    public StubFolder()
    {
        Directory.CreateDirectory(path);
        Environment.SetEnvironmentVariable("STUB_DEVICES", path);
    }

    public string file(string name) { return Path.Combine(path, name); }

    // Written whole and then moved in place, so that no reader sees half a file.
    public void write(string name, params string[] lines)
    {
        var temporary = file("tmp-" + name);
        File.WriteAllLines(temporary, lines);
        if (File.Exists(file(name))) File.Replace(temporary, file(name), null);
        else File.Move(temporary, file(name));
    }

    public void Dispose() { Directory.Delete(path, true); }

    public static bool waitFor(Func<bool> condition)
    {
        return SpinWait.SpinUntil(condition, 10000);
    }
}
