/*
 * Tests the settings model. Groups look up subgroups and settings by name through short and long
 * accessors and an indexer. Change notification fires only when a value really changes. A mappings
 * setting's two commands raise matching events. An observable collection raises its events on the
 * synchronization context it was created on.
 */
using System.Collections.Generic;
using System.Threading;
using IMPluginInterface;
using Xunit;

public class SettingsTests
{
    [Fact]
    public void SettingGroupFindsGroupsAndSettingsByName()
    {
        var root = new SettingGroup("root");
        var sub = new SettingGroup("sub");
        var speed = new Setting("speed") { Value = 3 };
        root.Groups.Add(sub);
        root.Settings.Add(speed);
        Assert.Same(sub, root.g("sub"));
        Assert.Same(sub, root.getGroup("sub"));
        // Lookups are kind-specific: asking for a group by a setting's name, or the reverse,
        // yields null. The indexer searches both kinds and returns null for an unknown name.
        Assert.Null(root.getGroup("speed"));
        Assert.Same(speed, root.s("speed"));
        Assert.Same(speed, root.getSetting("speed"));
        Assert.Null(root.getSetting("sub"));
        Assert.Equal(3, root.v("speed"));
        Assert.Same(sub, root["sub"]);
        Assert.Same(speed, root["speed"]);
        Assert.Null(root["none"]);
    }

    [Fact]
    public void SettingsNotifyOnlyRealChanges()
    {
        var changed = new List<string>();
        var speed = new Setting("speed") { Value = 3 };
        speed.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
        // Assigning the current value or name raises nothing. Only the change to 4, the Visible
        // flip and the group rename to main are recorded, in that order.
        speed.Value = 3;
        speed.Name = "speed";
        speed.Value = 4;
        speed.Visible = false;
        var group = new SettingGroup("root");
        group.PropertyChanged += (s, e) => changed.Add("group " + e.PropertyName);
        group.Name = "root";
        group.Name = "main";
        Assert.Equal(new[] { "Value", "Visible", "group Name" }, changed);
    }

    [Fact]
    public void MappingsSettingCommandsRaiseTheirEvents()
    {
        var setting = new MappingsSetting();
        var raised = new List<string>();
        setting.addMapping += (s, e) => raised.Add("add");
        setting.removeMapping += (s, e) => raised.Add("remove");
        Assert.True(setting.addCommand.CanExecute(null));
        setting.addCommand.Execute(null);
        setting.removeCommand.Execute(null);
        // Every read of the property returns the same command instance.
        Assert.Same(setting.addCommand, setting.addCommand);
        Assert.Equal(new[] { "add", "remove" }, raised);
    }

    class RecordingContext : SynchronizationContext
    {
        public int sends;
        /// <summary>
        /// Counts each marshalled call and makes itself Current while the callback runs, so
        /// handlers can tell which context invoked them.
        /// </summary>
        public override void Send(SendOrPostCallback d, object state)
        {
            sends++;
            var previous = Current;
            SetSynchronizationContext(this);
            d(state);
            SetSynchronizationContext(previous);
        }
    }

    /// <summary>
    /// Runs the action on a new thread and waits for it, so the collection is changed from a thread
    /// that does not have the recording context.
    /// </summary>
    static void OnOtherThread(ThreadStart action)
    {
        var thread = new Thread(action);
        thread.Start();
        thread.Join();
    }

    [Fact]
    public void AsyncObservableCollectionRaisesOnItsOwnContextAndPreviewsRemoval()
    {
        var previous = SynchronizationContext.Current;
        var context = new RecordingContext();
        SynchronizationContext.SetSynchronizationContext(context);
        // The collection is built while the recording context is current and keeps that context
        // after the previous one is restored.
        var items = new AsyncObservableCollection<string> { "a", "b" };
        SynchronizationContext.SetSynchronizationContext(previous);

        var seen = new List<string>();
        items.CollectionChanged += (s, e) => seen.Add(SynchronizationContext.Current == context ? "on context" : "elsewhere");
        // The preview fires before the removal: it reports index 1, and Contains("b") is still
        // true.
        items.PreviewRemove += (s, e) => seen.Add("preview " + e.OldStartingIndex + " " + items.Contains("b"));
        OnOtherThread(() => items.Add("c"));
        OnOtherThread(() => items.Remove("b"));
        Assert.Equal(new[] { "on context", "preview 1 True", "on context" }, seen);
        Assert.Equal(new[] { "a", "c" }, items);
        // Only a lower bound is asserted on the number of marshalled calls.
        Assert.True(context.sends >= 3);
    }
}
