/*
 * Tests Macro: it counts as triggered only while every trigger is triggered, runs its commands
 * each time that becomes true (waited for, since the runs may finish on another thread), copies
 * itself with createNewInstance, passes a device ID to DeviceSpecificMacro triggers, and keeps
 * trigger and command types through JSON.
 */
using System.Threading;
using IMPluginInterface;
using Newtonsoft.Json;
using Xunit;

public class MacroTests
{
    static bool WaitFor(System.Func<bool> condition)
    {
        return StubFolder.waitFor(condition);
    }

    [Fact]
    public void CommandsRunOnceEveryTriggerIsTriggeredAndNotAfterDispose()
    {
        var first = new TestTrigger();
        var second = new TestTrigger();
        var count = new CountCommand();
        var withMacro = new MacroCommand();
        var macro = new Macro();
        macro.triggers.Add(first);
        macro.commands.Add(count);
        macro.commands.Add(withMacro);
        macro.ActivateMacro();
        // Though added after ActivateMacro, the second trigger is still followed and must also
        // fire before the macro is triggered.
        macro.triggers.Add(second);

        first.isTriggered = true;
        Assert.False(macro.isTriggered);
        second.isTriggered = true;
        Assert.True(macro.isTriggered);
        Assert.True(WaitFor(() => count.runs == 1 && withMacro.ranWith == macro));

        // Releasing one trigger and raising it again runs the commands a second time, so runs goes
        // from 1 to 2.
        first.isTriggered = false;
        Assert.False(macro.isTriggered);
        first.isTriggered = true;
        Assert.True(WaitFor(() => count.runs == 2));

        // After Dispose the macro stops following its triggers, so isTriggered keeps its last
        // value, true.
        macro.Dispose();
        first.isTriggered = false;
        Assert.True(macro.isTriggered);
    }

    [Fact]
    public void CreateNewInstanceGivesACopyThatFollowsItsSource()
    {
        var trigger = new TestTrigger();
        var macro = new Macro();
        macro.triggers.Add(trigger);
        macro.commands.Add(new CountCommand());
        var copy = macro.createNewInstance();
        Assert.Equal(macro.id, copy.id);
        // The copy has the same id but its own command objects.
        Assert.NotSame(macro.commands[0], copy.commands[0]);

        macro.commands.Add(new MacroCommand());
        // A command added to the source afterwards also shows up in the copy, with the same type.
        Assert.IsType<MacroCommand>(copy.commands[1]);
        Assert.NotSame(trigger, copy.triggers[0]);
        // Disposing the source does not stop the copy: its own trigger still runs its own command.
        macro.Dispose();
        ((TestTrigger)copy.triggers[0]).isTriggered = true;
        Assert.True(WaitFor(() => ((CountCommand)copy.commands[0]).runs == 1));
    }

    [Fact]
    public void DeviceSpecificMacroLinksItsDeviceToTriggersThatReferenceOne()
    {
        var plain = new TestTrigger();
        var device = new DeviceTrigger();
        var macro = new DeviceSpecificMacro();
        macro.triggers.Add(plain);
        macro.triggers.Add(device);
        macro.linkDeviceToMacroChildren("pad-1");
        Assert.Equal("pad-1", macro.deviceID);
        Assert.Equal("pad-1", device.deviceID);

        macro.ActivateMacro();
        var added = new DeviceTrigger();
        macro.triggers.Add(added);
        // A trigger added after activation gets the device ID as well.
        Assert.Equal("pad-1", added.deviceID);

        var copy = macro.createNewInstance();
        copy.linkDeviceToMacroChildren("pad-2");
        // Relinking the copy leaves the source's triggers untouched.
        Assert.Equal("pad-1", device.deviceID);
        Assert.Equal("pad-2", ((DeviceTrigger)copy.triggers[1]).deviceID);
    }

    [Fact]
    public void RePublishMacroRaisesOnRePublishMacro()
    {
        var macro = new Macro();
        object sender = null;
        macro.OnRePublishMacro += (s, e) => sender = s;
        macro.RePublishMacro();
        Assert.Same(macro, sender);
    }

    [Fact]
    public void MacroKeepsItsTriggerAndCommandTypesThroughJson()
    {
        var macro = new Macro();
        macro.basicInfo.name = "Jump";
        macro.triggers.Add(new DeviceTrigger { deviceID = "pad-1" });
        macro.commands.Add(new CountCommand());
        macro.commands.Add(new MacroCommand());
        // The concrete trigger and command types come back from JSON, not only the interfaces.
        var read = JsonConvert.DeserializeObject<Macro>(JsonConvert.SerializeObject(macro));
        Assert.Equal("Jump", read.basicInfo.name);
        Assert.Equal("pad-1", ((DeviceTrigger)read.triggers[0]).deviceID);
        Assert.IsType<CountCommand>(read.commands[0]);
        Assert.IsType<MacroCommand>(read.commands[1]);
    }
}
