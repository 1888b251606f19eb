/*
 * Unit tests that launch the game scene inside the test process through Game.Launch, which also
 * gives a fresh save folder and captures console output. They drive time with Loop.Frame and
 * Loop.Advance, then check the framework's broadcasts, pooling, animated values, wait triggers,
 * continuation offers, level palettes and purchase handling. The checks read either callback
 * records or the captured log lines. The static heard list is shared by both test singletons.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class FrameworkTests
{
    /// <summary>
    /// Never cleared here, so the expected lists hold every entry written since the process
    /// started.
    /// </summary>
    static readonly List<string> heard = new List<string>();

    sealed class Early : Singleton<Early>
    {
        public override int GetPriority() { return -5; }
        protected override void OnReadyToStart() { heard.Add("early"); }
    }

    sealed class Late : Singleton<Late>
    {
        public override int GetPriority() { return 5; }
        protected override void OnReadyToStart() { heard.Add("late"); }
    }

    [Fact]
    public void BroadcastsGoInPriorityOrderToLiveReceivers()
    {
        Game.Launch();
        // Late's object is created first, but its priority 5 is higher than Early's -5, so Early
        // is still heard first.
        new GameObject("late", typeof(Late));
        GameObject early = new GameObject("early", typeof(Early));
        Neuron.ReadyToStart();
        Assert.Equal(new[] { "early", "late" }, heard);
        // Destroy takes effect only after Loop.Frame runs. The second broadcast then reaches only
        // Late, which adds the third entry "late".
        Object.Destroy(early);
        Loop.Frame();
        Neuron.ReadyToStart();
        Assert.Equal(new[] { "early", "late", "late" }, heard);
    }

    [Fact]
    public void KillingTwiceReturnsAnInstanceOnce()
    {
        Game.Launch();
        Block block = Recyclable<Block>.Get();
        // The second Kill on an already killed block must not pool it again. So the next Get
        // returns this block once, and the Get after that must build or fetch a different one.
        block.Kill();
        block.Kill();
        Assert.Same(block, Recyclable<Block>.Get());
        Assert.NotSame(block, Recyclable<Block>.Get());
    }

    [Fact]
    public void ValuesRunBothWaysSpringsEndAndLoopsWrap()
    {
        Game.Launch();
        // Values of scenes played before in this process may still be registered, so no first
        // registration wakes the driver.
        Animatronic.i.enabled = true;
        List<float> seen = new List<float>();
        // The callback records every value the driver reports. A linear forward play is expected
        // to start at 0 and reach 1 within Loop.Advance(1), and PlayBackward to return to 0.
        Animatronic.Value value = new Animatronic.Value(2, Animatronic.Value.LerpType.Linear, seen.Add);
        value.PlayForward();
        Loop.Advance(1);
        Assert.Equal(0, seen.First());
        Assert.Equal(1, seen.Last());
        value.PlayBackward();
        Loop.Advance(1);
        Assert.Equal(0, seen.Last());

        seen.Clear();
        // A spring value must settle exactly on 1 within three units of advanced time, not just
        // near it.
        new Animatronic.Value(5, Animatronic.Value.LerpType.Spring, seen.Add).PlayForward();
        Loop.Advance(3);
        Assert.Equal(1, seen.Last());

        seen.Clear();
        // A looping play wraps back to 0 after reaching 1. So within 1.2 units a 0 shows up again
        // after the first report. After Stop, no further reports arrive.
        value.PlayForward(true);
        Loop.Advance(1.2f);
        Assert.Contains(seen.Skip(1), v => v == 0);
        value.Stop();
        int count = seen.Count;
        Loop.Advance(1);
        Assert.Equal(count, seen.Count);
    }

    [Fact]
    public void TriggerReleasesOneWait()
    {
        WaitForTrigger trigger = new WaitForTrigger();
        // One Trigger releases exactly one keepWaiting check, which then reads true again. Clear
        // drops a trigger that no check has consumed yet.
        trigger.Trigger();
        Assert.False(trigger.keepWaiting);
        Assert.True(trigger.keepWaiting);
        trigger.Trigger();
        trigger.Clear();
        Assert.True(trigger.keepWaiting);
    }

    [Fact]
    public void ContinuationIsOfferedOnceALevel()
    {
        Game.Launch();
        // Show reports whether continuation was offered. It says no the second time in the same
        // level, until Neuron.Refresh reloads the current level.
        Assert.True(ContinuePage.i.Show(decision => { }));
        Assert.False(ContinuePage.i.Show(decision => { }));
        Neuron.Refresh(Neuron.GetCurrentLevel());
        Assert.True(ContinuePage.i.Show(decision => { }));
    }

    [Fact]
    public void LevelsGainColoursUpToThePalette()
    {
        // Level 1 has 3 colours and level 5 has 4. By level 100 the count is capped at the full
        // normal palette.
        Assert.Equal(3, new Level(1, 0).colors.Length);
        Assert.Equal(4, new Level(5, 0).colors.Length);
        Assert.Equal(Parameters.NORMAL_BLOCK_COLORS.Length, new Level(100, 0).colors.Length);
    }

    [Fact]
    public void BadReceiptIsLoggedAndNotReported()
    {
        System.IO.StringWriter output = Game.Launch();
        Product product = new Product
        {
            definition = new ProductDefinition { id = "premium" },
            metadata = new ProductMetadata { localizedPrice = 2.99m, isoCurrencyCode = "EUR" },
            receipt = "{\"Payload\":\"{\\\"json\\\":\\\"order\\\"}\"}",
        };
        // The first receipt parses; the second cannot. Only the second must produce a warning,
        // exactly one, and neither call may print a tenjin transaction line.
        TenjinHandler.OnProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
        product.receipt = "not json";
        TenjinHandler.OnProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
        Assert.Single(output.ToString().Split('\n'), l => l.StartsWith("[warning] (TENJIN HANDLER) Failed to process purchase"));
        Assert.DoesNotContain("[tenjin] transaction", output.ToString());
    }
}
