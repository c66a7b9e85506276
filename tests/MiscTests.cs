/*
 * Checks small shared helpers: merging colours channel by channel, clearing an event's handlers by
 * name, making file names safe, and rejecting types that are not device states when they are
 * declared for output.
 */
using System;
using IMPluginInterface;
using Xunit;

public class MiscTests
{
    [Fact]
    public void NotifiableColorBuildsPrintsAndMergesOnlySetChannels()
    {
        var color = NotifiableColor.FromArgb(10, 1, 2, 3);
        Assert.Equal("1,2,3", color.ToString());
        Assert.Equal((byte?)10, color.A);
        // Only G is set in the argument, so the merge takes G=20 and keeps R, B and A from the
        // source. The last assert shows the source colour itself is left unchanged.
        var merged = color.MergeColor(new NotifiableColor(null, 20, null, null));
        Assert.Equal("1,20,3", merged.ToString());
        Assert.Equal((byte?)10, merged.A);
        Assert.Equal("1,2,3", color.ToString());
    }

    class Publisher
    {
        public event EventHandler Changed;
        public void Raise() { Changed?.Invoke(this, EventArgs.Empty); }
    }

    [Fact]
    public void ClearEventInvocationsDropsEveryHandler()
    {
        var publisher = new Publisher();
        int calls = 0;
        publisher.Changed += (s, e) => calls++;
        publisher.Changed += (s, e) => calls++;
        // Clearing an event name that doesn't exist leaves both handlers in place. The first Raise
        // therefore counts 2, and the Raise after the real clear adds nothing.
        publisher.ClearEventInvocations("Missing");
        publisher.Raise();
        publisher.ClearEventInvocations("Changed");
        publisher.Raise();
        Assert.Equal(2, calls);
    }

    [Fact]
    public void FileNamesAndDeviceStateTypesAreChecked()
    {
        Assert.Equal("a-b", "a/b".makeFilenameSafe());
        new UseDeviceStateForOutput(typeof(TestState));
        // A type that isn't a device state is rejected with InvalidCastException.
        Assert.Throws<InvalidCastException>(() => new UseDeviceStateForOutput(typeof(string)));
    }
}
