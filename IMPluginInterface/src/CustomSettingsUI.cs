using IMPluginInterface;

namespace IMPluginInterface
{
    /// <summary>
    /// CustomSettingsUI method class (base class is parked and not used)
    /// </summary>
    public class CustomSettingsUI
    {
        /// <summary>
        /// Only a parameterless constructor. The class adds no members.
        /// </summary>
        public CustomSettingsUI()
        {
        }

    }
}
