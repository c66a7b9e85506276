using System.ComponentModel;

namespace IMPluginInterface
{
    /// <summary>
    /// A macro trigger; it raises PropertyChanged for "isTriggered" when that changes
    /// </summary>
    public interface IIMTrigger : INotifyPropertyChanged
    {
        bool isTriggered { get; }
        IIMTrigger CreateNewInstance();
    }

    /// <summary>
    /// A macro command
    /// </summary>
    public interface IIMCommand
    {
        IIMCommand CreateNewInstance();
    }

    /// <summary>
    /// A command that runs on its own
    /// </summary>
    public interface IIMIndependentCommand : IIMCommand
    {
        void Execute();
    }

    /// <summary>
    /// A command that runs with the macro that executes it
    /// </summary>
    public interface IIMMacroCommand : IIMCommand
    {
        void Execute(Macro macro);
    }

    /// <summary>
    /// A trigger or command that refers to one device
    /// </summary>
    public interface IIMDeviceReference
    {
        string deviceID { get; set; }
    }
}
