/*
 * Presents a virtual Xbox 360 pad as an output device. The attributes declare its channels.
 * sendInputs turns a ChannelStates into one Xbox360Report and sends it through the client
 * inherited from ViGEmDevice. Rumble the pad receives comes back as BigRumble and SmallRumble
 * through FeedbackReceived. The constructor plugs the pad in and Dispose unplugs it. One report
 * object is reused across calls, so callers on several threads have to serialize sendInputs, as
 * the example host does by locking the device.
 */
namespace ViGEm
{
    using InputMapperIcons;
    using IMPluginInterface;
    using Nefarius.ViGEm.Client;
    using Nefarius.ViGEm.Client.Targets;
    using Nefarius.ViGEm.Client.Targets.Xbox360;
    using System;
    using System.ComponentModel;
    using System.Reflection.Emit;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using XInput;
    using IMIcons = InputMapperIcons.InputMapperIcon.IMIcons;

    // Bool channels are buttons and double channels are axes or rumble. sendInputs reads the
    // button and axis names declared here, and X360_FeedbackReceived fills the two rumble ones.
    [CustomName("360 Controller"),
        CustomIcon(IMIcons.xbox),
        DefineDeviceChannel(typeof(Boolean), "FaceButton1", "A", icon: IMIcons.button_normal),
        DefineDeviceChannel(typeof(Boolean), "FaceButton2", "B", icon: IMIcons.button_normal),
        DefineDeviceChannel(typeof(Boolean), "FaceButton3", "X", icon: IMIcons.button_normal),
        DefineDeviceChannel(typeof(Boolean), "FaceButton4", "Y", icon: IMIcons.button_normal),
        DefineDeviceChannel(typeof(Boolean), "DPadUp", "DPad Up", icon: IMIcons.button_normal),
        DefineDeviceChannel(typeof(Boolean), "DPadDown", "DPad Down", icon: IMIcons.button_normal),
        DefineDeviceChannel(typeof(Boolean), "DPadLeft", "DPad Left", icon: IMIcons.button_normal),
        DefineDeviceChannel(typeof(Boolean), "DPadRight", "DPad Right", icon: IMIcons.button_normal),
        DefineDeviceChannel(typeof(Boolean), "LeftStickClick", "Left Stick", icon: IMIcons.button_normal),
        DefineDeviceChannel(typeof(Boolean), "RightStickClick", "Right Stick", icon: IMIcons.button_normal),
        DefineDeviceChannel(typeof(Boolean), "SystemButton1", "Back", icon: IMIcons.button_normal),
        DefineDeviceChannel(typeof(Boolean), "SystemButton2", "Start", icon: IMIcons.button_normal),
        DefineDeviceChannel(typeof(Boolean), "SystemButton3", "Guide", icon: IMIcons.button_normal),
        DefineDeviceChannel(typeof(Boolean), "LeftBumper", "Left Shoulder", icon: IMIcons.button_normal),
        DefineDeviceChannel(typeof(Boolean), "RightBumper", "Right Shoulder", icon: IMIcons.button_normal),

        DefineDeviceChannel(typeof(Double), "LeftTrigger", "Left Trigger", icon: IMIcons.axis),
        DefineDeviceChannel(typeof(Double), "RightTrigger", "Right Trigger", icon: IMIcons.axis),
        DefineDeviceChannel(typeof(Double), "LeftStickX", "Left Stick X", icon: IMIcons.axis),
        DefineDeviceChannel(typeof(Double), "LeftStickY", "Left Stick Y", icon: IMIcons.axis),
        DefineDeviceChannel(typeof(Double), "RightStickX", "Right Stick X", icon: IMIcons.axis),
        DefineDeviceChannel(typeof(Double), "RightStickY", "Right Stick Y", icon: IMIcons.axis),

        DefineDeviceChannel(typeof(Double), "SmallRumble", "Small Rumble", icon: IMIcons.vibration),
        DefineDeviceChannel(typeof(Double), "BigRumble", "Big Rumble", icon: IMIcons.vibration)
        ]
    public class xbox360Device : ViGEmDevice, IOutputDevice
    {
        // Created and connected in the constructor; every report and rumble event goes through it.
        private Xbox360Controller _x360;
        private IDeviceState state;
        public InputMapperIcons.InputMapperIcon.IMIcons icon => IMIcons.xbox;

        public double RumbleBig { get; set; }
        public double RumbleSmall { get; set; }
        public double RumbleAux1 { get; set; }
        public double RumbleAux2 { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        // Reused by every sendInputs call, which sets all six axes and all fifteen buttons anew,
        // so nothing from an earlier call survives.
        private Xbox360Report x360Report = new Xbox360Report();



        // The pad is connected here, so it is on the bus as soon as the object exists.
        public xbox360Device() : base ()
        {
            _x360 = new Xbox360Controller(client);

            _x360.Connect();
            
            _x360.FeedbackReceived += X360_FeedbackReceived;
        }

        // Reused for every rumble event; the same object is handed out as both state and previous
        // state.
        ChannelStates feedbackState = new ChannelStates();

        private void X360_FeedbackReceived(object sender, Xbox360FeedbackReceivedEventArgs e)
        {
            if (feedbackState == null)
            {
                return;
                
            }

            // Each motor byte is scaled to 0..1: 255 gives 1.0 and 128 gives about 0.502. The lock
            // keeps two events from writing the shared state at once. Handlers run inside it, so
            // they see both values of one event.
            lock (feedbackState)
            {
                feedbackState["BigRumble"] = e.LargeMotor / 255.0;
                feedbackState["SmallRumble"] = e.SmallMotor / 255.0;
                FeedbackReceived?.Invoke(this, new DeviceStateArgs(feedbackState, feedbackState));
            }

        }

        public event EventHandler<DeviceStateArgs> FeedbackReceived;

        // Any exception from Disconnect is swallowed, so Dispose does not throw from it.
        public void Dispose()
        {
            try
            {

                _x360.Disconnect();
            }
            catch
            {

            }
        }

        // Returns false for a null state or when SendReport throws, and true once the report is
        // sent. Each channel is read with SafeChannelLookup, with the fallback value given beside
        // it.
        public bool sendInputs(ChannelStates state)
        {
            if (state == null)
            {
                return false;
            }




            // Stick values are expected in -1..1 and scaled to the short range. Y is negated, so
            // -1.0, which is how the XInput plug-in reports a fully raised stick, becomes 32767.
            // Convert.ToInt16 rounds half to even, so 0.5 gives 16383.5 and then 16384. A result
            // beyond the short range throws OverflowException, which happens outside the try
            // below.
            x360Report.SetAxis(Xbox360Axes.LeftThumbX, (short)Convert.ToInt16(state.SafeChannelLookup("LeftStickX", 0.0) * 32767));
            x360Report.SetAxis(Xbox360Axes.LeftThumbY, (short)Convert.ToInt16(state.SafeChannelLookup("LeftStickY", 0.0) * -32767));
            x360Report.SetAxis(Xbox360Axes.RightThumbX, (short)Convert.ToInt16(state.SafeChannelLookup("RightStickX", 0.0) * 32767));
            x360Report.SetAxis(Xbox360Axes.RightThumbY, (short)Convert.ToInt16(state.SafeChannelLookup("RightStickY", 0.0) * -32767));

            // Triggers are expected in 0..1 and scaled to 0..255, so 0.5 gives 127.5, rounded to
            // even 128.
            x360Report.SetAxis(Xbox360Axes.LeftTrigger, (short)Convert.ToInt16(state.SafeChannelLookup("LeftTrigger", 0.0) * 255.0));
            x360Report.SetAxis(Xbox360Axes.RightTrigger, (short)Convert.ToInt16(state.SafeChannelLookup("RightTrigger", 0.0) * 255.0));


            // A false lookup clears the button's bit in the reused report.
            x360Report.SetButtonState(Xbox360Buttons.A, (bool)state.SafeChannelLookup("FaceButton1", false));
            x360Report.SetButtonState(Xbox360Buttons.B, (bool)state.SafeChannelLookup("FaceButton2", false));
            x360Report.SetButtonState(Xbox360Buttons.X, (bool)state.SafeChannelLookup("FaceButton3", false));
            x360Report.SetButtonState(Xbox360Buttons.Y, (bool)state.SafeChannelLookup("FaceButton4", false));

            x360Report.SetButtonState(Xbox360Buttons.LeftThumb, (bool)state.SafeChannelLookup("LeftStickClick", false));
            x360Report.SetButtonState(Xbox360Buttons.RightThumb, (bool)state.SafeChannelLookup("RightStickClick", false));

            x360Report.SetButtonState(Xbox360Buttons.LeftShoulder, (bool)state.SafeChannelLookup("LeftBumper", false));
            x360Report.SetButtonState(Xbox360Buttons.RightShoulder, (bool)state.SafeChannelLookup("RightBumper", false));

            x360Report.SetButtonState(Xbox360Buttons.Back, (bool)state.SafeChannelLookup("SystemButton1", false));
            x360Report.SetButtonState(Xbox360Buttons.Start, (bool)state.SafeChannelLookup("SystemButton2", false));
            x360Report.SetButtonState(Xbox360Buttons.Guide, (bool)state.SafeChannelLookup("SystemButton3", false));


            x360Report.SetButtonState(Xbox360Buttons.Up, (bool)state.SafeChannelLookup("DPadUp", false));
            x360Report.SetButtonState(Xbox360Buttons.Down, (bool)state.SafeChannelLookup("DPadDown", false));
            x360Report.SetButtonState(Xbox360Buttons.Left, (bool)state.SafeChannelLookup("DPadLeft", false));
            x360Report.SetButtonState(Xbox360Buttons.Right, (bool)state.SafeChannelLookup("DPadRight", false));

            try
            {

                _x360.SendReport(x360Report);
                return true;
            }
            catch (Exception e)
            {
                //devices must be able to just drop off and go again.
                return false;
            }
        }

        // Returns a fresh XInputDeviceState from the XInput plug-in on each call.
        public IDeviceState getDefaultDeviceState()
        {
            return new XInputDeviceState();
        }
    }
}
