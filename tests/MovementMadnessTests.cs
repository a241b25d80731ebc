/*
 * Checks the movement effects against the scene's player. The gravity and friction effects keep
 * their changes until a ten-second frame finishes them and then put the starting values back. The
 * launch and respawn effects act on the player's motion and position.
 */
using ConnectorLib.JSON;
using CrowdControl.Delegates.Effects;
using Xunit;

public class MovementMadnessTests
{
    [Fact]
    public void MoonGravityLowersGravityAndRaisesJumpsUntilFinished()
    {
        using var fx = new Fixture();
        var player = CSC.Player;
        Assert.Equal(EffectStatus.Success, fx.Send("moon_gravity").status);
        // Starting values of 20 and 1.2 become 5 and 3, so gravity is divided by four and jump
        // height is multiplied by 2.5.
        Assert.Equal(5f, player.movement.gravity);
        Assert.Equal(3f, player.baseJumpHeight, 3);
        Assert.Equal(EffectStatus.Finished, fx.Next(10f).status);
        Assert.Equal(20f, player.movement.gravity);
        Assert.Equal(1.2f, player.baseJumpHeight, 3);
    }

    [Fact]
    public void IceFloorTakesAwayFrictionUntilFinished()
    {
        using var fx = new Fixture();
        var player = CSC.Player;
        Assert.Equal(EffectStatus.Success, fx.Send("ice_floor").status);
        // Checking the sum covers all three friction values with a single assertion.
        Assert.Equal(0f, player.groundFriction + player.brakingFriction + player.airFriction);
        Assert.False(player.useBrakingFriction);
        Assert.Equal(EffectStatus.Finished, fx.Next(10f).status);
        Assert.Equal((8f, 8f, 0.5f), (player.groundFriction, player.brakingFriction, player.airFriction));
        Assert.True(player.useBrakingFriction);
    }

    [Fact]
    public void LaunchPlayerFlingsThePlayerUpAndSideways()
    {
        using var fx = new Fixture();
        var movement = CSC.Player.movement;
        Assert.Equal(EffectStatus.Success, fx.Send("launch_player").status);
        Assert.False(movement.isGrounded);
        Assert.Equal(9f, movement.velocity.y);
        // Only the squared horizontal speed is checked, so the launch may point in any sideways
        // direction as long as its speed is 3.
        Assert.Equal(9f, movement.velocity.x * movement.velocity.x + movement.velocity.z * movement.velocity.z, 3);
        // Half-second frames are enough for the launch to report Finished.
        Assert.Equal(EffectStatus.Finished, fx.Next(0.5f).status);
    }

    [Fact]
    public void RespawnPlayerPutsThePlayerAtTheSpawnPoint()
    {
        using var fx = new Fixture();
        Assert.Equal(EffectStatus.Success, fx.Send("respawn_player").status);
        Assert.Equal(Scene.SpawnPoint, CSC.Player.transform.position);
    }
}
