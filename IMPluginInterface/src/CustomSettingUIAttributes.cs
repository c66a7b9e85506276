using InputMapperIcons;
using Newtonsoft.Json;
using System;

namespace IMPluginInterface
{
    /// <summary>
    /// Custom name attribute
    /// </summary>
    public class CustomName : Attribute
    {
        /// <summary>
        /// These single-argument attributes are read by ExtensionMethods.GetPropertyAttributes and
        /// GetTypeAttributes. Those helpers match the class name with or without an "Attribute"
        /// suffix and return the constructor argument.
        /// </summary>
        public readonly string customName;
        public CustomName(string customName)
        {
            this.customName = customName;
        }
    }

    /// <summary>
    /// Custom description attribute
    /// </summary>
    public class CustomDescription : Attribute
    {
        public readonly string customDescription;
        public CustomDescription(string customDescription)
        {
            this.customDescription = customDescription;
        }
    }

    /// <summary>
    /// Custom tool tip help text attribute
    /// </summary>
    public class CustomTooltipHelpText : Attribute
    {
        public readonly string customTooltipHelpText;
        public CustomTooltipHelpText(string customTooltipHelpText)
        {
            this.customTooltipHelpText = customTooltipHelpText;
        }
    }

    /// <summary>
    /// Specify that a particular setting should be ignored in devices settings UI
    /// </summary>
    public class SettingUIIgnore : Attribute
    {
        public readonly bool settingUIIgnore;
        /// <summary>
        /// The default is true, so a bare [SettingUIIgnore] marks a setting as ignored. The default
        /// is still stored as the single constructor argument.
        /// </summary>
        public SettingUIIgnore(bool settingUIIgnore = true)
        {
            this.settingUIIgnore = settingUIIgnore;
        }
    }

    /// <summary>
    /// Custom icon attribute
    /// </summary>
    public class CustomIcon : Attribute
    {
        public readonly InputMapperIcon.IMIcons customIcon;
        public CustomIcon(InputMapperIcon.IMIcons customIcon)
        {
            this.customIcon = customIcon;
        }
    }

    /// <summary>
    /// Custom catagory attribute
    /// </summary>
    public class CustomCatagory : Attribute
    {
        public readonly string customCatagory;
        public readonly InputMapperIcon.IMIcons customCatagoryIcon;
        /// <summary>
        /// There are two constructor parameters, and omitted optional arguments are still stored.
        /// GetPropertyAttributes therefore returns the argument list rather than a single value,
        /// and GetTypeAttributes returns null.
        /// </summary>
        public CustomCatagory(string customCatagory, InputMapperIcon.IMIcons customCatagoryIcon = InputMapperIcon.IMIcons.BLANK)
        {
            this.customCatagory = customCatagory;
            this.customCatagoryIcon = customCatagoryIcon;
        }
    }

    /// <summary>
    /// Carries a ChannelDataDirection as its single constructor argument.
    /// </summary>
    public class CustomDataDirection : Attribute
    {
        public readonly ChannelDataDirection customDataDirection;
        public CustomDataDirection(ChannelDataDirection customDataDirection)
        {
            this.customDataDirection = customDataDirection;
        }
    }

    /* Example:
       [CustomUISettings(@"{ 
                            'modbusPOIIdBase': { 
                                'prefix': '(', 
                                'suffix': ')' 
                                }
                            }")]
    */
    //attibute lets one specify UI settings for this setting
    //these are mostly control how the UI is displayed and include:
    //prefixUIString -> (ie. may want to put brackets around value in UI
    //suffixUIString -> .
    //valueRangeStart
    //valueRangeEnd
    //sliderMarkers
    //numberOfIncrements
    public class CustomUISettings : Attribute
    {
        public readonly string customUISettings;
        public CustomUISettings(string customUISettings)
        {
            this.customUISettings = customUISettings;
        }

        public object customUISettingsObj
        {
            get
            {
                // Parsed again on every read, so malformed JSON throws here rather than when the
                // attribute is built. A JSON object comes back as a Newtonsoft JObject, and
                // single-quoted strings, as in the example, are accepted.
                return JsonConvert.DeserializeObject<object>(customUISettings);
            }
        }
    }
}
