using System;
using System.ComponentModel;
using InputMapperIcons;

namespace IMPluginInterface
{
    /// <summary>
    /// Display information of one device channel
    /// </summary>
    public interface IChannelCustomization
    {
        string displayName { get; set; }
        InputMapperIcon.IMIcons icon { get; set; }
        string description { get; set; }
        Type channelType { get; set; }
    }

    /// <summary>
    /// A device state: one public property per channel, read and written by name through
    /// ExtensionMethods
    /// </summary>
    public interface IDeviceState : ICloneable
    {
    }

    public interface IGamepadState : IDeviceState
    {
    }

    public interface IBatteryState : IDeviceState
    {
    }

    public interface IRumbleState : IDeviceState
    {
    }

    public enum BatteryState
    {
        Charging,
        Wired
    }

    /// <summary>
    /// Carries a device's channel states, and the states before them, to whoever handles a report
    /// </summary>
    public class DeviceStateArgs : EventArgs
    {
        public ChannelStates state { get; }
        public ChannelStates previousState { get; }

        /// <summary>
        /// The third argument that some plug-ins pass (false); nothing in the library reads it.
        /// </summary>
        public bool flag { get; }

        public DeviceStateArgs(ChannelStates state, ChannelStates previousState, bool flag = true)
        {
            this.state = state;
            this.previousState = previousState;
            this.flag = flag;
        }
    }

    /// <summary>
    /// A device that an input plug-in lists; it reports its channel states once init is called
    /// </summary>
    public interface IInputDevice : INotifyPropertyChanged, IDisposable
    {
        string serial { get; }
        string name { get; }
        InputMapperIcon.IMIcons icon { get; }
        void init();
        event EventHandler<DeviceStateArgs> inputReportGenerated;
    }

    /// <summary>
    /// An input device that takes feedback such as rumble
    /// </summary>
    public interface IInputFeedbackDevice
    {
        bool sendFeedback(ChannelStates state);
    }

    /// <summary>
    /// Lists a plug-in's input devices and keeps the list in step with what is attached
    /// </summary>
    public interface IInputDeviceEnumerator : IDisposable
    {
        AsyncObservableCollection<IInputDevice> devices { get; }
        void init();
    }

    /// <summary>
    /// A device that the host drives with channel states and that may send feedback back
    /// </summary>
    public interface IOutputDevice : INotifyPropertyChanged, IDisposable
    {
        bool sendInputs(ChannelStates state);
        event EventHandler<DeviceStateArgs> FeedbackReceived;
        IDeviceState getDefaultDeviceState();
    }
}
