/*
 * Attribute that holds a display label and an icon resource path for each control of a
 * console-style controller. Every field is preset to a generic label and the same placeholder
 * icon, so a device class sets only the fields it wants to change.
 */
using System;
using IMPluginInterface;

/* Targeted for console controllers*/

namespace IMPluginInterface
{
    /// <summary>
    /// Control Customization class
    /// </summary>
    public class ControlCustomization : System.Attribute
    {
        /// <summary>
        /// As public fields on an attribute, each can be set as a named argument where the
        /// attribute is applied, and only constant strings are allowed there. With no
        /// AttributeUsage given, the attribute can go on any target, once per target, and it is
        /// inherited.
        /// </summary>
        public string FaceButton1_name = "Face Button 1";
        /// <summary>
        /// Icon values are WPF pack URIs that name a resource inside another assembly. Every icon
        /// field defaults to that one placeholder resource.
        /// </summary>
        public string FaceButton1_icon = @"pack://application:,,,/DriverInterface;component/ControlIcons/Missing.ico";
        public string FaceButton2_name = "Face Button 2";
        public string FaceButton2_icon = @"pack://application:,,,/DriverInterface;component/ControlIcons/Missing.ico";
        public string FaceButton3_name = "Face Button 3";
        public string FaceButton3_icon = @"pack://application:,,,/DriverInterface;component/ControlIcons/Missing.ico";
        public string FaceButton4_name = "Face Button 4";
        public string FaceButton4_icon = @"pack://application:,,,/DriverInterface;component/ControlIcons/Missing.ico";
        /// <summary>
        /// Bumpers and triggers follow the face-button pattern: a _name field paired with an _icon
        /// field of the same prefix.
        /// </summary>
        public string LB_name = "Left Bumper";
        public string LB_icon = @"pack://application:,,,/DriverInterface;component/ControlIcons/Missing.ico";
        public string RB_name = "Right Bumper";
        public string RB_icon = @"pack://application:,,,/DriverInterface;component/ControlIcons/Missing.ico";
        public string LT_name = "Left Trigger";
        public string LT_icon = @"pack://application:,,,/DriverInterface;component/ControlIcons/Missing.ico";
        public string RT_name = "Right Trigger";
        public string RT_icon = @"pack://application:,,,/DriverInterface;component/ControlIcons/Missing.ico";

        /// <summary>
        /// Each dpad direction carries its own name and icon. Unlike the sticks, these are not
        /// split into signed halves.
        /// </summary>
        public string DpadUp_name = "DPad Up";
        public string DpadUp_icon = @"pack://application:,,,/DriverInterface;component/ControlIcons/Missing.ico";
        public string DpadDown_name = "DPad Down";
        public string DpadDown_icon = @"pack://application:,,,/DriverInterface;component/ControlIcons/Missing.ico";
        public string DpadLeft_name = "DPad Left";
        public string DpadLeft_icon = @"pack://application:,,,/DriverInterface;component/ControlIcons/Missing.ico";
        public string DpadRight_name = "DPad Right";
        public string DpadRight_icon = @"pack://application:,,,/DriverInterface;component/ControlIcons/Missing.ico";

        /// <summary>
        /// System and home buttons use the same name and icon pairing as the other digital inputs.
        /// </summary>
        public string SystemButton1_name = "System Button 1";
        public string SystemButton1_icon = @"pack://application:,,,/DriverInterface;component/ControlIcons/Missing.ico";
        public string SystemButton2_name = "System Button 2";
        public string SystemButton2_icon = @"pack://application:,,,/DriverInterface;component/ControlIcons/Missing.ico";
        public string HomeButton_name = "Home Button";
        public string HomeButton_icon = @"pack://application:,,,/DriverInterface;component/ControlIcons/Missing.ico";

        /// <summary>
        /// Each stick axis is split into two directional fields. By the default labels, the
        /// p-suffixed X field is Right and the n-suffixed one is Left, while for Y the p field is
        /// Down and n is Up, so positive Y runs downward.
        /// </summary>
        public string LXp_name = "Left Stick Right";
        public string LXp_icon = @"pack://application:,,,/DriverInterface;component/ControlIcons/Missing.ico";
        public string LXn_name = "Left Stick Left";
        public string LXn_icon = @"pack://application:,,,/DriverInterface;component/ControlIcons/Missing.ico";
        public string LYp_name = "Left Stick Down";
        public string LYp_icon = @"pack://application:,,,/DriverInterface;component/ControlIcons/Missing.ico";
        public string LYn_name = "Left Stick Up";
        public string LYn_icon = @"pack://application:,,,/DriverInterface;component/ControlIcons/Missing.ico";
        /// <summary>
        /// The stick click has its own name and icon pair, separate from the four directional ones.
        /// </summary>
        public string LS_name = "Left Stick Click";
        public string LS_icon = @"pack://application:,,,/DriverInterface;component/ControlIcons/Missing.ico";

        /// <summary>
        /// The right stick uses the same direction labels per suffix as the left stick.
        /// </summary>
        public string RXp_name = "Right Stick Right";
        public string RXp_icon = @"pack://application:,,,/DriverInterface;component/ControlIcons/Missing.ico";
        public string RXn_name = "Right Stick Left";
        public string RXn_icon = @"pack://application:,,,/DriverInterface;component/ControlIcons/Missing.ico";
        public string RYp_name = "Right Stick Down";
        public string RYp_icon = @"pack://application:,,,/DriverInterface;component/ControlIcons/Missing.ico";
        public string RYn_name = "Right Stick Up";
        public string RYn_icon = @"pack://application:,,,/DriverInterface;component/ControlIcons/Missing.ico";
        public string RS_name = "Right Stick Click";
        public string RS_icon = @"pack://application:,,,/DriverInterface;component/ControlIcons/Missing.ico";

        /// <summary>
        /// Motion sensor labels are split into a negative and a positive half for each axis. Unlike
        /// the other controls, their names and icons are declared in separate blocks rather than
        /// interleaved.
        /// </summary>
        public string AccelerometerXn_name = "Accelerometer X Negitive";
        public string AccelerometerXp_name = "Accelerometer X Positive";
        public string AccelerometerYn_name = "Accelerometer Y Negitive";
        public string AccelerometerYp_name = "Accelerometer Y Positive";
        public string AccelerometerZn_name = "Accelerometer Z Negitive";
        public string AccelerometerZp_name = "Accelerometer Z Positive";

        public string GyroXn_name = "Gyro X Negitive";
        public string GyroXp_name = "Gyro X Positive";
        public string GyroYn_name = "Gyro Y Negitive";
        public string GyroYp_name = "Gyro Y Positive";
        public string GyroZn_name = "Gyro Z Negitive";
        public string GyroZp_name = "Gyro Z Positive";

        /// <summary>
        /// Accelerometer icons, all preset to the shared placeholder. Each field suffix matches an
        /// accelerometer name field above.
        /// </summary>
        public string AccelerometerXn_icon = @"pack://application:,,,/DriverInterface;component/ControlIcons/Missing.ico";
        public string AccelerometerXp_icon = @"pack://application:,,,/DriverInterface;component/ControlIcons/Missing.ico";
        public string AccelerometerYn_icon = @"pack://application:,,,/DriverInterface;component/ControlIcons/Missing.ico";
        public string AccelerometerYp_icon = @"pack://application:,,,/DriverInterface;component/ControlIcons/Missing.ico";
        public string AccelerometerZn_icon = @"pack://application:,,,/DriverInterface;component/ControlIcons/Missing.ico";
        public string AccelerometerZp_icon = @"pack://application:,,,/DriverInterface;component/ControlIcons/Missing.ico";

        /// <summary>
        /// Gyro icons, each matching a gyro name field by suffix.
        /// </summary>
        public string GyroXn_icon = @"pack://application:,,,/DriverInterface;component/ControlIcons/Missing.ico";
        public string GyroXp_icon = @"pack://application:,,,/DriverInterface;component/ControlIcons/Missing.ico";
        public string GyroYn_icon = @"pack://application:,,,/DriverInterface;component/ControlIcons/Missing.ico";
        public string GyroYp_icon = @"pack://application:,,,/DriverInterface;component/ControlIcons/Missing.ico";
        public string GyroZn_icon = @"pack://application:,,,/DriverInterface;component/ControlIcons/Missing.ico";
        public string GyroZp_icon = @"pack://application:,,,/DriverInterface;component/ControlIcons/Missing.ico";

    }

}
