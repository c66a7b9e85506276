/*
 * Keeps a collection of connected XInput controllers current by polling the four user slots on a
 * background thread about every three seconds. The constructor creates the collection and starts
 * the thread at once. Dispose clears the flag and signals the wait handle so the loop wakes early
 * and exits. Each pass adds an XInputDevice for a connected slot with no entry named "Player n"
 * and removes that entry once the slot reports disconnected.
 */
using IMPluginInterface;
using SharpDX.XInput;
using System;
using System.Linq;
using System.Threading;

namespace XInput
{
    public class XInputEnumerator : IInputDeviceEnumerator, IDisposable
    {
        /// <summary>
        /// Filled and emptied by the watcher thread in the code here.
        /// </summary>
        public AsyncObservableCollection<IInputDevice> devices { get; }

        public void Dispose()
        {
            // The flag must be cleared before the signal so the woken loop sees false and ends.
            watching = false;
            WatcherBlocker.Set();
        }

        /// <summary>
        /// Starts unsignaled, so WaitOne(3000) works as a three-second sleep that Dispose can cut
        /// short.
        /// </summary>
        EventWaitHandle WatcherBlocker = new EventWaitHandle(false, EventResetMode.AutoReset);
        Thread WatcherThread;
        /// <summary>
        /// Volatile so the watcher thread sees Dispose's write without a stale cached value.
        /// </summary>
        volatile bool watching;

        /// <summary>
        /// One Controller for each of XInput's four user indices, made once and queried again on
        /// every pass.
        /// </summary>
        Controller controller1 = new Controller(UserIndex.One);
        Controller controller2 = new Controller(UserIndex.Two);
        Controller controller3 = new Controller(UserIndex.Three);
        Controller controller4 = new Controller(UserIndex.Four);

        public XInputEnumerator()
        {
            // The collection and the flag are set before Start, so the first pass sees a
            // collection and the loop does not exit at once.
            WatcherThread = new Thread(WatcherWorker);
            devices = new AsyncObservableCollection<IInputDevice>();
            watching = true;
            WatcherThread.Start();
        }

        /// <summary>
        /// Nothing to do here; polling already runs from the constructor.
        /// </summary>
        public void init()
        {
            //Empty
        }

        private void WatcherWorker()
        {
            // Scans first and then waits, so devices already plugged in show up right away.
            while (watching)
            {
                IntervalDeviceEnumerator();
                WatcherBlocker.WaitOne(3000);
            }
        }

        private void IntervalDeviceEnumerator()
        {
            // Example: slot 1 plugged in with no "Player 1" entry gives a count of 0 and one
            // device is added. On the next pass the count is 1, so nothing changes.
            if (controller1.IsConnected)
            {
                if (devices.Count(d => d.name == string.Format("Player {0}", 1)) == 0)
                    devices.Add(new XInputDevice(controller1));
            } else
                if (!controller1.IsConnected)
            {
                // Only the first entry named "Player 1" is removed. The add branch never creates a
                // second one while one already exists.
                if (devices.Count(d => d.name == string.Format("Player {0}", 1)) > 0)
                    devices.Remove(devices.First(d => d.name == string.Format("Player {0}", 1)));
            }
            if (controller2.IsConnected)
            {
                if (devices.Count(d => d.name == string.Format("Player {0}", 2)) == 0)
                    devices.Add(new XInputDevice(controller2));
            } else
                if (!controller2.IsConnected)
            {
                if (devices.Count(d => d.name == string.Format("Player {0}", 2)) > 0)
                    devices.Remove(devices.First(d => d.name == string.Format("Player {0}", 2)));
            }
            if (controller3.IsConnected)
            {
                if (devices.Count(d => d.name == string.Format("Player {0}", 3)) == 0)
                    devices.Add(new XInputDevice(controller3));
            } else
                if (!controller3.IsConnected)
            {
                if (devices.Count(d => d.name == string.Format("Player {0}", 3)) > 0)
                    devices.Remove(devices.First(d => d.name == string.Format("Player {0}", 3)));
            }
            // The same add-or-remove check runs for each slot in turn, with the same name
            // matching.
            if (controller4.IsConnected)
            {
                if (devices.Count(d => d.name == string.Format("Player {0}", 4)) == 0)
                    devices.Add(new XInputDevice(controller4));
            } else
                if (!controller4.IsConnected)
            {
                if (devices.Count(d => d.name == string.Format("Player {0}", 4)) > 0)
                    devices.Remove(devices.First(d => d.name == string.Format("Player {0}", 4)));
            }
        }
    }
}
