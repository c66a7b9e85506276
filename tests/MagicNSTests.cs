/*
 * Feeds HID reports to the MagicNS plug-in through the stubbed HidLibrary: of the two files, only
 * hid-0079-18d2-1.txt is listed, hex lines appended to it become channel states, and Dispose
 * empties the device list and closes the device.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using HidLibrary;
using IMPluginInterface;
using Xunit;

[Collection("STUB_DEVICES")]
public class MagicNSTests
{
    [Fact]
    public void EnumeratorListsTheControllerWhoseReportsAreReadUntilDispose()
    {
        using (var stub = new StubFolder())
        {
            stub.write("hid-0079-18d2-1.txt");
            stub.write("hid-0079-0001-other.txt");
            var enumerator = new MagicNS.Enumerator();
            enumerator.init();
            Assert.Single(enumerator.devices);
            var device = enumerator.devices[0];
            Assert.Equal(stub.file("hid-0079-18d2-1.txt"), device.serial);

            var reports = new List<ChannelStates>();
            device.inputReportGenerated += (s, e) => { lock (reports) reports.Add(e.state.Copy()); };
            // Each line is one eight-byte report in hex; the sticks are read from 0x80: 0xc0 (192)
            // is 64 above it and gives 0.5, and 0x40 is 64 below it and gives -0.5.
            File.AppendAllText(stub.file("hid-0079-18d2-1.txt"), "00 04 00 01 c0 80 80 80\n00 00 00 05 80 40 80 80\n");
            Assert.True(StubFolder.waitFor(() => { lock (reports) return reports.Count == 2; }));
            Assert.True((bool)reports[0]["FaceButton1"]);
            Assert.False((bool)reports[0]["FaceButton2"]);
            Assert.Equal(0.5, (double)reports[0]["LeftStickX"]);
            Assert.True((bool)reports[0]["DPadUp"] && (bool)reports[0]["DPadRight"]);
            Assert.False((bool)reports[0]["DPadDown"] || (bool)reports[0]["DPadLeft"]);
            Assert.False((bool)reports[1]["FaceButton1"]);
            Assert.Equal(-0.5, (double)reports[1]["LeftStickY"]);
            Assert.True((bool)reports[1]["DPadDown"] && (bool)reports[1]["DPadLeft"]);

            // The HidDevice is in a private field, so reflection reads it to check that Dispose
            // closes it.
            var hid = (HidDevice)device.GetType().GetField("device", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(device);
            Assert.True(hid.IsOpen);
            enumerator.Dispose();
            Assert.Empty(enumerator.devices);
            Assert.False(hid.IsOpen);
        }
    }
}
