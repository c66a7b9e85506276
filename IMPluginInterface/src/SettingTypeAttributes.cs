using System;

namespace IMPluginInterface
{
    /// <summary>
    /// Marks the property whose value identifies an item when saved settings are merged
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class JsonMergeKey : Attribute
    {
    }

    public enum DeadzoneType
    {
    }

    public enum ChannelDataDirection
    {
    }

    public enum SettingSubGroupDisplayStyle
    {
    }
}
