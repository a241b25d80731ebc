/*
 * Checks that open_doors opens every Door and opens only the shortcut doors that aren't locked. A
 * second request then retries with a message, because nothing is left to open.
 */
using ConnectorLib.JSON;
using CrowdControl.Delegates.Effects;
using Xunit;

public class OpenDoorsTests
{
    [Fact]
    public void OpensClosedUnlockedDoorsThenRetries()
    {
        using var fx = new Fixture();
        Assert.Equal(EffectStatus.Success, fx.Send("open_doors").status);
        Assert.All(CSC.FindAll<Door>(), door => Assert.False(door.isClosed));
        // A locked shortcut door must stay closed, and an unlocked one must end up open.
        Assert.All(CSC.FindAll<ShortcutDoors>(), door => Assert.Equal(door.IsLocked, door.IsClosed));

        var again = fx.Send("open_doors");
        Assert.Equal(EffectStatus.Retry, again.status);
        Assert.Equal("Every door is already open.", again.message);
    }
}
