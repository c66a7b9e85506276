// Stand-in for Nefarius.ViGEm.Client, which NuGet does not serve here, with no ViGEm bus. It holds
// only the members that the ViGEm plug-in calls. The bus is the folder named by STUB_DEVICES
// (devices/ when unset): a connected Xbox 360 pad is the file vigem-x360-<n>.txt, which each
// report rewrites, and a rumble from a game is a vigem-x360-<n>.rumble file written with
// LargeMotor= and SmallMotor= lines (0-255), which the pad takes away as it raises
// FeedbackReceived. Once disconnected, the pad is off the bus: SendReport throws and writes
// nothing, and its rumble file is no longer read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Nefarius.ViGEm.Client.Targets.Xbox360;

namespace Nefarius.ViGEm.Client
{
    /// <summary>
    /// Stands for the connection to the bus, through which pads are plugged in.
    /// </summary>
    public class ViGEmClient
    {
        internal string folder => Environment.GetEnvironmentVariable("STUB_DEVICES") ?? "devices";
    }
}

namespace Nefarius.ViGEm.Client.Targets.Xbox360
{
    public enum Xbox360Axes
    {
        LeftTrigger,
        RightTrigger,
        LeftThumbX,
        LeftThumbY,
        RightThumbX,
        RightThumbY
    }

    [Flags]
    public enum Xbox360Buttons : ushort
    {
        Up = 0x0001,
        Down = 0x0002,
        Left = 0x0004,
        Right = 0x0008,
        Start = 0x0010,
        Back = 0x0020,
        LeftThumb = 0x0040,
        RightThumb = 0x0080,
        LeftShoulder = 0x0100,
        RightShoulder = 0x0200,
        Guide = 0x0400,
        A = 0x1000,
        B = 0x2000,
        X = 0x4000,
        Y = 0x8000
    }

    public class Xbox360Report
    {
        internal Xbox360Buttons buttons;
        internal readonly Dictionary<Xbox360Axes, short> axes =
            Enum.GetValues(typeof(Xbox360Axes)).Cast<Xbox360Axes>().ToDictionary(axis => axis, axis => (short)0);

        public void SetAxis(Xbox360Axes axis, short value)
        {
            axes[axis] = value;
        }

        public void SetButtonState(Xbox360Buttons button, bool pressed)
        {
            buttons = pressed ? buttons | button : buttons & ~button;
        }
    }

    public class Xbox360FeedbackReceivedEventArgs : EventArgs
    {
        public byte LargeMotor { get; }
        public byte SmallMotor { get; }

        public Xbox360FeedbackReceivedEventArgs(byte largeMotor, byte smallMotor)
        {
            LargeMotor = largeMotor;
            SmallMotor = smallMotor;
        }
    }
}

namespace Nefarius.ViGEm.Client.Targets
{
    public class Xbox360Controller
    {
        readonly ViGEmClient client;
        string path;
        Timer rumbleWatcher;

        public Xbox360Controller(ViGEmClient client)
        {
            this.client = client;
        }

        public event EventHandler<Xbox360FeedbackReceivedEventArgs> FeedbackReceived;

        // Plugs the pad in as the first free vigem-x360-<n>.txt, and watches for its rumble file.
        public void Connect()
        {
            Directory.CreateDirectory(client.folder);
            for (int n = 1; path == null; n++)
            {
                var candidate = Path.Combine(client.folder, "vigem-x360-" + n + ".txt");
                try
                {
                    new FileStream(candidate, FileMode.CreateNew).Dispose();
                    path = candidate;
                }
                catch (IOException) when (File.Exists(candidate))
                {
                }
            }
            SendReport(new Xbox360Report());
            rumbleWatcher = new Timer(_ => readRumble(), null, 100, 100);
        }

        void readRumble()
        {
            var pad = path;
            if (pad == null) return;
            var rumblePath = Path.ChangeExtension(pad, ".rumble");
            try
            {
                var values = File.ReadAllLines(rumblePath).Select(line => line.Split(new[] { '=' }, 2))
                    .Where(parts => parts.Length == 2).ToDictionary(parts => parts[0].Trim(), parts => parts[1].Trim());
                if (!values.ContainsKey("LargeMotor") || !values.ContainsKey("SmallMotor")) return;
                File.Delete(rumblePath);
                FeedbackReceived?.Invoke(this, new Xbox360FeedbackReceivedEventArgs(byte.Parse(values["LargeMotor"]), byte.Parse(values["SmallMotor"])));
            }
            catch (IOException)
            {
            }
        }

        public void SendReport(Xbox360Report report)
        {
            var lines = new List<string> { "Buttons=" + (report.buttons == 0 ? "" : report.buttons.ToString()) };
            lines.AddRange(report.axes.Select(axis => axis.Key + "=" + axis.Value));
            lock (this)
            {
                if (path == null) throw new InvalidOperationException("The pad is not plugged in.");
                File.WriteAllLines(path, lines);
            }
        }

        public void Disconnect()
        {
            rumbleWatcher?.Dispose();
            lock (this)
            {
                File.Delete(path);
                path = null;
            }
        }
    }
}
