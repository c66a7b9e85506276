/*
 * Keeps a shared list of attached DirectInput game controllers in step with the hardware. The
 * constructor fills the list once, and init starts a background thread that rescans every three
 * seconds. Each scan adds a DirectInputDevice for any attached controller whose instance GUID is
 * not yet listed. Entries leave the list when their joystick is disposed, or all at once when
 * Dispose stops the watcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using IMPluginInterface;
using SharpDX.DirectInput;

namespace DirectInput
{
    public class DeviceFinder : IInputDeviceEnumerator
    {
        /// <summary>
        /// Static, so every DeviceFinder instance and its devices property read and write the same
        /// collection; the setter replaces it for all of them.
        /// </summary>
        internal static AsyncObservableCollection<IInputDevice> sharedDevices { get; set; } = new AsyncObservableCollection<IInputDevice>();
        
        Thread WatcherThread;
        volatile bool Watching;

        internal static SharpDX.DirectInput.DirectInput dinput = new SharpDX.DirectInput.DirectInput();
        public AsyncObservableCollection<IInputDevice> devices
        {
            get
            {
                return sharedDevices;
            }
            set
            {
                sharedDevices = value;
            }
        }
        /// <summary>
        /// Auto-reset, so each Set wakes one wait and the handle then closes again by itself.
        /// </summary>
        EventWaitHandle WatcherBlocker = new EventWaitHandle(false, EventResetMode.AutoReset);

        public DeviceFinder()
        {
            // Add initial devices
            lookForDevices();
        }
        void WatcherWorker()
        {
            while (Watching)
            {
                lookForDevices();
                // Waits up to 3000 ms between scans; Dispose sets the handle to cut this wait
                // short, so the loop sees Watching cleared without sleeping out the rest.
                WatcherBlocker.WaitOne(3000);
            }
        }
        void lookForDevices()
        {
            // Detect devices that need to be added
            foreach (DeviceInstance device in dinput.GetDevices(DeviceClass.GameControl, DeviceEnumerationFlags.AttachedOnly).ToList())
            {
                // A controller is new only if no listed device has a serial equal to its instance
                // GUID string, so repeated scans do not add duplicates.
                if (devices.Count(d => (d as DirectInputDevice).serial == device.InstanceGuid.ToString()) == 0)
                {
                    DirectInputDevice imDevice = new DirectInputDevice(device);
                    devices.Add(imDevice);
                    // Removes the device from the list whenever its joystick is disposed, whether
                    // by DirectInputDevice.Dispose or from elsewhere.
                    imDevice.joystick.Disposing += (s, e) =>
                    {
                        devices.Remove(imDevice);
                    };
                }
            }
        }
        public void Dispose()
        {
            Watching = false;
            WatcherBlocker.Set();
            // Iterates over an array snapshot because disposing a device fires Disposing handlers
            // that remove it from the same collection.
            foreach (DirectInputDevice device in devices.ToArray())
            {
                device.Dispose();
                devices.Remove(device);
            }
        }
        /// <summary>
        /// Must run after construction; the thread polls until Dispose clears Watching.
        /// </summary>
        public void init()
        {
            WatcherThread = new Thread(WatcherWorker);
            Watching = true;
            WatcherThread.Start();
        }
        
    }
}
