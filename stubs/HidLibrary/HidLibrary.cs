// Stand-in for the HidLibrary build that the Magic NS plug-in calls (with FastRead and
// SetCommTimeouts), which NuGet does not serve here, with no such controller attached. It holds
// only the members that the plug-in calls. Each file hid-<vid>-<pid>-<name>.txt (vid and pid in
// four hex digits) in the folder named by STUB_DEVICES (devices/ when unset) is one attached HID
// device, and each of its lines, once its newline is written, is one input report: its bytes in
// hex separated by spaces.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

namespace HidLibrary
{
    public class HidDeviceData
    {
        public enum ReadStatus
        {
            Success,
            WaitTimedOut,
            NotConnected
        }
    }

    public class CommTimeouts
    {
        public uint ReadTotalTimeoutConstant { get; set; }
        public uint WriteTotalTimeoutConstant { get; set; }
    }

    public static class HidDevices
    {
        public static IEnumerable<HidDevice> Enumerate(int vendorId, params int[] productIds)
        {
            var folder = Environment.GetEnvironmentVariable("STUB_DEVICES") ?? "devices";
            if (!Directory.Exists(folder)) yield break;
            foreach (var path in Directory.GetFiles(folder, "hid-*-*-*.txt"))
            {
                var parts = Path.GetFileName(path).Split('-');
                if (!int.TryParse(parts[1], NumberStyles.HexNumber, null, out var vid) ||
                    !int.TryParse(parts[2], NumberStyles.HexNumber, null, out var pid)) continue;
                if (vid == vendorId && (productIds.Length == 0 || productIds.Contains(pid)))
                {
                    yield return new HidDevice(path);
                }
            }
        }
    }

    public class HidDevice
    {
        int reportsRead;
        CommTimeouts timeouts = new CommTimeouts();

        internal HidDevice(string devicePath)
        {
            DevicePath = devicePath;
        }

        public string DevicePath { get; }

        public bool IsOpen { get; private set; }

        public bool IsConnected => File.Exists(DevicePath);

        public void OpenDevice()
        {
            IsOpen = IsConnected;
        }

        public void CloseDevice()
        {
            IsOpen = false;
        }

        public void SetCommTimeouts(CommTimeouts timeouts)
        {
            this.timeouts = timeouts;
        }

        // The complete lines of the file, or null when it is gone.
        string[] reports()
        {
            try
            {
                var lines = File.ReadAllText(DevicePath).Split('\n');
                return lines.Take(lines.Length - 1).ToArray();
            }
            catch (IOException)
            {
                return null;
            }
        }

        // Copies the next report not yet read into the buffer, the rest zero; waits up to the read
        // timeout for one.
        public HidDeviceData.ReadStatus FastRead(byte[] buffer)
        {
            var waitUntil = DateTime.UtcNow.AddMilliseconds(timeouts.ReadTotalTimeoutConstant);
            while (true)
            {
                var lines = reports();
                if (lines == null) return HidDeviceData.ReadStatus.NotConnected;
                if (reportsRead < lines.Length)
                {
                    var bytes = lines[reportsRead++].Split(new[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                    Array.Clear(buffer, 0, buffer.Length);
                    for (int i = 0; i < bytes.Length && i < buffer.Length; i++)
                    {
                        buffer[i] = byte.Parse(bytes[i], NumberStyles.HexNumber);
                    }
                    return HidDeviceData.ReadStatus.Success;
                }
                if (DateTime.UtcNow >= waitUntil) return HidDeviceData.ReadStatus.WaitTimedOut;
                Thread.Sleep(10);
            }
        }
    }
}
