/*
 * Holds one axis's response tuning: a formula string with [x], [D], [C] and [S] placeholders, the
 * deadzone, curve and sensitivity numbers those placeholders take, a deadzone type and an
 * intersecting-axis channel. New instances start from the shared static default formula. Only
 * deadzoneType and intersectingAxis raise PropertyChanged when they change.
 */
using System;
using System.ComponentModel;

namespace IMPluginInterface
{
    public class AxisTuning : INotifyPropertyChanged
    {
        /// <summary>
        /// Read as arithmetic with Pow as a power, the default blends a cubic term and a linear
        /// term of the deadzone-shifted input. With [C]=0, [D]=0 and [S]=1 it reduces to [x]. With
        /// [C]=0.5, [D]=0, [S]=1 and x=0.5 it gives 0.5*0.125 + 0.5*0.5 = 0.3125.
        /// </summary>
        [CustomName("Equasion used for value conversion")]
        [CustomTooltipHelpText("Input must be true for this duration for mapping to occur. 0 = None")]
        public static string defaultConversionOpperation = "([C] * Pow((([x] - [D]) / (1 - [D])) , 3)) + (1 - [C]) * ([x] - [D]) / (1 - [D]) * [S]"; // default axis response curve equasion

        /// <summary>
        /// Copied from the static default when an instance is built, so later changes to
        /// defaultConversionOpperation don't reach existing instances.
        /// </summary>
        public string conversionOpperation { get; set; } = defaultConversionOpperation;


        [CustomName("[D] Deadzone")]
        [CustomTooltipHelpText("Sets the value of the [D] field in the equasion")]
        public double deadzone { get; set; } = 0;


        [CustomName("[C] Curve")]
        [CustomTooltipHelpText("Sets the value of the [C] field in the equasion")]
        public double curve { get; set; } = 0;

        private DeadzoneType _deadzoneType;
        [CustomName("Deadzone Type")]
        [CustomTooltipHelpText("determins how deadzones are computed")]
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        [CustomUISettings("{\"Control\":\"EnumCombo\"}")]
        public DeadzoneType deadzoneType
        {
            get => _deadzoneType;
            set
            { 
                // Equal values return early, so listeners only hear real changes.
                if (value != _deadzoneType) {
                    _deadzoneType = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("deadzoneType"));
                }
            }
        }


        [CustomName("[S] Sensitivity")]
        [CustomTooltipHelpText("Sets the value of the [S] field in the equasion")]
        public double sensitivity { get; set; } = 1;

        private string _intersectingAxis;
        [CustomName("Intersecting Axis")]
        [CustomTooltipHelpText("Certain deadzone types require an intersecting axis if used on the dual axis joystick. If this mapping is for the X axis the intersect would be the Y axis.")]
        [CustomUISettings("{\"Control\":\"ChannelSelector\"}")]
        public string intersectingAxis
        {
            get => _intersectingAxis;
            set
            {
                if (value != _intersectingAxis)
                {
                    _intersectingAxis = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("intersectingAxis"));
                }
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;
    }
}
