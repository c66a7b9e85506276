/*
 * Checks ChannelStates, the map from channel name to value, built from a type's
 * DefineDeviceChannel attributes or from a list of them, copied, and read with fallbacks; it also
 * reads and writes IDeviceState channels through the properties that carry their names.
 */
using System;
using System.Collections.Generic;
using IMPluginInterface;
using Xunit;
using static InputMapperIcons.InputMapperIcon;

public class ChannelStatesTests
{
    [Fact]
    public void ChannelStatesComeFromDefineDeviceChannelAttributesOnceForEachType()
    {
        var byType = new ChannelStates(typeof(TestDevice));
        var byObject = new ChannelStates(new TestDevice());
        // Assert.Same shows that the customizations built from a type are cached and shared by
        // every ChannelStates of that type, whether it was given the type or an instance.
        Assert.Same(byType.channelCustomizations, byObject.channelCustomizations);
        Assert.Equal("Button A", byType.channelCustomizations["A"].displayName);
        Assert.Equal(typeof(double), byType.channelCustomizations["X"].channelType);
        // X declares no icon, so it gets BLANK.
        Assert.Equal(IMIcons.BLANK, byType.channelCustomizations["X"].icon);
        Assert.False((bool)byType["A"]);
        Assert.Equal(0.0, byObject["X"]);

        var fromList = new ChannelStates(typeof(TestDevice).GetChannelCustomizationInfo());
        // Built from a list rather than a type, the customizations are a new dictionary, not the
        // cached one.
        Assert.NotSame(byType.channelCustomizations, fromList.channelCustomizations);
        Assert.Equal(2, fromList.channelCustomizations.Count);
        Assert.Equal(2, fromList.Count);
        var twice = new[] { new DefineDeviceChannel(typeof(bool), "A"), new DefineDeviceChannel(typeof(bool), "A") };
        // Two channels both named A make the constructor throw ArgumentException.
        Assert.Throws<ArgumentException>(() => new ChannelStates(twice));
    }

    [Fact]
    public void CopyKeepsValuesAndCustomizationsApartFromItsSource()
    {
        var source = new ChannelStates(typeof(TestDevice));
        source["A"] = true;
        ChannelStates copy = source.Copy();
        copy["A"] = false;
        Assert.True((bool)source["A"]);
        // Values are copied, but the customizations stay shared; Copy called on null gives null
        // instead of throwing.
        Assert.Same(source.channelCustomizations, copy.channelCustomizations);
        Assert.Null(((ChannelStates)null).Copy());
    }

    [Fact]
    public void SafeChannelLookupGivesTheValueOrItsDefault()
    {
        var states = new ChannelStates();
        states["X"] = 0.25;
        // The result is used as a number without a cast: 0.25 * 2 gives 0.5.
        double doubled = states.SafeChannelLookup("X", 0.0) * 2;
        Assert.Equal(0.5, doubled);
        Assert.Equal(0.75, states.SafeChannelLookup("Y", 0.75));
        // Without a default, a missing channel gives null.
        Assert.Null(states.SafeChannelLookup("Y"));
    }

    [Fact]
    public void DeviceStateChannelsAreReadAndWrittenByName()
    {
        IDeviceState state = new TestState();
        Assert.Contains("A", state.GetChannels().Keys);
        Assert.Equal(typeof(double), state.FastChannelLookup("X").PropertyType);
        // FastChannelLookup returns the channel's PropertyInfo and throws for an unknown name,
        // while GetChannelValue below falls back to its default, even on a null state.
        Assert.Throws<KeyNotFoundException>(() => state.FastChannelLookup("Nope"));

        state.SetChannelValue("X", 0.5);
        state.SetChannelValue("A", true);
        Assert.Equal(0.5, state.GetChannelValue("X"));
        Assert.Equal("none", state.GetChannelValue("Nope", "none"));
        Assert.Equal("none", ((IDeviceState)null).GetChannelValue("X", "none"));

        // Setting null stores the property type's default, 0.0 for a double, and leaves A as it
        // was.
        state.SetChannelValue("X", null);
        Assert.Equal(0.0, ((TestState)state).X);
        Assert.True(((TestState)state).A);
    }
}
