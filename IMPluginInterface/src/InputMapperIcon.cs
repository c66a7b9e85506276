namespace InputMapperIcons
{
    /// <summary>
    /// Names the icons that the UI shows for devices, channels, settings and macros. Only the
    /// names are held here; the art belongs to the host program.
    /// </summary>
    public class InputMapperIcon
    {
        public enum IMIcons
        {
            Undefined,
            BLANK,
            EMPTY,
            Controller,
            Button,
            Dpad,
            Unknown,
            AnalogStick,
            Gamepad,
            DS4_ALL_STYLE_GRAPHIC,
            xbox,
            button_normal,
            axis,
            vibration,
            GAMEPAD_BUTTON_BLANK,
            Z_AXIS,
            LIGHT_BULB,
            GAMEPAD,
            XInput
        }
    }
}
