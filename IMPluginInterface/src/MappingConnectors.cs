namespace IMPluginInterface
{
    /// <summary>
    /// One step of a mapping: converts the value handed on by the step before it
    /// </summary>
    public interface IMappingConnector
    {
        dynamic ConvertValue(dynamic inputValue);
    }

    /// <summary>
    /// A connector that is given the input device's channel states before each conversion
    /// </summary>
    public interface IInputStateAwareMappingConnector : IMappingConnector
    {
        ChannelStates inputState { get; set; }
    }

    /// <summary>
    /// A connector that is given the resulting channel states before each conversion
    /// </summary>
    public interface IResultStateAwareMappingConnector : IMappingConnector
    {
        ChannelStates resultState { get; set; }
    }

    /// <summary>
    /// Something with a configuration that a new instance takes over
    /// </summary>
    public interface IIMConfigurable
    {
        object config { get; set; }
    }
}
