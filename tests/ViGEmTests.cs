/*
 * Drives a virtual Xbox 360 pad through stub files. Creating the pad writes its state file, and
 * sending channel states writes mapped values into it. A rumble file comes back as feedback.
 * Disposing removes the state file and makes later sends fail.
 */
using System.IO;
using IMPluginInterface;
using Xunit;

[Collection("STUB_DEVICES")]
public class ViGEmTests
{
    [Fact]
    public void PadIsPluggedInDrivenRumbledAndUnplugged()
    {
        using (var stub = new StubFolder())
        {
            var pad = new ViGEm.xbox360Device();
            var file = stub.file("vigem-x360-1.txt");
            try
            {
                Assert.True(File.Exists(file));
                Assert.IsType<XInput.XInputDeviceState>(pad.getDefaultDeviceState());

                var state = new ChannelStates();
                state["LeftStickX"] = 0.5;
                state["LeftStickY"] = 1.0;
                state["RightTrigger"] = 1.0;
                // FaceButton1 and SystemButton2 map to A and Start. LeftStickX 0.5 becomes 16384,
                // and LeftStickY 1.0 becomes -32767, so the Y axis is inverted.
                state["FaceButton1"] = true;
                state["SystemButton2"] = true;
                Assert.True(pad.sendInputs(state));
                var lines = File.ReadAllLines(file);
                Assert.Contains("Buttons=Start, A", lines);
                Assert.Contains("LeftThumbX=16384", lines);
                Assert.Contains("LeftThumbY=-32767", lines);
                Assert.Contains("RightTrigger=255", lines);
                Assert.Contains("LeftTrigger=0", lines);
                Assert.False(pad.sendInputs(null));

                DeviceStateArgs feedback = null;
                pad.FeedbackReceived += (s, e) => feedback = e;
                // Motor values are divided by 255: 255 gives 1.0 and 51 gives 0.2.
                stub.write("vigem-x360-1.rumble", "LargeMotor=255", "SmallMotor=51");
                Assert.True(StubFolder.waitFor(() => feedback != null));
                Assert.Equal(1.0, (double)feedback.state["BigRumble"]);
                Assert.Equal(0.2, (double)feedback.state["SmallRumble"]);
            }
            finally
            {
                pad.Dispose();
            }
            Assert.False(File.Exists(file));
            // After Dispose, sends return false and do not recreate the file.
            Assert.False(pad.sendInputs(new ChannelStates()));
            Assert.False(File.Exists(file));
        }
    }
}
