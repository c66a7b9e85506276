using System;
using InputMapperIcons;

namespace IMPluginInterface
{
    /// <summary>
    /// Defines a device channel on a device class
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class DefineDeviceChannel : Attribute, IChannelCustomization
    {
        /// <summary>
        /// Channel name
        /// </summary>
        public string channel { get; set; }

        /// <summary>
        /// Channel display name
        /// </summary>
        public string displayName { get; set; }

        /// <summary>
        /// Channel icon
        /// </summary>
        public InputMapperIcon.IMIcons icon { get; set; }

        /// <summary>
        /// Channel description
        /// </summary>
        public string description { get; set; }

        /// <summary>
        /// Channel type
        /// </summary>
        public Type channelType { get; set; }

        /// <summary>
        /// Device channel definition
        /// </summary>
        /// <param name="channelType">Type of channel</param>
        /// <param name="channel">Channel name</param>
        /// <param name="displayName">Name for display in UI</param>
        /// <param name="icon">Icon to display in UI</param>
        /// <param name="description">Channel description</param>
        public DefineDeviceChannel(Type channelType, string channel, string displayName = "", InputMapperIcon.IMIcons icon = InputMapperIcon.IMIcons.BLANK, string description = "")
        {
            // The channel name becomes the key in ChannelStates and must be unique per class, base
            // classes included. AllowMultiple lets a class declare several channels.
            this.channel = channel;
            this.displayName = displayName;
            this.icon = icon;
            this.description = description;
            this.channelType = channelType;
        }
    }
}
