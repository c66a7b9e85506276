/*
 * Exposes a HID gamepad as an input device whose buttons, triggers, sticks and D-pad appear as
 * named channels. The constructor sets read and write timeouts on the device and starts a
 * background thread. That thread reads a 28-byte report, decodes its bits and bytes into a channel
 * state, and raises inputReportGenerated with the new state and the one before it. It then waits
 * up to 5 ms before reading again. Dispose raises the abort flag, wakes that wait and closes the
 * device under the same lock that guards each read, so closing never overlaps a read.
 */
using System;
using System.ComponentModel;
using System.Threading;
using IMPluginInterface;
using HidLibrary;
using InputMapperIcons;

namespace MagicNS {
	[CustomName("Magic NS Device")]
    [DefineDeviceChannel(typeof(bool), "FaceButton1", "Face Button 1", InputMapperIcon.IMIcons.Unknown)]
	[DefineDeviceChannel(typeof(bool), "FaceButton2", "Face Button 2", InputMapperIcon.IMIcons.Unknown)]
	[DefineDeviceChannel(typeof(bool), "FaceButton3", "Face Button 3", InputMapperIcon.IMIcons.Unknown)]
	[DefineDeviceChannel(typeof(bool), "FaceButton4", "Face Button 4", InputMapperIcon.IMIcons.Unknown)]
    
	[DefineDeviceChannel(typeof(bool), "DPadUp", "DPad Up", InputMapperIcon.IMIcons.Unknown)]
	[DefineDeviceChannel(typeof(bool), "DPadDown", "DPad Down", InputMapperIcon.IMIcons.Unknown)]
	[DefineDeviceChannel(typeof(bool), "DPadLeft", "DPad Left", InputMapperIcon.IMIcons.Unknown)]
	[DefineDeviceChannel(typeof(bool), "DPadRight", "DPad Right", InputMapperIcon.IMIcons.Unknown)]
    
	[DefineDeviceChannel(typeof(bool), "SystemButton1", "System Button 1", InputMapperIcon.IMIcons.Unknown)]
	[DefineDeviceChannel(typeof(bool), "SystemButton2", "System Button 2", InputMapperIcon.IMIcons.Unknown)]
	[DefineDeviceChannel(typeof(bool), "SystemButton3", "System Button 3", InputMapperIcon.IMIcons.Unknown)]
    
	[DefineDeviceChannel(typeof(bool), "LeftBumper", "Left Bumper", InputMapperIcon.IMIcons.Unknown)]
	[DefineDeviceChannel(typeof(bool), "RightBumper", "Right Bumper", InputMapperIcon.IMIcons.Unknown)]
	[DefineDeviceChannel(typeof(double), "LeftTrigger", "Left Trigger", InputMapperIcon.IMIcons.AnalogStick)]
	[DefineDeviceChannel(typeof(double), "RightTrigger", "Right Trigger", InputMapperIcon.IMIcons.AnalogStick)]
    
	[DefineDeviceChannel(typeof(bool), "LeftStickClick", "Left Stick Click", InputMapperIcon.IMIcons.Unknown)]
	[DefineDeviceChannel(typeof(bool), "RightStickClick", "Right Stick Click", InputMapperIcon.IMIcons.Unknown)]
	[DefineDeviceChannel(typeof(double), "LeftStickX", "Left Stick X", InputMapperIcon.IMIcons.AnalogStick)]
	[DefineDeviceChannel(typeof(double), "LeftStickY", "Left Stick Y", InputMapperIcon.IMIcons.AnalogStick)]
	[DefineDeviceChannel(typeof(double), "RightStickX", "Right Stick X", InputMapperIcon.IMIcons.AnalogStick)]
	[DefineDeviceChannel(typeof(double), "RightStickY", "Right Stick Y", InputMapperIcon.IMIcons.AnalogStick)]
	class MagicNSDevice : IInputDevice {

		internal HidDevice device;
		// Checked by the listener loop and again just before each read; Dispose sets it to stop
		// the thread.
		internal bool abortListener = false;
		private Thread inputListenerThread;
		// Auto-reset and initially unsignalled, so WaitOne(5) in the loop acts as a 5 ms pause,
		// and Dispose can cut that pause short with Set.
		private EventWaitHandle inputListenerBlocker = new EventWaitHandle(false, EventResetMode.AutoReset);

		public string serial { get; set; }
		public string name { get { return "Magic NS Controller"; } }
		public InputMapperIcon.IMIcons icon { get { return InputMapperIcon.IMIcons.Gamepad; } }

		public event EventHandler<DeviceStateArgs> inputReportGenerated;
		public event PropertyChangedEventHandler PropertyChanged;

		public void init() {
		}

		public MagicNSDevice (HidDevice device) {
			// The device path serves as this device's serial.
			serial = device.DevicePath;
			this.device = device;

			CommTimeouts c = new CommTimeouts() {
				ReadTotalTimeoutConstant = 500,
				WriteTotalTimeoutConstant = 500
			};
            
			device.SetCommTimeouts(c);

			// The thread starts here, so reports can be read and raised before init is called or
			// before any handler is attached; the event is null-checked when raised.
			inputListenerThread = new Thread(new ThreadStart(inputListenerWorker));
			inputListenerThread.Start();
		}

		private void inputListenerWorker() {
			abortListener = false;

			// Both states are built from this class's type, the same type that carries the channel
			// attributes above.
			ChannelStates localState = new ChannelStates(typeof(MagicNSDevice));
			ChannelStates localLastState = new ChannelStates(typeof(MagicNSDevice));

			byte[] buffer = new byte[28];
			while (!abortListener && !disposedValue) {
				// Snapshot taken before decoding, so localLastState holds the previous report's
				// values; after a failed read the snapshot is still retaken but no event is
				// raised.
				localLastState = localState.Copy();

				// Read under the device's lock, so that Dispose closes it only between reads.
				var readStatus = HidDeviceData.ReadStatus.NotConnected;
				lock(device) {
					// If Dispose has already set the flag, the read is skipped and readStatus
					// stays NotConnected, so nothing is decoded.
					if (!abortListener) readStatus = device.FastRead(buffer);
				}
				if (readStatus == HidDeviceData.ReadStatus.Success){
					// Byte 1 is a bit field. For example, 0x14 sets bits 2 and 4, so FaceButton1
					// and LeftBumper are true and the other four are false.
					localState["FaceButton1"]	= (buffer[1] & (1<<2)) != 0;
					localState["FaceButton2"]	= (buffer[1] & (1<<1)) != 0;
					localState["FaceButton3"]	= (buffer[1] & (1<<3)) != 0;
					localState["FaceButton4"]	= (buffer[1] & (1<<0)) != 0;

					localState["LeftBumper"]	= (buffer[1] & (1<<4)) != 0;
					localState["RightBumper"]	= (buffer[1] & (1<<5)) != 0;

					// Byte 2: bits 0, 1 and 4 are the system buttons, and bits 2 and 3 are the
					// stick clicks.
					localState["SystemButton1"] = (buffer[2] & (1<<0)) != 0;
					localState["SystemButton2"] = (buffer[2] & (1<<1)) != 0;
					localState["SystemButton3"] = (buffer[2] & (1<<4)) != 0;

					localState["LeftStickClick"]	= (buffer[2] & (1<<2)) != 0;
					localState["RightStickClick"]	= (buffer[2] & (1<<3)) != 0;

					// Stick bytes are centred on 128. A byte of 0 gives -1.0, 128 gives 0.0 and
					// 255 gives 0.9921875, so full positive travel falls just short of 1.0.
					localState["LeftStickX"]		= (buffer[4] - 128) / 128.0;
					localState["LeftStickY"]		= (buffer[5] - 128) / 128.0;
					localState["RightStickX"]		= (buffer[6] - 128) / 128.0;
					localState["RightStickY"]		= (buffer[7] - 128) / 128.0;

					// Trigger bytes scale linearly, from 0 → 0.0 to 255 → 1.0.
					localState["LeftTrigger"]		= buffer[18] / 255.0;
					localState["RightTrigger"]		= buffer[19] / 255.0;

					// Byte 3 is a direction value running from 0 (up) through 7 (up-left), with
					// diagonals setting two channels; 8 clears all four. Any other value leaves
					// the four D-pad channels as they were in the previous report.
					switch (buffer[3]) {
						case 0:
							localState["DPadUp"]	= true;
							localState["DPadDown"]	= false;
							localState["DPadLeft"]	= false;
							localState["DPadRight"]	= false;
							break;
						case 1:
							localState["DPadUp"]	= true;
							localState["DPadDown"]	= false;
							localState["DPadLeft"]	= false;
							localState["DPadRight"]	= true;
							break;
						case 2:
							localState["DPadUp"]	= false;
							localState["DPadDown"]	= false;
							localState["DPadLeft"]	= false;
							localState["DPadRight"]	= true;
							break;
						case 3:
							localState["DPadUp"]	= false;
							localState["DPadDown"]	= true;
							localState["DPadLeft"]	= false;
							localState["DPadRight"]	= true;
							break;
						case 4:
							localState["DPadUp"]	= false;
							localState["DPadDown"]	= true;
							localState["DPadLeft"]	= false;
							localState["DPadRight"]	= false;
							break;
						case 5:
							localState["DPadUp"]	= false;
							localState["DPadDown"]	= true;
							localState["DPadLeft"]	= true;
							localState["DPadRight"]	= false;
							break;
						case 6:
							localState["DPadUp"]	= false;
							localState["DPadDown"]	= false;
							localState["DPadLeft"]	= true;
							localState["DPadRight"]	= false;
							break;
						case 7:
							localState["DPadUp"]	= true;
							localState["DPadDown"]	= false;
							localState["DPadLeft"]	= true;
							localState["DPadRight"]	= false;
							break;
						case 8: // None
							localState["DPadUp"]	= false;
							localState["DPadDown"]	= false;
							localState["DPadLeft"]	= false;
							localState["DPadRight"]	= false;
							break;
					}

					inputReportGenerated?.Invoke(this, new DeviceStateArgs(localState, localLastState, false));
				}

				// Returns after 5 ms, or at once when Dispose signals the handle.
				inputListenerBlocker.WaitOne(5);
			}
		}

		#region IDisposable Support
		private bool disposedValue = false;

		// The lock makes the close wait for any read in progress, which is bounded by the read
		// timeout set in the constructor. disposedValue is set even when disposing is false, but
		// then the device is not closed; any later call does nothing.
		protected virtual void Dispose(bool disposing) {
			if (!disposedValue) {
				if (disposing) {
					abortListener = true;
					inputListenerBlocker.Set();
					lock(device) {
						if(device.IsOpen) {
							device.CloseDevice();
						}
					}
				}

				disposedValue = true;
			}
		}

		// This code added to correctly implement the disposable pattern.
		public void Dispose() {
			// Do not change this code. Put cleanup code in Dispose(bool disposing) above.
			Dispose(true);
		}
		#endregion
	}
}
