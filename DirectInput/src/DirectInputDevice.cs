/*
 * Wraps one attached DirectInput game controller as an IInputDevice whose state is a set of named
 * channels. The constructor opens and acquires the joystick, sets each axis to report -1000 to
 * 1000, and prepares a listener thread that init starts. That thread polls the joystick about
 * every 5 ms, writes scaled axes, buttons and the first POV hat's directions into state, and
 * raises inputReportGenerated with the new and previous states. Disposing either the device or its
 * joystick stops the polling. DirectInputDeviceState is a separate bag of controller values whose
 * Clone is a memberwise copy.
 */
using IMPluginInterface;
using SharpDX.DirectInput;
using System;
using System.Threading;
using static InputMapperIcons.InputMapperIcon;

namespace DirectInput
{
    // Each attribute declares one named channel with its value type: doubles for axes and sliders,
    // bools for 20 buttons and the four directions of POV hat 0; the listener writes values under
    // these same names.
    [DefineDeviceChannel(typeof(double), "AccelerationX", "", IMIcons.Button)]
    [DefineDeviceChannel(typeof(double), "AccelerationY", "", IMIcons.Button)]
    [DefineDeviceChannel(typeof(double), "AccelerationZ", "", IMIcons.Button)]
    [DefineDeviceChannel(typeof(double), "AngularVelocityX", "", IMIcons.Button)]
    [DefineDeviceChannel(typeof(double), "AngularVelocityY", "", IMIcons.Button)]
    [DefineDeviceChannel(typeof(double), "AngularVelocityZ", "", IMIcons.Button)]
    [DefineDeviceChannel(typeof(double), "ForceX", "", IMIcons.Button)]
    [DefineDeviceChannel(typeof(double), "ForceY", "", IMIcons.Button)]
    [DefineDeviceChannel(typeof(double), "ForceZ", "", IMIcons.Button)]
    [DefineDeviceChannel(typeof(double), "RotationX", "", IMIcons.Button)]
    [DefineDeviceChannel(typeof(double), "RotationY", "", IMIcons.Button)]
    [DefineDeviceChannel(typeof(double), "RotationZ", "", IMIcons.Button)]
    [DefineDeviceChannel(typeof(double), "TorqueX", "", IMIcons.Button)]
    [DefineDeviceChannel(typeof(double), "TorqueY", "", IMIcons.Button)]
    [DefineDeviceChannel(typeof(double), "TorqueZ", "", IMIcons.Button)]
    [DefineDeviceChannel(typeof(double), "VelocityX", "", IMIcons.Button)]
    [DefineDeviceChannel(typeof(double), "VelocityY", "", IMIcons.Button)]
    [DefineDeviceChannel(typeof(double), "VelocityZ", "", IMIcons.Button)]
    [DefineDeviceChannel(typeof(double), "X", "", IMIcons.Button)]
    [DefineDeviceChannel(typeof(double), "Y", "", IMIcons.Button)]
    [DefineDeviceChannel(typeof(double), "Z", "", IMIcons.Button)]
    [DefineDeviceChannel(typeof(double), "AccelerationSlider0", "", IMIcons.Button)]
    [DefineDeviceChannel(typeof(double), "AccelerationSlider1", "", IMIcons.Button)]
    [DefineDeviceChannel(typeof(bool), "Button1", "", IMIcons.Button)]
    [DefineDeviceChannel(typeof(bool), "Button2", "", IMIcons.Button)]
    [DefineDeviceChannel(typeof(bool), "Button3", "", IMIcons.Button)]
    [DefineDeviceChannel(typeof(bool), "Button4", "", IMIcons.Button)]
    [DefineDeviceChannel(typeof(bool), "Button5", "", IMIcons.Button)]
    [DefineDeviceChannel(typeof(bool), "Button6", "", IMIcons.Button)]
    [DefineDeviceChannel(typeof(bool), "Button7", "", IMIcons.Button)]
    [DefineDeviceChannel(typeof(bool), "Button8", "", IMIcons.Button)]
    [DefineDeviceChannel(typeof(bool), "Button9", "", IMIcons.Button)]
    [DefineDeviceChannel(typeof(bool), "Button10", "", IMIcons.Button)]
    [DefineDeviceChannel(typeof(bool), "Button11", "", IMIcons.Button)]
    [DefineDeviceChannel(typeof(bool), "Button12", "", IMIcons.Button)]
    [DefineDeviceChannel(typeof(bool), "Button13", "", IMIcons.Button)]
    [DefineDeviceChannel(typeof(bool), "Button14", "", IMIcons.Button)]
    [DefineDeviceChannel(typeof(bool), "Button15", "", IMIcons.Button)]
    [DefineDeviceChannel(typeof(bool), "Button16", "", IMIcons.Button)]
    [DefineDeviceChannel(typeof(bool), "Button17", "", IMIcons.Button)]
    [DefineDeviceChannel(typeof(bool), "Button18", "", IMIcons.Button)]
    [DefineDeviceChannel(typeof(bool), "Button19", "", IMIcons.Button)]
    [DefineDeviceChannel(typeof(bool), "Button20", "", IMIcons.Button)]
    [DefineDeviceChannel(typeof(bool), "Pov0Up", "", IMIcons.Button)]
    [DefineDeviceChannel(typeof(bool), "Pov0Right", "", IMIcons.Button)]
    [DefineDeviceChannel(typeof(bool), "Pov0Down", "", IMIcons.Button)]
    [DefineDeviceChannel(typeof(bool), "Pov0Left", "", IMIcons.Button)]
    [CustomIcon(IMIcons.Dpad)]
    [CustomName("Direct Input Device")]
    class DirectInputDevice : IInputDevice
    {
        // The enumeration record this device was built from; its instance GUID is the identity
        // used for serial.
        public DeviceInstance device { get; private set; }
        // Created in the constructor and owned by this device; disposing it from anywhere also
        // disposes the device through the Disposing handler.
        public Joystick joystick { get; internal set; }
        internal Thread inputListenerThread;

        // Product GUID names the controller model, so two identical controllers share it while
        // their instance GUIDs differ.
        public Guid deviceProductGuid
        {
            get
            {
                return device.ProductGuid;
            }
        }
        // Overwritten channel by channel on each poll, so readers see the latest values.
        public ChannelStates state { get; internal set; } = new ChannelStates(typeof(DirectInputDevice));

        // Starts true so the Disposing handler can reach a real Dispose before init; Dispose
        // clears it, which also ends the listener loop.
        internal bool listening = true;

        public DirectInputDevice(DeviceInstance device)
        {
            this.device = device;
            // Opens the specific controller by instance GUID through the shared DirectInput object
            // in DeviceFinder.
            joystick = new Joystick(DeviceFinder.dinput, device.InstanceGuid);
            // Ties the device's lifetime to the joystick: if the joystick is disposed elsewhere,
            // the device stops its listener as well.
            joystick.Disposing += (s, e) =>
            {
                Dispose();
            };

            foreach (EffectInfo effectInfo in joystick.GetEffects())
                Console.WriteLine("Effect available {0}", effectInfo.Name);

            // Set BufferSize in order to use buffered data.
            joystick.Properties.BufferSize = 128;

            // Acquire the joystick
            joystick.Acquire();

            foreach (var deviceObject in joystick.GetObjects(DeviceObjectTypeFlags.Axis))
            {
                // Gives every axis a symmetric range so the listener can divide by 1000.0 to get
                // -1.0 to 1.0.
                joystick.GetObjectPropertiesById(deviceObject.ObjectId).Range = new InputRange(-1000, 1000);
            }

            // Only created here; the thread does not run until init calls Start.
            inputListenerThread = new Thread(inputListenerWorker);
        }
        // Runs on the listener thread. Each pass reads the full current state, maps it onto the
        // named channels and raises inputReportGenerated.
        void inputListenerWorker()
        {
            // Stops when the joystick has been disposed or when Dispose has cleared listening.
            while (!joystick.IsDisposed&&listening)
            {
                // Sleeps before each read, giving a poll of roughly every 5 ms plus the time the
                // read takes.
                Thread.Sleep(5);
                try
                {
                    // Snapshot taken before any channel is written, so the event can carry both
                    // the old and new values of this pass.
                    var previousState = this.state.Copy();
                    var state = this.joystick.GetCurrentState();
                    // Scales raw values by 1000 to match the range set in the constructor, e.g. X
                    // = 500 becomes 0.5 and X = -1000 becomes -1.0.
                    this.state["AccelerationX"] = state.AccelerationX / 1000.0;
                    this.state["AccelerationY"] = state.AccelerationY / 1000.0;
                    this.state["AccelerationZ"] = state.AccelerationZ / 1000.0;
                    this.state["AngularAccelerationX"] = state.AngularAccelerationX / 1000.0;
                    this.state["AngularAccelerationY"] = state.AngularAccelerationY / 1000.0;
                    this.state["AngularAccelerationZ"] = state.AngularAccelerationZ / 1000.0;
                    this.state["AngularVelocityX"] = state.AngularVelocityX / 1000.0;
                    this.state["AngularVelocityY"] = state.AngularVelocityY / 1000.0;
                    this.state["AngularVelocityZ"] = state.AngularVelocityZ / 1000.0;
                    this.state["ForceX"] = state.ForceX / 1000.0;
                    this.state["ForceY"] = state.ForceY / 1000.0;
                    this.state["ForceZ"] = state.ForceZ / 1000.0;
                    this.state["RotationX"] = state.RotationX / 1000.0;
                    this.state["RotationY"] = state.RotationY / 1000.0;
                    this.state["RotationZ"] = state.RotationZ / 1000.0;
                    this.state["TorqueX"] = state.TorqueX / 1000.0;
                    this.state["TorqueY"] = state.TorqueY / 1000.0;
                    this.state["TorqueZ"] = state.TorqueZ / 1000.0;
                    this.state["VelocityX"] = state.VelocityX / 1000.0;
                    this.state["VelocityY"] = state.VelocityY / 1000.0;
                    this.state["VelocityZ"] = state.VelocityZ / 1000.0;
                    this.state["X"] = state.X / 1000.0;
                    this.state["Y"] = state.Y / 1000.0;
                    this.state["Z"] = state.Z / 1000.0;
                    // Slider values are stored as read, without the 1000 scaling applied to the
                    // axes above.
                    this.state["AccelerationSlider0"] = state.AccelerationSliders[0];
                    this.state["AccelerationSlider1"] = state.AccelerationSliders[1];
                    // SharpDX's Buttons array is zero-based while channel names start at 1, so
                    // Buttons[0] feeds Button1 and Buttons[19] feeds Button20.
                    this.state["Button1"] = state.Buttons[0];
                    this.state["Button2"] = state.Buttons[1];
                    this.state["Button3"] = state.Buttons[2];
                    this.state["Button4"] = state.Buttons[3];
                    this.state["Button5"] = state.Buttons[4];
                    this.state["Button6"] = state.Buttons[5];
                    this.state["Button7"] = state.Buttons[6];
                    this.state["Button8"] = state.Buttons[7];
                    this.state["Button9"] = state.Buttons[8];
                    this.state["Button10"] = state.Buttons[9];
                    this.state["Button11"] = state.Buttons[10];
                    this.state["Button12"] = state.Buttons[11];
                    this.state["Button13"] = state.Buttons[12];
                    this.state["Button14"] = state.Buttons[13];
                    this.state["Button15"] = state.Buttons[14];
                    this.state["Button16"] = state.Buttons[15];
                    this.state["Button17"] = state.Buttons[16];
                    this.state["Button18"] = state.Buttons[17];
                    this.state["Button19"] = state.Buttons[18];
                    this.state["Button20"] = state.Buttons[19];
                    // POV values are in hundredths of a degree clockwise from up, with -1 when
                    // centred. Diagonals set two flags: 4500 sets Up and Right, 9000 sets only
                    // Right, 31500 sets Up and Left, and -1 sets none, since it fails both halves
                    // of the Up test.
                    this.state["Pov0Up"] = state.PointOfViewControllers[0] >= 31500 || (state.PointOfViewControllers[0] <= 4500 && state.PointOfViewControllers[0] >= 0);
                    this.state["Pov0Right"] = (state.PointOfViewControllers[0] >= 4500 && state.PointOfViewControllers[0] <= 13500);
                    this.state["Pov0Down"] = (state.PointOfViewControllers[0] >= 13500 && state.PointOfViewControllers[0] <= 22500);
                    this.state["Pov0Left"] = (state.PointOfViewControllers[0] >= 22500 && state.PointOfViewControllers[0] <= 31500);
                    // Raised once per successful poll, even when no channel changed, and handlers
                    // run on this listener thread.
                    inputReportGenerated?.Invoke(this, new DeviceStateArgs(this.state, previousState));
                }
                catch (Exception ex)
                {
                    
                    // Only an exception carrying this one HResult disposes the device; any other
                    // exception is swallowed and polling resumes after the next sleep.
                    if (ex.HResult== -2147024866)
                    {
                        Dispose();
                    }

                }

            }
        }


        public event EventHandler<DeviceStateArgs> inputReportGenerated;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        // The instance GUID as a string; DeviceFinder compares it with newly enumerated
        // controllers to skip ones already listed.
        public string serial
        {
            get
            {
                return device.InstanceGuid.ToString();
            }
        }

        // Always the Dpad icon, the same one the CustomIcon attribute names.
        public InputMapperIcons.InputMapperIcon.IMIcons icon
        {
            get
            {
                return InputMapperIcons.InputMapperIcon.IMIcons.Dpad;
            }
        }

        public string name
        {
            get
            {
                return device.ProductName;
            }
        }

        // Can run on the listener thread itself, through the error path or the Disposing handler.
        // In that case Abort raises ThreadAbortException in that thread and ends the loop, so the
        // joystick is disposed first; its Disposing handlers take the device off the list. Clearing
        // listening first also stops the loop at its next check, and makes the call from this
        // device's own Disposing handler return at once.
        public void Dispose()
        {
            if (!listening) return;
            listening = false;
            joystick.Dispose();
            inputListenerThread.Abort();
        }

        // Call once after construction: a Thread can be started only once, so a second call throws
        // instead of restarting polling.
        public void init()
        {
            listening = true;
            inputListenerThread.Start();
        }
    }
    /// <summary>
    /// Holds one value per controller input as plain properties, including sliders and POV hats 1
    /// to 3 that the listener above does not fill.
    /// </summary>
    [CustomIcon(IMIcons.Dpad)]
    [CustomName("DirectInput Controller")]
    class DirectInputDeviceState : IDeviceState
    {
        public double TorqueY { get; set; }
        public double TorqueX { get; set; }
        public double TorqueZ { get; set; }
        public double ForceZ { get; set; }
        public double ForceY { get; set; }
        public double ForceX { get; set; }
        public double AccelerationSlider0 { get; set; }
        public double AccelerationSlider1 { get; set; }
        public double AngularAccelerationZ { get; set; }
        public double AngularAccelerationY { get; set; }
        public double AngularAccelerationX { get; set; }
        public double AccelerationZ { get; set; }
        public double AccelerationY { get; set; }
        public double AccelerationX { get; set; }
        public double AngularVelocityZ { get; set; }
        public double AngularVelocityY { get; set; }
        public double AngularVelocityX { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public double RotationY { get; set; }
        public double RotationX { get; set; }
        public double RotationZ { get; set; }
        public bool Pov0Up { get; set; }
        public bool Pov0Down { get; set; }
        public bool Pov0Left { get; set; }
        public bool Pov0Right { get; set; }
        public bool Pov1Up { get; set; }
        public bool Pov1Down { get; set; }
        public bool Pov1Left { get; set; }
        public bool Pov1Right { get; set; }
        public bool Pov2Up { get; set; }
        public bool Pov2Down { get; set; }
        public bool Pov2Left { get; set; }
        public bool Pov2Right { get; set; }
        public bool Pov3Up { get; set; }
        public bool Pov3Down { get; set; }
        public bool Pov3Left { get; set; }
        public bool Pov3Right { get; set; }
        public bool Button1 { get; set; }
        public bool Button2 { get; set; }
        public bool Button3 { get; set; }
        public bool Button4 { get; set; }
        public bool Button5 { get; set; }
        public bool Button6 { get; set; }
        public bool Button7 { get; set; }
        public bool Button8 { get; set; }
        public bool Button9 { get; set; }
        public bool Button10 { get; set; }
        public bool Button11 { get; set; }
        public bool Button12 { get; set; }
        public bool Button13 { get; set; }
        public bool Button14 { get; set; }
        public bool Button15 { get; set; }
        public bool Button16 { get; set; }
        public bool Button17 { get; set; }
        public bool Button18 { get; set; }
        public bool Button19 { get; set; }
        public bool Button20 { get; set; }
        public double VelocityX { get; set; }
        public double VelocityY { get; set; }
        public double VelocityZ { get; set; }
        public double ForceSlider0 { get; set; }
        public double ForceSlider1 { get; set; }

        /// <summary>
        /// MemberwiseClone makes a shallow copy; since every property is a double or a bool, the
        /// clone shares nothing with the original.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
