/*
 * Each test double does the least its interface needs and leaves a trace a test can check:
 * AddConnector adds its config, StateConnector records what it saw in the result state,
 * TestTrigger raises PropertyChanged on each set, and the commands count their runs or keep their
 * macro.
 */
using System.ComponentModel;
using System.Threading;
using IMPluginInterface;
using Newtonsoft.Json;
using static InputMapperIcons.InputMapperIcon;

// Types that the host's plug-ins would hand in to the library, as the tests need them.
[DefineDeviceChannel(typeof(bool), "A", "Button A", IMIcons.Button)]
[DefineDeviceChannel(typeof(double), "X")]
public class TestDevice { }

public class TestState : IDeviceState
{
    public double X { get; set; }
    public bool A { get; set; }
    public object Clone() { return MemberwiseClone(); }
}

public class AddConnector : IMappingConnector, IIMConfigurable
{
    public object config { get; set; }
    /// <summary>
    /// config must hold a boxed double, or the cast fails; with config 1.0, an input of 0.5 gives
    /// 1.5.
    /// </summary>
    public dynamic ConvertValue(dynamic inputValue) { return inputValue + (double)config; }
}

public class StateConnector : IInputStateAwareMappingConnector, IResultStateAwareMappingConnector
{
    public ChannelStates inputState { get; set; }
    public ChannelStates resultState { get; set; }
    public dynamic ConvertValue(dynamic inputValue)
    {
        resultState["seen"] = inputValue;
        // Both inputState and resultState must be set before the call, since it reads factor k
        // from one and writes seen to the other.
        return inputValue * (double)inputState["k"];
    }
}

public class TestTrigger : IIMTrigger
{
    bool triggered;
    public bool isTriggered
    {
        get { return triggered; }
        // PropertyChanged is raised on every set, even when the value stays the same.
        set { triggered = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("isTriggered")); }
    }
    public event PropertyChangedEventHandler PropertyChanged;
    public virtual IIMTrigger CreateNewInstance() { return new TestTrigger(); }
}

public class DeviceTrigger : TestTrigger, IIMDeviceReference
{
    public string deviceID { get; set; }
    public override IIMTrigger CreateNewInstance() { return new DeviceTrigger(); }
}

public class CountCommand : IIMIndependentCommand
{
    public int runs;
    /// <summary>
    /// Interlocked keeps the count right when runs happen on other threads.
    /// </summary>
    public void Execute() { Interlocked.Increment(ref runs); }
    public IIMCommand CreateNewInstance() { return new CountCommand(); }
}

public class MacroCommand : IIMMacroCommand
{
    /// <summary>
    /// JsonIgnore leaves this reference to the macro out of the serialized command.
    /// </summary>
    [JsonIgnore]
    public Macro ranWith;
    public void Execute(Macro macro) { ranWith = macro; }
    public IIMCommand CreateNewInstance() { return new MacroCommand(); }
}
