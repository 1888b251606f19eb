/*
 * Exercises the tower through its static entry points: colour sampling, block explosions, floor
 * unlocking, height, win progress and the floor-count setting. Blocks counts only blocks whose
 * collider is enabled and serves as the tower's live contents. Each test launches the game first
 * and then drives the tower directly, without shooting.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TowerTests
{
    static Block[] Blocks()
    {
        return Object.FindObjectsOfType<Block>().Where(b => b.GetComponent<Collider>().enabled).ToArray();
    }

    [Fact]
    public void SamplingIsForcedEasiestOrRandomAmongColoursLeft()
    {
        Game.Launch();
        int[] colors = Neuron.GetCurrentLevel().colors;
        // Sampling floor 2 returns the level's third colour; with true as the second argument, it
        // returns a colour that has the most blocks.
        Assert.Equal(colors[2], Tower.SampleColor(2));
        var counts = Blocks().GroupBy(b => b.GetColor()).ToDictionary(g => g.Key, g => g.Count());
        Assert.Equal(counts.Values.Max(), counts[Tower.SampleColor(2, true)]);

        // Exploding every block of the first colour removes it from forced sampling, and 50 random
        // draws check that it never comes back.
        for (int n = counts[colors[0]]; n > 0; n--)
        {
            Tower.BlockExploded(0, colors[0]);
        }
        Assert.NotEqual(colors[0], Tower.SampleColor(0));
        Assert.DoesNotContain(colors[0], Enumerable.Range(0, 50).Select(n => Tower.SampleColor()));
    }

    [Fact]
    public void EmptyingTheTopFloorUnlocksTheNextAndThePassShareWins()
    {
        Game.Launch();
        float height = Tower.GetHeight();
        // Floors are picked by height with a 0.01 tolerance; the two floors at 0.35 and 0.25 lie
        // 0.1 apart.
        Block[] floor3 = Blocks().Where(b => Mathf.Abs(b.transform.position.y - 0.35f) < 0.01f).ToArray();
        Block[] floor2 = Blocks().Where(b => Mathf.Abs(b.transform.position.y - 0.25f) < 0.01f).ToArray();
        Assert.All(floor3, b => Assert.True(b.IsLocked()));

        // Ten explosions on floor 11 empty the top floor. This unlocks the 0.35 floor but not the
        // one below it, and the height drops by 0.1.
        for (int n = 0; n < 10; n++)
        {
            Tower.BlockExploded(11, -1);
        }
        Assert.All(floor3, b => Assert.False(b.IsLocked()));
        Assert.All(floor2, b => Assert.True(b.IsLocked()));
        Assert.Equal(height - 0.1f, Tower.GetHeight(), 4);

        for (int n = 10; n < 95; n++)
        {
            Tower.BlockExploded(0, -1);
        }
        Assert.False(Controller.HasWon());
        // The 96th explosion in all is the one that brings the win and a progression of 1.
        Tower.BlockExploded(0, -1);
        Assert.True(Controller.HasWon());
        Assert.Equal(1, Tower.GetProgression());
    }

    [Fact]
    public void UaFieldThatFailsToParseRestoresTheDefault()
    {
        Game.Launch();
        Scene.Run("type nbOfFloors 3");
        Assert.Equal(3, Tower.GetNBOfFloors());
        Scene.Run("type nbOfFloors three");
        // Text that fails to parse brings back 12 floors, and the 120 blocks mean ten per floor.
        Assert.Equal(12, Tower.GetNBOfFloors());
        Assert.Equal(120, Blocks().Length);
    }

    [Fact]
    public void TowerStandsStillUntilShot()
    {
        Game.Launch();
        Vector3[] before = Blocks().Select(b => b.transform.position).ToArray();
        Loop.Advance(5);
        // Every block must stay within 1e-4 of its starting position after five steps.
        Assert.All(Blocks().Zip(before), pair => Assert.True((pair.First.transform.position - pair.Second).magnitude < 1e-4f));
    }
}
