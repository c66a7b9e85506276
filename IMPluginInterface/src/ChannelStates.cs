using System.Linq;
using System.Collections.Generic;
using System;
using IMPluginInterface;

namespace IMPluginInterface
{
    /// <summary>
    /// ChannelStates class.  Capable of setting device channel states and generating a device state
    /// </summary>
    /// it is derived from a generic dictionary
    public class ChannelStates : Dictionary<string, object>
    {
        /// <summary>
        /// dictionary of channel customization information
        /// </summary>
        Dictionary<string, ChannelCustomizationInfo> _channelCustomizations = new Dictionary<string, ChannelCustomizationInfo>();
        /// <summary>
        /// Returns the stored dictionary itself, not a copy. It may be shared with other instances
        /// and with the per-type cache, so edits show up in all of them.
        /// </summary>
        public Dictionary<string, ChannelCustomizationInfo> channelCustomizations
        {
            get { return _channelCustomizations; }
        }

        // Copy ctor (for critical sections)
        public ChannelStates(ChannelStates cs) : base(cs)
        {
            // base(cs) copies the channel values, but the customization dictionary is shared by
            // reference.
            _channelCustomizations = cs.channelCustomizations;
        }

        //assigns the channel states based on a type let's say
        public ChannelStates(Type deviceType)
        {
            //check static cache
            if (typeDefinedCache.ContainsKey(deviceType))
            {
                // On a cache hit the instance shares the cached customizations and starts with
                // each channel at its type's default value.
                _channelCustomizations = typeDefinedCache[deviceType];
                SetDefaultStates();
                return;
            }

            //get channel customization attributes
            var channelDefinitions = deviceType.GetCustomAttributes(typeof(DefineDeviceChannel), true).Cast<DefineDeviceChannel>();

            if (channelDefinitions == null)
            {
                throw new Exception(string.Format("Attempted to generate channel definitions from {0} but no channels were defined.", deviceType));
            }

            //set the channel states
            _channelCustomizations = BuildChannelCustomizations(channelDefinitions);
            SetDefaultStates();

            //add to static
            typeDefinedCache[deviceType] = _channelCustomizations;
        }

        //take customization info from channel definitions
        public ChannelStates(IEnumerable<IMPluginInterface.DefineDeviceChannel> channelDefinitions)
        {
            // This constructor neither reads nor fills the per-type cache.
            _channelCustomizations = BuildChannelCustomizations(channelDefinitions);
            SetDefaultStates();
        }

        //take customization info from a device object
        public ChannelStates(object deviceObject)
        {
            // Throws on a null deviceObject. The cache is keyed by runtime type, so a derived
            // class gets its own entry, built from its own and its inherited attributes.
            var deviceObjectType = deviceObject.GetType();

            // Shares cache entries with the Type constructor, so either constructor reuses what
            // the other built for the same type.
            if (typeDefinedCache.ContainsKey(deviceObjectType))
            {
                _channelCustomizations = typeDefinedCache[deviceObjectType];
                SetDefaultStates();
                return;
            }
            //get channel customization attributes
            var channelDefinitions = deviceObjectType.GetCustomAttributes(typeof(DefineDeviceChannel), true).Cast<DefineDeviceChannel>();

            if (channelDefinitions == null)
            {
                throw new Exception(string.Format("Attempted to generate channel definitions from {0} but no channels were defined.", deviceObject.ToString()));
            }

            //set the channel states
            _channelCustomizations = BuildChannelCustomizations(channelDefinitions);
            SetDefaultStates();

            //add to static
            typeDefinedCache[deviceObjectType] = _channelCustomizations;

        }

        //a default instance
        public ChannelStates()
        {

        }

        //iterates through channel definitions and builds their customization info
        //returns the customization dictionary
        Dictionary<string, ChannelCustomizationInfo> BuildChannelCustomizations(IEnumerable<DefineDeviceChannel> channelDefinitions)
        {
            //prepare for customizations
            var customizations = new Dictionary<string, ChannelCustomizationInfo>();

            //add each channel's customization
            foreach (var channelDefinition in channelDefinitions)
            {
                // Keyed by the channel name. Two definitions with the same name, including ones
                // inherited from a base class, make Add throw ArgumentException.
                customizations.Add(channelDefinition.channel, new ChannelCustomizationInfo(
                    channelDefinition.channelType,
                    channelDefinition.displayName,
                    channelDefinition.icon,
                    channelDefinition.description)
                );
            }

            //return customizations
            return customizations;
        }

        //sets each customized channel to the default value of its type: false, 0.0, or null
        void SetDefaultStates()
        {
            foreach (var channel in _channelCustomizations)
            {
                this[channel.Key] = channel.Value.channelType.IsValueType ? Activator.CreateInstance(channel.Value.channelType) : null;
            }
        }

        /// <summary>
        /// Filled lazily by the Type and object constructors and never cleared. Every later
        /// instance for a type shares the first dictionary built for it.
        /// </summary>
        static Dictionary<Type, Dictionary<string, ChannelCustomizationInfo>> typeDefinedCache = new Dictionary<Type, Dictionary<string, ChannelCustomizationInfo>>();

    }

    /// <summary>
    /// Channel customization information, e.g., display name, description etc.
    /// </summary>
    public class ChannelCustomizationInfo : IChannelCustomization
    {
        /// <summary>
        /// Channel display name
        /// </summary>
        public string displayName { get; set; }

        /// <summary>
        /// Channel icon.  Defaults to IMIcons.Controller
        /// </summary>
        public InputMapperIcons.InputMapperIcon.IMIcons icon { get; set; }

        /// <summary>
        /// Channel description
        /// </summary>
        public string description { get; set; }

        /// <summary>
        /// Channel type
        /// </summary>
        public Type channelType { get; set; }

        /// <summary>
        /// Channel customization info
        /// </summary>
        /// <param name="channelType">Type of channel</param>
        /// <param name="displayName">Name for display in UI</param>
        /// <param name="icon">Icon to display in UI</param>
        /// <param name="description">Channel description</param>
        public ChannelCustomizationInfo(Type channelType, string displayName = "", InputMapperIcons.InputMapperIcon.IMIcons icon = InputMapperIcons.InputMapperIcon.IMIcons.Controller, string description = "")
        {
            // The icon defaults to Controller here. BuildChannelCustomizations always passes the
            // attribute's icon through, so channels declared without an icon end up BLANK.
            this.displayName = displayName;
            this.icon = icon;
            this.description = description;
            this.channelType = channelType;
        }
    }

}
