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
        public static dynamic SafeChannelLookup(this ChannelStates cs, string channel, object defaultValue = null)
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
        public static ChannelStates Copy(this ChannelStates cs)
        {
            // Null in gives null out.
            if (cs == null)
            {
                return null;
            }
            // The copy constructor copies in the values from the source and shares its
            // customizations. Values are copied by reference, so mutable channel values stay
            // shared with the source.
            return new ChannelStates(cs);
        }
    }
}
