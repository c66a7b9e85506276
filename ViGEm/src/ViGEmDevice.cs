using Nefarius.ViGEm.Client;

namespace ViGEm
{
    /// <summary>
    /// Base class of the virtual pads: holds the client through which a pad is plugged into the
    /// ViGEm bus.
    /// </summary>
    public abstract class ViGEmDevice
    {
        protected ViGEmClient client { get; } = new ViGEmClient();
    }
}
