/*
 * Sends each environment effect and checks the scene objects it changes: water in buckets and
 * washer stations, trash, vending machines, bodies, loose items and the player's controls. Several
 * of these effects are expected to answer Retry once a first run has left nothing for a second to
 * change.
 */
using ConnectorLib.JSON;
using CrowdControl.Delegates.Effects;
using UnityEngine;
using Xunit;

public class EnvironmentTests
{
    [Fact]
    public void DirtyWaterTaintsCleanBucketsThenRetries()
    {
        using var fx = new Fixture();
        Assert.Equal(EffectStatus.Success, fx.Send("dirty_water").status);
        Assert.All(CSC.FindAll<LiquidContainer>(), bucket => Assert.True(bucket.IsDirty));
        Assert.Equal(EffectStatus.Retry, fx.Send("dirty_water").status);
    }

    [Fact]
    public void SpillWaterEmptiesBucketsAndWasherStations()
    {
        using var fx = new Fixture();
        Assert.Equal(EffectStatus.Success, fx.Send("spill_water").status);
        Assert.All(CSC.FindAll<LiquidContainer>(), bucket => Assert.Equal(0f, bucket.WaterLevel));
        Assert.All(CSC.FindAll<PowerWasherStation>(), station => Assert.False(station.HasWater));
        Assert.Equal(EffectStatus.Retry, fx.Send("spill_water").status);
    }

    [Fact]
    public void FreshWaterCleansAndFillsEverything()
    {
        using var fx = new Fixture();
        // Dirtying the buckets first gives fresh_water taint to clean as well as water to add.
        fx.Send("dirty_water");
        Assert.Equal(EffectStatus.Success, fx.Send("fresh_water").status);
        Assert.All(CSC.FindAll<LiquidContainer>(), bucket =>
        {
            Assert.False(bucket.IsDirty);
            // Full means reaching MaxWaterLevel, ten by default, up from the six each bucket
            // starts with.
            Assert.Equal(bucket.MaxWaterLevel, bucket.WaterLevel);
        });
        Assert.All(CSC.FindAll<PowerWasherStation>(), station => Assert.True(station.IsFull));
        Assert.Equal(EffectStatus.Retry, fx.Send("fresh_water").status);
    }

    [Fact]
    public void CollectTrashCollectsAQuarterOfTheLooseTrash()
    {
        using var fx = new Fixture();
        Assert.Equal(EffectStatus.Success, fx.Send("collect_trash").status);
        // The scene has eight loose items, and a quarter of eight is two.
        Assert.Equal(2, CSC.FindAll<CollectableItem>().FindAll(item => item.IsCollected).Count);
    }

    [Fact]
    public void LitterbugSpawnsTrashAndPunchesVendingMachinesElseIsUnavailable()
    {
        using var fx = new Fixture();
        int trash = CSC.FindAll<CollectableItem>().Count;
        Assert.Equal(EffectStatus.Success, fx.Send("litterbug").status);
        // The scene's two trash spawners give two new items, and each of its two vending machines
        // takes three punches.
        Assert.Equal(trash + 2, CSC.FindAll<CollectableItem>().Count);
        Assert.All(CSC.FindAll<VendingMachine>(), machine => Assert.Equal(3, machine.Punches));

        // With no spawners or machines left the effect has nothing to act on at all, so the answer
        // is Unavailable rather than Retry.
        foreach (var spawner in CSC.FindAll<TrashSpawner>()) Object.Destroy(spawner);
        foreach (var machine in CSC.FindAll<VendingMachine>()) Object.Destroy(machine);
        var response = fx.Send("litterbug");
        Assert.Equal(EffectStatus.Unavailable, response.status);
        Assert.Equal("This crime scene has nothing that makes trash.", response.message);
    }

    [Fact]
    public void CorpseRaveUnfreezesFrozenBodiesThenRetries()
    {
        using var fx = new Fixture();
        Assert.Equal(EffectStatus.Success, fx.Send("corpse_rave").status);
        Assert.All(CSC.FindAll<BodyRagdollController>(), body => Assert.False(body.IsFrozen));
        Assert.Equal(EffectStatus.Retry, fx.Send("corpse_rave").status);
    }

    [Fact]
    public void PoltergeistFlingsOnlyLooseFreeItemsNearThePlayer()
    {
        using var fx = new Fixture();
        Assert.Equal(EffectStatus.Success, fx.Send("poltergeist").status);
        foreach (var item in CSC.FindAll<GrabableItemController>())
        {
            // Near means within 12 units, since 144 is 12 squared; squared lengths are compared to
            // avoid a square root.
            bool near = (item.Rb.position - CSC.Player.transform.position).sqrMagnitude <= 144f;
            bool flung = item.Rb.velocity.sqrMagnitude > 0f;
            Assert.Equal(near && !item.IsHeld && !item.Rb.isKinematic, flung);
        }
        // With the player at (2, 0, 3), the items at x = 2 and x = 5 are near and free. The held
        // and kinematic items at the origin are near but stay still, and the item at x = 30 is too
        // far.
        Assert.Equal(2, CSC.FindAll<GrabableItemController>().FindAll(item => item.Rb.velocity.sqrMagnitude > 0f).Count);
    }

    [Fact]
    public void FreezePlayerHoldsThePlayerUntilFinished()
    {
        using var fx = new Fixture();
        var player = CSC.Player;
        Assert.Equal(EffectStatus.Success, fx.Send("freeze_player").status);
        // Freeing the player by hand shows that the effect holds the player again on each frame,
        // not only at its start.
        player.CanMove = true;
        fx.Frame(1f);
        Assert.False(player.CanMove);
        Assert.False(player.CanJump);
        Assert.Equal(EffectStatus.Finished, fx.Next(1f).status);
        Assert.True(player.CanMove);
        Assert.True(player.CanJump);
    }
}
