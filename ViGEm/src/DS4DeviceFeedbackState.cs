/*
 * Carries a Dualshock 4 rumble state as two strengths and copies itself field by field.
 */
using System.Windows;
using IMPluginInterface;
using InputMapperIcons;

namespace ViGEm
{
    [CustomName("Dualshock 4")]
    [CustomIcon(InputMapperIcon.IMIcons.DS4_ALL_STYLE_GRAPHIC)]
    public class DS4DeviceFeedbackState : IRumbleState
    {
        [CustomName("Big Rumble")]
        public double BigRumble { get; set; }
        [CustomName("Small Rumble")]
        public double SmallRumble { get; set; }

        /// <summary>
        /// A shallow copy is complete here, since both properties are doubles.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
