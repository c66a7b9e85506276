/*
 * Holds one snapshot of an Xbox-style controller: button flags, trigger and stick values as
 * doubles, battery information and two rumble strengths. The CustomName attributes give each
 * member the label shown to users, and CustomIcon picks the class's icon. Clone hands back a
 * field-by-field copy, so a snapshot can be kept while the live one keeps changing.
 */
using IMPluginInterface;
using InputMapperIcons;
using System;

namespace XInput
{
    [CustomIcon(InputMapperIcon.IMIcons.XInput)]
    [CustomName("Xbox Controller")]
    public class XInputDeviceState : IGamepadState, IDeviceState, ICloneable, IBatteryState, IRumbleState
    {
        /// <summary>
        /// The four face buttons use position-based names; the labels map them to A, B, X and Y in
        /// that order.
        /// </summary>
        [CustomName("A")]
        public bool FaceButton1 { get; set; }

        [CustomName("B")]
        public bool FaceButton2 { get; set; }

        [CustomName("X")]
        public bool FaceButton3 { get; set; }

        [CustomName("Y")]
        public bool FaceButton4 { get; set; }

        [CustomName("DPad Up")]
        public bool DPadUp { get; set; }

        [CustomName("DPad Down")]
        public bool DPadDown { get; set; }

        [CustomName("DPad Left")]
        public bool DPadLeft { get; set; }

        [CustomName("DPad Right")]
        public bool DPadRight { get; set; }

        /// <summary>
        /// The three system buttons are labelled Back, Start and Xbox, in that order.
        /// </summary>
        [CustomName("Back")]
        public bool SystemButton1 { get; set; }

        [CustomName("Start")]
        public bool SystemButton2 { get; set; }

        [CustomName("Xbox")]
        public bool SystemButton3 { get; set; }

        [CustomName("Left Bumper")]
        public bool LeftBumper { get; set; }

        [CustomName("Right Bumper")]
        public bool RightBumper { get; set; }

        /// <summary>
        /// Triggers are analog values stored as doubles rather than pressed flags.
        /// </summary>
        [CustomName("Left Trigger")]
        public double LeftTrigger { get; set; }

        [CustomName("Right Trigger")]
        public double RightTrigger { get; set; }

        [CustomName("Left Stick")]
        public bool LeftStickClick { get; set; }

        [CustomName("Right Stick")]
        public bool RightStickClick { get; set; }

        [CustomName("Left Stick X")]
        public double LeftStickX { get; set; }

        [CustomName("Left Stick Y")]
        public double LeftStickY { get; set; }

        [CustomName("Right Stick X")]
        public double RightStickX { get; set; }

        [CustomName("Right Stick Y")]
        public double RightStickY { get; set; }
        
        /// <summary>
        /// Battery members carry no CustomName, unlike the inputs and rumble values.
        /// </summary>
        public BatteryState BatteryState { get; set; }
        public double BatteryLevel { get; set; }

        /// <summary>
        /// Rumble strengths belong to the IRumbleState side of the class, next to the input values.
        /// </summary>
        [CustomName("Big Rumble")]
        public double BigRumble { get; set; }
        [CustomName("Small Rumble")]
        public double SmallRumble { get; set; }

        public object Clone()
        {
            // MemberwiseClone copies every property's value into a new object, so changing a bool
            // or double on the clone leaves the original untouched.
            return MemberwiseClone();
        }
    }
}
