/*
 * Reads one XInput controller on its own thread and reports its buttons, sticks, triggers and
 * battery as ChannelStates. It also drives the controller's two motors from BigRumble and
 * SmallRumble. The constructor takes a SharpDX Controller and derives serial and name from its
 * UserIndex. init starts the listener thread, which polls until the controller disconnects and
 * raises inputReportGenerated on every pass with the new state and the one before it; Dispose
 * aborts that thread. Sticks are scaled to about -1..1 with Y turned so up is negative, and
 * triggers to 0..1, the ranges the ViGEm pad's sendInputs scales back.
 */
using System;
using System.ComponentModel;
using System.Threading;
using SharpDX.XInput;
using IMPluginInterface;
using InputMapperIcons;

namespace XInput
{
    // Declares the channels shown for this device. The listener fills most of them and also writes
    // BatteryLevel and BatteryState, which are not declared here.
    [DefineDeviceChannel(typeof(bool), "FaceButton1", "A", InputMapperIcon.IMIcons.GAMEPAD_BUTTON_BLANK)]
    [DefineDeviceChannel(typeof(bool), "FaceButton2", "B", InputMapperIcon.IMIcons.GAMEPAD_BUTTON_BLANK)]
    [DefineDeviceChannel(typeof(bool), "FaceButton3", "X", InputMapperIcon.IMIcons.GAMEPAD_BUTTON_BLANK)]
    [DefineDeviceChannel(typeof(bool), "FaceButton4", "Y", InputMapperIcon.IMIcons.GAMEPAD_BUTTON_BLANK)]
    [DefineDeviceChannel(typeof(bool), "DPadUp", "DPad Up", InputMapperIcon.IMIcons.GAMEPAD_BUTTON_BLANK)]
    [DefineDeviceChannel(typeof(bool), "DPadDown", "DPad Down", InputMapperIcon.IMIcons.GAMEPAD_BUTTON_BLANK)]
    [DefineDeviceChannel(typeof(bool), "DPadLeft", "DPad Left", InputMapperIcon.IMIcons.GAMEPAD_BUTTON_BLANK)]
    [DefineDeviceChannel(typeof(bool), "DPadRight", "DPad Right", InputMapperIcon.IMIcons.GAMEPAD_BUTTON_BLANK)]
    [DefineDeviceChannel(typeof(bool), "SystemButton1", "Back", InputMapperIcon.IMIcons.GAMEPAD_BUTTON_BLANK)]
    [DefineDeviceChannel(typeof(bool), "SystemButton2", "Start", InputMapperIcon.IMIcons.GAMEPAD_BUTTON_BLANK)]
    [DefineDeviceChannel(typeof(bool), "SystemButton3", "Guide", InputMapperIcon.IMIcons.GAMEPAD_BUTTON_BLANK)]
    [DefineDeviceChannel(typeof(bool), "LeftBumper", "Left Shoulder", InputMapperIcon.IMIcons.GAMEPAD_BUTTON_BLANK)]
    [DefineDeviceChannel(typeof(bool), "RightBumper", "Right Shoulder", InputMapperIcon.IMIcons.GAMEPAD_BUTTON_BLANK)]
    [DefineDeviceChannel(typeof(double), "LeftTrigger", "Left Trigger", InputMapperIcon.IMIcons.Z_AXIS)]
    [DefineDeviceChannel(typeof(double), "RightTrigger", "Right Trigger", InputMapperIcon.IMIcons.Z_AXIS)]
    [DefineDeviceChannel(typeof(bool), "LeftStickClick", "Left Stick", InputMapperIcon.IMIcons.GAMEPAD_BUTTON_BLANK)]
    [DefineDeviceChannel(typeof(bool), "RightStickClick", "Right Stick", InputMapperIcon.IMIcons.GAMEPAD_BUTTON_BLANK)]
    [DefineDeviceChannel(typeof(double), "LeftStickX", "Left Stick X", InputMapperIcon.IMIcons.Z_AXIS)]
    [DefineDeviceChannel(typeof(double), "LeftStickY", "Left Stick Y", InputMapperIcon.IMIcons.Z_AXIS)]
    [DefineDeviceChannel(typeof(double), "RightStickX", "Right Stick X", InputMapperIcon.IMIcons.Z_AXIS)]
    [DefineDeviceChannel(typeof(double), "RightStickY", "Right Stick Y", InputMapperIcon.IMIcons.Z_AXIS)]
    [DefineDeviceChannel(typeof(double), "BigRumble", "Big Rumble", InputMapperIcon.IMIcons.LIGHT_BULB)]
    [DefineDeviceChannel(typeof(double), "SmallRumble", "Small Rumble", InputMapperIcon.IMIcons.LIGHT_BULB)]
    [CustomName("360 Controller")]
    [CustomIcon(InputMapperIcon.IMIcons.GAMEPAD)]
    public class XInputDevice : IInputDevice, IInputFeedbackDevice
    {
        // The SharpDX handle polled by the listener thread and used by sendFeedback.
        private Controller controller;
        // Created in the constructor but started only by init. Calling Thread.Start on it a second
        // time throws ThreadStateException, so init must be called once.
        internal Thread inputListenerThread;
        public XInputDeviceState _pdeviceState;
        public XInputDevice(Controller controller)
        {
            this.controller = controller;
            inputListenerThread = new Thread(inputListenerWorker);
            // The number is UserIndex plus one: a controller whose UserIndex casts to 0 gets a
            // serial ending in :01 and the name Player 1.
            this.serial = "64:27:67:63:80:0" + ((int)controller.UserIndex + 1);
            this.name = $"Player {(int)controller.UserIndex+1}";
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs("name"));
            deviceState = new XInputDeviceState();
        }

        /// <summary>
        /// Gets the device state.
        /// </summary>
        public XInputDeviceState deviceState { get; set; }

        /// <summary>
        /// The input report generated.
        /// </summary>
        public event EventHandler<DeviceStateArgs> inputReportGenerated;

        /// <summary>
        /// The serial.
        /// </summary>
        public string serial { get; }

        /// <summary>
        /// The icon.
        /// </summary>
        public InputMapperIcon.IMIcons icon { get { return InputMapperIcon.IMIcons.GAMEPAD; } }

        /// <summary>
        /// The name.
        /// </summary>
        public string name { get; }

        /// <summary>
        /// Initializes the device.
        /// </summary>
        public void init()
        {
            inputListenerThread.Start();
        }

        // True whatever the controller's connection.
        public bool isAlive { get { return true; } }

        // The loop runs only while the controller reports connected. Once it does not, the method
        // returns, the thread ends and no more reports are raised.
        private void inputListenerWorker()
        {
            ChannelStates workingState = new ChannelStates(this); //Create a working state
            ChannelStates prevState = new ChannelStates(this);
            while (controller.IsConnected)
            {
                try
                {
                    // The finished state becomes the previous one and a new object is built, so
                    // this loop never writes again to the pair already handed to handlers.
                    prevState = workingState;
                    workingState = new ChannelStates(this);

                    //Battery State
                    var batteryInfo = controller.GetBatteryInformation(BatteryDeviceType.Gamepad);

                    // Level maps Empty to 0, Low to 0.33, Medium to 0.66, Full to 1, and any other
                    // value to 0.
                    switch (batteryInfo.BatteryLevel)
                    {
                        case BatteryLevel.Empty:
                            workingState["BatteryLevel"] = 0;
                            break;
                        case BatteryLevel.Low:
                            workingState["BatteryLevel"] = 0.33;
                            break;
                        case BatteryLevel.Medium:
                            workingState["BatteryLevel"] = 0.66;
                            break;
                        case BatteryLevel.Full:
                            workingState["BatteryLevel"] = 1;
                            break;
                        default:
                            workingState["BatteryLevel"] = 0;
                            break;
                    }
                    // Alkaline and NiMH types are recorded as Charging and Wired as Wired; any
                    // other type leaves BatteryState unset in the new state.
                    if (batteryInfo.BatteryType == BatteryType.Alkaline || batteryInfo.BatteryType == BatteryType.Nimh)
                    {
                        workingState["BatteryState"] = BatteryState.Charging;
                    }
                    if (batteryInfo.BatteryType == BatteryType.Wired)
                    {
                        workingState["BatteryState"] = BatteryState.Wired;
                    }

                    State controllerState = controller.GetState();
                    // Sticks divide by 32767, so 32767 gives 1.0 and -32768 gives about -1.00003.
                    // Negation happens after the short is promoted to int, so a LeftThumbY of
                    // -32768 becomes 32768 and then about 1.00003 without wrapping, while a fully
                    // raised stick (32767) gives -1.0.
                    workingState["LeftStickX"] = controllerState.Gamepad.LeftThumbX / 32767.0;
                    workingState["LeftStickY"] = -controllerState.Gamepad.LeftThumbY / 32767.0;
                    workingState["RightStickX"] = controllerState.Gamepad.RightThumbX / 32767.0;
                    workingState["RightStickY"] = -controllerState.Gamepad.RightThumbY / 32767.0;
                    workingState["FaceButton1"] = controllerState.Gamepad.Buttons.HasFlag(GamepadButtonFlags.A);
                    workingState["FaceButton2"] = controllerState.Gamepad.Buttons.HasFlag(GamepadButtonFlags.B);
                    workingState["FaceButton3"] = controllerState.Gamepad.Buttons.HasFlag(GamepadButtonFlags.X);
                    workingState["FaceButton4"] = controllerState.Gamepad.Buttons.HasFlag(GamepadButtonFlags.Y);
                    workingState["DPadUp"] = controllerState.Gamepad.Buttons.HasFlag(GamepadButtonFlags.DPadUp);
                    workingState["DPadDown"] = controllerState.Gamepad.Buttons.HasFlag(GamepadButtonFlags.DPadDown);
                    workingState["DPadLeft"] = controllerState.Gamepad.Buttons.HasFlag(GamepadButtonFlags.DPadLeft);
                    workingState["DPadRight"] = controllerState.Gamepad.Buttons.HasFlag(GamepadButtonFlags.DPadRight);
                    // Triggers 0..255 become 0..1: 255 gives 1.0 and 128 about 0.502.
                    workingState["LeftTrigger"] = controllerState.Gamepad.LeftTrigger / 255.0;
                    workingState["RightTrigger"] = controllerState.Gamepad.RightTrigger / 255.0;
                    workingState["LeftBumper"] = controllerState.Gamepad.Buttons.HasFlag(GamepadButtonFlags.LeftShoulder);
                    workingState["RightBumper"] = controllerState.Gamepad.Buttons.HasFlag(GamepadButtonFlags.RightShoulder);
                    workingState["LeftStickClick"] = controllerState.Gamepad.Buttons.HasFlag(GamepadButtonFlags.LeftThumb);
                    workingState["RightStickClick"] = controllerState.Gamepad.Buttons.HasFlag(GamepadButtonFlags.RightThumb);
                    workingState["SystemButton1"] = controllerState.Gamepad.Buttons.HasFlag(GamepadButtonFlags.Back);
                    workingState["SystemButton2"] = controllerState.Gamepad.Buttons.HasFlag(GamepadButtonFlags.Start);

                    // Raised on every pass, even when nothing changed, with the third argument
                    // false.
                    if (inputReportGenerated != null)
                        inputReportGenerated(this, new DeviceStateArgs(workingState, prevState, false));
                }
                catch
                {
                }
                // Any exception in a pass is swallowed and the loop goes on. The 5 ms sleep keeps
                // it to at most about 200 passes a second.
                Thread.Sleep(5);
            }
        }

        // Returns false when the controller is disconnected or SetVibration throws, and true
        // otherwise.
        public bool sendFeedback(ChannelStates state)
        {
            if (controller.IsConnected)
                try
                {
                    Vibration controllerVibrationState = new Vibration();
                    // Rumble values in 0..1 are scaled to the motor range 0..65535; BigRumble
                    // drives the left motor and SmallRumble the right. Math.Round rounds half to
                    // even, so 0.5 gives 32767.5 and then 32768.
                    controllerVibrationState.LeftMotorSpeed = (ushort)Math.Round(state.SafeChannelLookup("BigRumble", 0.0) * ushort.MaxValue);
                    controllerVibrationState.RightMotorSpeed = (ushort)Math.Round(state.SafeChannelLookup("SmallRumble", 0.0) * ushort.MaxValue);
                    controller.SetVibration(controllerVibrationState);
                }
                catch(Exception e)
                {
                    return false;
                }
            else
                return false;
            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void Dispose()
        {
            // Only the listener thread is stopped here.
            inputListenerThread.Abort();
        }
    }
}
