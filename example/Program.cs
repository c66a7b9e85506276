/*
 * Main creates the pad before any device starts, because the report handlers lock and use it. Each
 * device is started once, guarded by the started set. Reports arrive on the devices' own threads,
 * so the pad is locked around sendInputs. Shutdown disposes the pad first, then each enumerator
 * followed by the devices it listed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IMPluginInterface;

namespace Example
{
    /// <summary>
    /// Does the host program's part for the plug-ins: starts the input enumerators, prints what
    /// their devices report and hands it to a virtual Xbox 360 pad, whose rumble goes back to the
    /// devices that take feedback.
    /// </summary>
    class Program
    {
        static readonly List<IInputDeviceEnumerator> enumerators = new List<IInputDeviceEnumerator>();
        static readonly HashSet<IInputDevice> started = new HashSet<IInputDevice>();
        static ViGEm.xbox360Device pad;

        static void Main()
        {
            pad = new ViGEm.xbox360Device();
            pad.FeedbackReceived += feedbackReceived;
            watch(new DirectInput.DeviceFinder());
            watch(new MagicNS.Enumerator());
            watch(new XInput.XInputEnumerator());
            Console.WriteLine("Running: enter a line to stop.");

            Console.ReadLine();

            pad.Dispose();
            foreach (var enumerator in enumerators)
            {
                // Devices are copied out before the enumerator is disposed, so they can still be
                // disposed if that changes its list.
                var devices = enumerator.devices.ToList();
                enumerator.Dispose();
                foreach (var device in devices)
                {
                    device.Dispose();
                }
            }
        }

        static void watch(IInputDeviceEnumerator enumerator)
        {
            enumerators.Add(enumerator);
            // Subscribed before the snapshot and init, so devices added at any point are seen, and
            // plugged starts a device seen by both paths only once. NewItems and OldItems are null
            // for some actions, hence the empty arrays. Removed devices are only printed.
            enumerator.devices.CollectionChanged += (s, e) =>
            {
                foreach (IInputDevice device in e.NewItems ?? new IInputDevice[0])
                {
                    plugged(device);
                }
                foreach (IInputDevice device in e.OldItems ?? new IInputDevice[0])
                {
                    Console.WriteLine("- " + device.name);
                }
            };
            foreach (var device in enumerator.devices.ToList())
            {
                plugged(device);
            }
            enumerator.init();
        }

        static void plugged(IInputDevice device)
        {
            lock (started)
            {
                // HashSet.Add returns false for a device already started, so init runs once per
                // device.
                if (!started.Add(device)) return;
            }
            Console.WriteLine("+ {0} ({1})", device.name, device.serial);
            device.inputReportGenerated += inputReportGenerated;
            device.init();
        }

        static void inputReportGenerated(object sender, DeviceStateArgs e)
        {
            // A channel counts as changed when its value differs from the previous state's; with
            // no previous state, every non-null value counts.
            var changes = e.state
                .Where(channel => !Equals(channel.Value, e.previousState?.SafeChannelLookup(channel.Key)))
                .Select(channel => channel.Key + "=" + channel.Value)
                .ToList();
            if (changes.Count > 0)
            {
                Console.WriteLine("{0}: {1}", ((IInputDevice)sender).name, string.Join(" ", changes));
            }
            lock (pad)
            {
                pad.sendInputs(e.state);
            }
        }

        static void feedbackReceived(object sender, DeviceStateArgs e)
        {
            Console.WriteLine("Rumble: BigRumble={0} SmallRumble={1}", e.state["BigRumble"], e.state["SmallRumble"]);
            foreach (var device in enumerators.SelectMany(enumerator => enumerator.devices.ToList()).OfType<IInputFeedbackDevice>())
            {
                device.sendFeedback(e.state);
            }
        }
    }
}
