/*
 * Checks the XInput enumerator against stub files. A state file for slot 1 appears as a device
 * named Player 1. Calling that device's init starts reports that turn the file's fields into
 * channel states. Rumble writes a vibration file. Deleting the state file removes the device, and
 * feedback then fails.
 */
using System;
using System.IO;
using System.Linq;
using IMPluginInterface;
using Xunit;

[Collection("STUB_DEVICES")]
public class XInputTests
{
    [Fact]
    public void EnumeratorListsAPlayerThatReportsAndRumblesUntilUnplugged()
    {
        using (var stub = new StubFolder())
        {
            stub.write("xinput-1.txt", "LeftThumbX=16384", "LeftThumbY=-32767", "RightTrigger=255",
                "Buttons=A, DPadUp", "BatteryType=Nimh", "BatteryLevel=Full");
            var enumerator = new XInput.XInputEnumerator();
            try
            {
                enumerator.init();
                Assert.True(StubFolder.waitFor(() => enumerator.devices.Count == 1));
                var device = enumerator.devices[0];
                Assert.Equal("Player 1", device.name);

                DeviceStateArgs report = null;
                // Keeps only the first report, so later reports cannot overwrite it while the
                // asserts run.
                device.inputReportGenerated += (s, e) => report = report ?? e;
                device.init();
                Assert.True(StubFolder.waitFor(() => report != null));
                // Stick values are divided by 32767, so X 16384 gives about 0.5. Y is inverted, so
                // -32767 gives 1.0.
                Assert.Equal(16384 / 32767.0, (double)report.state["LeftStickX"]);
                Assert.Equal(1.0, (double)report.state["LeftStickY"]);
                Assert.Equal(1.0, (double)report.state["RightTrigger"]);
                Assert.True((bool)report.state["FaceButton1"]);
                Assert.True((bool)report.state["DPadUp"]);
                Assert.False((bool)report.state["FaceButton2"]);
                // A Full battery with type Nimh is expected as level 1 in the Charging state.
                Assert.Equal(1, report.state["BatteryLevel"]);
                Assert.Equal(BatteryState.Charging, report.state["BatteryState"]);
                Assert.NotNull(report.previousState);

                var rumble = new ChannelStates();
                rumble["BigRumble"] = 1.0;
                rumble["SmallRumble"] = 0.5;
                Assert.True(((IInputFeedbackDevice)device).sendFeedback(rumble));
                // Rumble is scaled to 65535: 1.0 gives 65535, and 0.5 gives 32767.5, which is
                // written as 32768.
                Assert.Equal(new[] { "LeftMotorSpeed=65535", "RightMotorSpeed=32768" }, File.ReadAllLines(stub.file("xinput-1.vibration")));

                File.Delete(stub.file("xinput-1.txt"));
                Assert.True(StubFolder.waitFor(() => enumerator.devices.Count == 0));
                // Once the device has been unplugged, sending feedback returns false.
                Assert.False(((IInputFeedbackDevice)device).sendFeedback(rumble));
            }
            finally
            {
                enumerator.Dispose();
            }
        }
    }
}
