// Stand-in for SharpDX.DirectInput, which NuGet does not serve here, with no controller attached.
// It holds only the members that the DirectInput plug-in calls. Each file dinput-<name>.txt in the
// folder named by STUB_DEVICES (devices/ when unset) is one attached game controller, read anew
// on every call. Its lines are Key=value: ProductName, the axes named as JoystickState's members
// with raw values 0-65535, Buttons (pressed buttons counted from 1), PointOfViewControllers
// (hundredths of a degree) and AccelerationSliders. A read of a controller whose file is gone
// throws with HResult 0x8007001E (input lost).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace SharpDX.DirectInput
{
    public enum DeviceClass
    {
        GameControl = 4
    }

    public enum DeviceEnumerationFlags
    {
        AttachedOnly = 1
    }

    public enum DeviceObjectTypeFlags
    {
        Axis = 3
    }

    public class DeviceInstance
    {
        public Guid InstanceGuid { get; internal set; }
        public Guid ProductGuid { get; internal set; }
        public string ProductName { get; internal set; }
    }

    public class DeviceObjectInstance
    {
        public int ObjectId { get; internal set; }
    }

    public class EffectInfo
    {
        public string Name { get; internal set; }
    }

    public struct InputRange
    {
        public int Minimum;
        public int Maximum;

        public InputRange(int minimum, int maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
        }
    }

    public class ObjectProperties
    {
        public InputRange Range { get; set; } = new InputRange(0, 65535);
    }

    public class DeviceProperties
    {
        public int BufferSize { get; set; }
    }

    public class JoystickState
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Z { get; set; }
        public int RotationX { get; set; }
        public int RotationY { get; set; }
        public int RotationZ { get; set; }
        public int VelocityX { get; set; }
        public int VelocityY { get; set; }
        public int VelocityZ { get; set; }
        public int AccelerationX { get; set; }
        public int AccelerationY { get; set; }
        public int AccelerationZ { get; set; }
        public int AngularVelocityX { get; set; }
        public int AngularVelocityY { get; set; }
        public int AngularVelocityZ { get; set; }
        public int AngularAccelerationX { get; set; }
        public int AngularAccelerationY { get; set; }
        public int AngularAccelerationZ { get; set; }
        public int ForceX { get; set; }
        public int ForceY { get; set; }
        public int ForceZ { get; set; }
        public int TorqueX { get; set; }
        public int TorqueY { get; set; }
        public int TorqueZ { get; set; }
        public bool[] Buttons { get; } = new bool[128];
        public int[] PointOfViewControllers { get; } = new[] { -1, -1, -1, -1 };
        public int[] AccelerationSliders { get; } = new int[2];
    }

    public class DirectInput
    {
        internal static string folder()
        {
            return Environment.GetEnvironmentVariable("STUB_DEVICES") ?? "devices";
        }

        internal static Guid guidFor(string kind, string name)
        {
            using (var md5 = MD5.Create())
            {
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(kind + ":" + name)));
            }
        }

        // The device names, one for each dinput-<name>.txt file.
        internal static IEnumerable<string> deviceNames()
        {
            if (!Directory.Exists(folder())) return new string[0];
            return Directory.GetFiles(folder(), "dinput-*.txt")
                .Select(path => Path.GetFileNameWithoutExtension(path).Substring("dinput-".Length));
        }

        internal static Dictionary<string, string> read(string name)
        {
            var values = new Dictionary<string, string>();
            foreach (var line in File.ReadAllLines(Path.Combine(folder(), "dinput-" + name + ".txt")))
            {
                var parts = line.Split(new[] { '=' }, 2);
                if (parts.Length == 2) values[parts[0].Trim()] = parts[1].Trim();
            }
            return values;
        }

        /// <summary>
        /// Both arguments are ignored in this stub, so every dinput-*.txt file is listed, while
        /// SharpDX has DirectInput filter the devices by class and flags.
        /// </summary>
        public IList<DeviceInstance> GetDevices(DeviceClass deviceClass, DeviceEnumerationFlags flags)
        {
            var devices = new List<DeviceInstance>();
            foreach (var name in deviceNames())
            {
                string productName;
                try { productName = read(name).TryGetValue("ProductName", out var given) ? given : name; }
                catch (IOException) { continue; }
                devices.Add(new DeviceInstance
                {
                    InstanceGuid = guidFor("instance", name),
                    ProductGuid = guidFor("product", name),
                    ProductName = productName
                });
            }
            return devices;
        }
    }

    public class Joystick : IDisposable
    {
        const int inputLost = unchecked((int)0x8007001E);

        static readonly string[] axes =
        {
            "X", "Y", "Z", "RotationX", "RotationY", "RotationZ", "VelocityX", "VelocityY", "VelocityZ",
            "AccelerationX", "AccelerationY", "AccelerationZ", "AngularVelocityX", "AngularVelocityY",
            "AngularVelocityZ", "AngularAccelerationX", "AngularAccelerationY", "AngularAccelerationZ",
            "ForceX", "ForceY", "ForceZ", "TorqueX", "TorqueY", "TorqueZ"
        };

        readonly string name;
        readonly Dictionary<int, ObjectProperties> objectProperties = new Dictionary<int, ObjectProperties>();

        public Joystick(DirectInput directInput, Guid instanceGuid)
        {
            name = DirectInput.deviceNames().FirstOrDefault(n => DirectInput.guidFor("instance", n) == instanceGuid);
            if (name == null) throw new ArgumentException("No attached game controller has this instance GUID.");
        }

        /// <summary>
        /// Setting BufferSize here changes nothing, while SharpDX passes it to the device.
        /// </summary>
        public DeviceProperties Properties { get; } = new DeviceProperties();

        public bool IsDisposed { get; private set; }

        public event EventHandler<EventArgs> Disposing;

        /// <summary>
        /// Empty in this stub, unlike SharpDX, where Acquire asks DirectInput for access to the
        /// device.
        /// </summary>
        public void Acquire()
        {
        }

        /// <summary>
        /// Always empty in this stub, while SharpDX lists the effects that the device supports.
        /// </summary>
        public IList<EffectInfo> GetEffects()
        {
            return new List<EffectInfo>();
        }

        Dictionary<string, string> read()
        {
            try
            {
                return DirectInput.read(name);
            }
            catch (IOException)
            {
                // SharpDX reports a failed read as a SharpDXException; this stub throws an
                // IOException that carries the same HResult instead.
                throw new IOException("The game controller is no longer attached.", inputLost);
            }
        }

        public IList<DeviceObjectInstance> GetObjects(DeviceObjectTypeFlags flags)
        {
            var values = read();
            return axes.Where(values.ContainsKey)
                .Select(axis => new DeviceObjectInstance { ObjectId = Array.IndexOf(axes, axis) })
                .ToList();
        }

        public ObjectProperties GetObjectPropertiesById(int objectId)
        {
            if (!objectProperties.TryGetValue(objectId, out var properties))
            {
                objectProperties[objectId] = properties = new ObjectProperties();
            }
            return properties;
        }

        static int[] numbers(Dictionary<string, string> values, string key)
        {
            return values.TryGetValue(key, out var text)
                ? text.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray()
                : new int[0];
        }

        public JoystickState GetCurrentState()
        {
            var values = read();
            var state = new JoystickState();
            for (int id = 0; id < axes.Length; id++)
            {
                if (!values.TryGetValue(axes[id], out var text)) continue;
                var range = GetObjectPropertiesById(id).Range;
                var scaled = range.Minimum + int.Parse(text) * (double)(range.Maximum - range.Minimum) / 65535;
                typeof(JoystickState).GetProperty(axes[id]).SetValue(state, (int)Math.Round(scaled));
            }
            foreach (var button in numbers(values, "Buttons")) state.Buttons[button - 1] = true;
            numbers(values, "PointOfViewControllers").CopyTo(state.PointOfViewControllers, 0);
            numbers(values, "AccelerationSliders").CopyTo(state.AccelerationSliders, 0);
            return state;
        }

        // Raises Disposing before the joystick counts as disposed, and only the first time.
        public void Dispose()
        {
            if (IsDisposed) return;
            Disposing?.Invoke(this, EventArgs.Empty);
            IsDisposed = true;
        }
    }
}
