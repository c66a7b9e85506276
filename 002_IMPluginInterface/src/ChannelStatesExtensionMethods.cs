using System.Linq;
using IMPluginInterface;
using InputMapperIcons;

namespace IMPluginInterface
{
    /// <summary>
    /// Class of ChannleState extension methods
    /// </summary>
    public static class ChannelStatesExtensionMethods
    {
        //lookup definition and return null if not defined
        public static object SafeChannelLookup(this ChannelStates cs, string channel, object defaultValue = null)
        {
            object result;
            // A null channel makes TryGetValue throw rather than return defaultValue.
            if (cs.TryGetValue(channel, out result))
            {
                return result;
            }
            else
            {
                return defaultValue;
            }
        }

        //copy the channelstates
            // Probably not the most efficient way to do this,
            // but copies are only supposed to be made on program initialization
        public static object Copy(this ChannelStates cs)
        {
            // Null in gives null out. The result is typed object, so callers must cast it back to
            // ChannelStates.
            if (cs == null)
            {
                return null;
            }
            var newDict = new ChannelStates(cs.channelCustomizations);

            //copy in values from source
            foreach (var key in cs.ToList())
            {
                // Values are copied by reference, so mutable channel values stay shared with the
                // source. ToList takes a snapshot of the entries before copying.
                newDict[key.Key] = key.Value;
            }

            return newDict;
        }
    }
}
