/*
 * Finds HID devices with vendor ID 0x79 and product ID 0x18D2, opens each one, and keeps those
 * that are open and connected as MagicNSDevice entries in an observable collection. The init
 * method fills the collection, and Dispose empties it. Both lock the collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Threading;

using IMPluginInterface;
using HidLibrary;

namespace MagicNS
{
    public class Enumerator : IInputDeviceEnumerator, IDisposable
    {
        public AsyncObservableCollection<IInputDevice> devices { get; set; }
        private System.Timers.Timer IntervalTimer;
        private Thread WatcherThread;
        private EventWaitHandle WatcherBlocker = new EventWaitHandle(false, EventResetMode.AutoReset);
        private string cacheVal = "";
        private bool Watching = true;

        public Enumerator()
        {
            devices = new AsyncObservableCollection<IInputDevice>();
        }

        #region IDisposable Support
        public void Dispose()
        {
            lock (devices)
            {
                // Iterating over a ToList snapshot lets Remove run inside the loop without
                // invalidating the enumerator. The cast throws if any entry is not a
                // MagicNSDevice.
                foreach (MagicNSDevice device in devices.ToList())
                {
                    device.Dispose();
                    devices.Remove(device);
                }
            }
        }
        #endregion

        /// <summary>
        /// Each call adds every matching device again, so a second call duplicates entries.
        /// </summary>
        public void init()
        {
            checkDevices();
        }

        private void checkDevices()
        {
            lock (devices)
            {
                IEnumerable<HidDevice>
                    hidDevices =
                        HidDevices.Enumerate(0x79, new int[] { 0x18D2 });

                foreach (HidDevice d in hidDevices)
                {
                    d.OpenDevice();
                    // Devices that fail to open or report disconnected are not added.
                    if (d.IsOpen && d.IsConnected)
                    {
                        devices.Add(new MagicNSDevice(d));
                    }
                }
            }
        }
    }
}
