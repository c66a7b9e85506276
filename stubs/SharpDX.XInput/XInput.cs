// Stand-in for SharpDX.XInput, which NuGet does not serve here, with no controller attached.
// It holds only the members that the XInput plug-in calls. A controller is a plain text file in
// the folder named by STUB_DEVICES (devices/ when unset), read anew on every call:
// xinput-<N>.txt for UserIndex One..Four (N = 1..4) is connected while it exists, and holds
// Key=value lines (LeftThumbX, LeftThumbY, RightThumbX, RightThumbY, LeftTrigger, RightTrigger,
// Buttons as GamepadButtonFlags names, BatteryType, BatteryLevel). SetVibration writes
// xinput-<N>.vibration.
using System;
using System.Collections.Generic;
using System.IO;

namespace SharpDX.XInput
{
    public enum UserIndex : byte
    {
        One = 0,
        Two = 1,
        Three = 2,
        Four = 3
    }

    [Flags]
    public enum GamepadButtonFlags : ushort
    {
        None = 0,
        DPadUp = 0x0001,
        DPadDown = 0x0002,
        DPadLeft = 0x0004,
        DPadRight = 0x0008,
        Start = 0x0010,
        Back = 0x0020,
        LeftThumb = 0x0040,
        RightThumb = 0x0080,
        LeftShoulder = 0x0100,
        RightShoulder = 0x0200,
        A = 0x1000,
        B = 0x2000,
        X = 0x4000,
        Y = 0x8000
    }

    /// <summary>
    /// Only the gamepad value is defined in this stub, while SharpDX also has a headset value.
    /// </summary>
    public enum BatteryDeviceType : byte
    {
        Gamepad = 0
    }

    public enum BatteryType : byte
    {
        Disconnected = 0,
        Wired = 1,
        Alkaline = 2,
        Nimh = 3,
        Unknown = 0xFF
    }

    public enum BatteryLevel : byte
    {
        Empty = 0,
        Low = 1,
        Medium = 2,
        Full = 3
    }

    public struct Gamepad
    {
        public GamepadButtonFlags Buttons;
        public byte LeftTrigger;
        public byte RightTrigger;
        public short LeftThumbX;
        public short LeftThumbY;
        public short RightThumbX;
        public short RightThumbY;
    }

    /// <summary>
    /// State holds only the gamepad here, without the packet number that the SharpDX struct also
    /// carries.
    /// </summary>
    public struct State
    {
        public Gamepad Gamepad;
    }

    public struct BatteryInformation
    {
        public BatteryType BatteryType;
        public BatteryLevel BatteryLevel;
    }

    public struct Vibration
    {
        public ushort LeftMotorSpeed;
        public ushort RightMotorSpeed;
    }

    public class Controller
    {
        public Controller(UserIndex userIndex)
        {
            UserIndex = userIndex;
        }

        public UserIndex UserIndex { get; }

        string path(string extension)
        {
            var folder = Environment.GetEnvironmentVariable("STUB_DEVICES") ?? "devices";
            return Path.Combine(folder, "xinput-" + ((int)UserIndex + 1) + extension);
        }

        public bool IsConnected => File.Exists(path(".txt"));

        // Throws while the controller is disconnected, as the file is then missing.
        Dictionary<string, string> read()
        {
            var values = new Dictionary<string, string>();
            foreach (var line in File.ReadAllLines(path(".txt")))
            {
                var parts = line.Split(new[] { '=' }, 2);
                if (parts.Length == 2) values[parts[0].Trim()] = parts[1].Trim();
            }
            return values;
        }

        static T value<T>(Dictionary<string, string> values, string key, Func<string, T> parse)
        {
            return values.TryGetValue(key, out var text) && text != "" ? parse(text) : default(T);
        }

        static T parseEnum<T>(string text)
        {
            return (T)Enum.Parse(typeof(T), text);
        }

        public State GetState()
        {
            var values = read();
            var gamepad = new Gamepad
            {
                Buttons = value(values, "Buttons", parseEnum<GamepadButtonFlags>),
                LeftTrigger = value(values, "LeftTrigger", byte.Parse),
                RightTrigger = value(values, "RightTrigger", byte.Parse),
                LeftThumbX = value(values, "LeftThumbX", short.Parse),
                LeftThumbY = value(values, "LeftThumbY", short.Parse),
                RightThumbX = value(values, "RightThumbX", short.Parse),
                RightThumbY = value(values, "RightThumbY", short.Parse)
            };
            return new State { Gamepad = gamepad };
        }

        /// <summary>
        /// This stub ignores the device type argument and always reads the controller's one file,
        /// whereas SharpDX passes it to XInput to choose between the gamepad and the headset
        /// battery.
        /// </summary>
        public BatteryInformation GetBatteryInformation(BatteryDeviceType batteryDeviceType)
        {
            var values = read();
            return new BatteryInformation
            {
                BatteryType = value(values, "BatteryType", parseEnum<BatteryType>),
                BatteryLevel = value(values, "BatteryLevel", parseEnum<BatteryLevel>)
            };
        }

        public void SetVibration(Vibration vibration)
        {
            File.WriteAllText(path(".vibration"),
                "LeftMotorSpeed=" + vibration.LeftMotorSpeed + "\nRightMotorSpeed=" + vibration.RightMotorSpeed + "\n");
        }
    }
}
