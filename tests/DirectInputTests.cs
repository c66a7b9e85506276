/*
 * Runs the DirectInput plug-in against the stubbed SharpDX: a controller file in a fresh stub
 * folder shows up as one device, its reports are mapped to channels, and deleting and rewriting
 * the file makes the finder drop and re-add it. The class is in the STUB_DEVICES collection, so it
 * never uses the environment variable while other tests do.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using IMPluginInterface;
using Xunit;

[Collection("STUB_DEVICES")]
public class DirectInputTests
{
    /// <summary>
    /// Raw axes of 0-65535 come out from -1 to 1: 65535 gives 1, 0 gives -1, and 49151 gives 0.5; Z
    /// is absent, stays 0 in the stub's state and reads 0.0. Buttons 1 and 3 are pressed, and a POV
    /// of 4500 hundredths is 45 degrees, up and right.
    /// </summary>
    static readonly string[] pad =
    {
        "ProductName=Test Pad", "X=65535", "Y=0", "RotationZ=49151", "Buttons=1 3", "PointOfViewControllers=4500"
    };

    [Fact]
    public void DeviceFinderListsAControllerThatReportsAndLeavesWhenUnplugged()
    {
        using (var stub = new StubFolder())
        {
            stub.write("dinput-pad.txt", pad);
            var finder = new DirectInput.DeviceFinder();
            try
            {
                Assert.Single(finder.devices);
                var device = finder.devices[0];
                Assert.Equal("Test Pad", device.name);
                finder.init();

                DeviceStateArgs report = null;
                // The ?? keeps only the first report, and its state is copied inside the handler.
                device.inputReportGenerated += (s, e) => report = report ?? new DeviceStateArgs(e.state.Copy(), e.previousState);
                device.init();
                Assert.True(StubFolder.waitFor(() => report != null));
                Assert.Equal(1.0, (double)report.state["X"]);
                Assert.Equal(-1.0, (double)report.state["Y"]);
                Assert.Equal(0.5, (double)report.state["RotationZ"]);
                Assert.Equal(0.0, (double)report.state["Z"]);
                Assert.True((bool)report.state["Button1"]);
                Assert.False((bool)report.state["Button2"]);
                Assert.True((bool)report.state["Button3"]);
                Assert.True((bool)report.state["Pov0Up"] && (bool)report.state["Pov0Right"]);
                Assert.False((bool)report.state["Pov0Down"] || (bool)report.state["Pov0Left"]);
                Assert.NotNull(report.previousState);

                // Deleting the file makes reads fail as input lost and the finder drops the
                // device; rewriting it brings back a new device object with the same serial.
                File.Delete(stub.file("dinput-pad.txt"));
                Assert.True(StubFolder.waitFor(() => finder.devices.Count == 0));
                stub.write("dinput-pad.txt", pad);
                Assert.True(StubFolder.waitFor(() => finder.devices.Count == 1));
                Assert.Equal(device.serial, finder.devices[0].serial);
                Assert.NotSame(device, finder.devices[0]);
            }
            finally
            {
                finder.Dispose();
            }
            Assert.Empty(finder.devices);

            // Disposed at once after init, the watcher still stops; a few times, as it is a race.
            for (int i = 0; i < 5; i++)
            {
                var early = new DirectInput.DeviceFinder();
                early.init();
                early.Dispose();
                // WatcherThread is private, so reflection reaches it; Join returning true within
                // five seconds shows that the thread ended.
                var watcher = (Thread)typeof(DirectInput.DeviceFinder).GetField("WatcherThread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(early);
                Assert.True(watcher.Join(5000));
            }
        }
    }
}
