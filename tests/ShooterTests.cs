/*
 * Checks, through the game's scene commands, that the shooter swaps its loaded colour once no
 * unlocked block of that colour is left, without the game counting as won.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ShooterTests
{
    [Fact]
    public void BallChangesOnceItsColourHasLeftTheTower()
    {
        Game.Launch();
        Scene.Run("type blocksColors FF0000 00FF00 0000FF");
        Scene.Run("type nbOfFloors 2");
        int loaded = Shooter.i.GetColor();
        foreach (Block block in Object.FindObjectsOfType<Block>().Where(b => !b.IsLocked() && b.GetColor() == loaded))
        {
            block.Explode();
        }
        // The colour check is made after one loop step, not at the explode calls.
        Loop.Advance(1);
        Assert.False(Controller.HasWon());
        Assert.NotEqual(loaded, Shooter.i.GetColor());
        Scene.Run("type blocksColors");
    }
}
