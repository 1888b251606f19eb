/*
 * End-to-end tests that run the built player as its own process through Play, each with a separate
 * save folder. They drive it with text commands such as wait, tap, drag, click, type, look, pause
 * and resume; every reply ends in a status line. Saved progress is seeded by writing the player's
 * PlayerPrefs file before launch. A second Play on the same folder checks what persisted.
 * Assertions read the status line's level, balls, progress and ball colour, plus the log lines
 * printed for analytics, ads, attribution and social calls. The last two tests run the scene
 * in-process through Game.Launch instead.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>
/// Each job played through the built player, as a user would.
/// </summary>
public class JobTests
{
    static string SavedAtLevel(int level)
    {
        // Play sets XDG_DATA_HOME to this folder, so the player reads this file at start. Each
        // line has the form key=value, and the value here is the level to resume at.
        string saves = Directory.CreateTempSubdirectory().FullName;
        Directory.CreateDirectory(Path.Combine(saves, "tower-game"));
        File.WriteAllText(Path.Combine(saves, "tower-game", "PlayerPrefs.txt"), "12dxf45rt1zb41juko5m=" + level + "\n");
        return saves;
    }

    /// <summary>
    /// A small tower of one colour, all unlocked, which one shot brings down.
    /// </summary>
    static void OneColourTower(Play play)
    {
        // The type commands fill the tower settings fields: eight floors, all red. The wait lets
        // the tower rebuild before the shot, so the same-colour shot lands on the only colour
        // there is.
        play.Send("type nbOfFloors 8");
        play.Send("type blocksColors FF0000");
        play.Send("wait 1");
        play.Shoot(true);
    }

    [Fact]
    public void StartsAtTheSavedLevelWithItsTowerColoursAndBalls()
    {
        using (Play play = new Play(SavedAtLevel(5)))
        {
            // Level 5 starts with 22 balls, against 20 for level 1 and 21 for level 2 in the other
            // tests.
            Assert.StartsWith("level 5 | balls 22 | progress 0%", play.Status);
            play.Send("wait 3");
            // The third field of each visible block is its hex colour. Four distinct colours match
            // Level(5, 0) in the framework tests, and the ball must carry one of them.
            string[] colors = play.Look().Select(b => b[2]).Distinct().ToArray();
            Assert.Equal(4, colors.Length);
            Assert.Contains(play.Ball, colors);
        }
    }

    [Fact]
    public void LevelTwoStartsOnATap()
    {
        using (Play play = new Play(SavedAtLevel(2)))
        {
            play.Send("wait 1");
            string[] block = play.Look().First();
            // At level 2 the first tap only starts the level. A second tap on the same block must
            // not fire either, so the count stays at 21 until the real shot after the wait.
            play.Send($"tap {block[0]} {block[1]}");
            play.Send($"tap {block[0]} {block[1]}");
            Assert.Equal(21, play.Balls);
            play.Send("wait 4");
            play.Shoot(true);
            Assert.Equal(20, play.Balls);
        }
    }

    [Fact]
    public void DragTurnsTheTowerWithoutShooting()
    {
        using (Play play = new Play())
        {
            play.Send("wait 1");
            // Joins the x coordinates of the visible blocks. A horizontal drag from 200 to 900
            // must move them, while the ball count stays at 20.
            string before = string.Join(" ", play.Look().Select(b => b[0]));
            play.Send("drag 200 1000 900 1000");
            play.Send("wait 1");
            Assert.NotEqual(before, string.Join(" ", play.Look().Select(b => b[0])));
            Assert.Equal(20, play.Balls);
        }
    }

    [Fact]
    public void ShotOnItsColourExplodesAndCountsOnAnotherOnlyBounces()
    {
        using (Play play = new Play())
        {
            play.Send("wait 1");
            // A matching shot raises progress above 0 and logs the level start. The off-colour
            // shot leaves progress unchanged, and each shot spends one ball: 20 minus 2 gives 18.
            play.Shoot(true);
            int progress = play.Progress;
            Assert.True(progress > 0);
            Assert.Contains("[analytics] progression Start Level 1", play.output);
            play.Shoot(false);
            Assert.Equal(progress, play.Progress);
            Assert.Equal(18, play.Balls);
        }
    }

    /// <summary>
    /// Taps to start a level that waits for it, then shoots once.
    /// </summary>
    static void StartAndShoot(Play play)
    {
        // Used on levels past the first, where the opening tap starts the level instead of firing,
        // as LevelTwoStartsOnATap shows.
        string[] block = play.Look().First();
        play.Send($"tap {block[0]} {block[1]}");
        play.Send("wait 4");
        play.Shoot(true);
    }

    [Fact]
    public void WinSavesTheLevelAndGoesOnThroughAnInterstitial()
    {
        using (Play play = new Play())
        {
            OneColourTower(play);
            // The win text shows at once. The interstitial, the completion event and the move to
            // level 2 with 21 balls appear only after the wait.
            Assert.Contains("text \"Level complete!\"", play.Status);
            play.Send("wait 5");
            Assert.Contains("[analytics] progression Complete Level 1", play.output);
            Assert.Contains("[ads] interstitial shown", play.output);
            Assert.StartsWith("level 2 | balls 21 | progress 0%", play.Status);
            using (Play again = new Play(play.saves))
            {
                Assert.StartsWith("level 2", again.Status);
                StartAndShoot(again);
                Assert.Contains("[analytics] progression Start Level 2", again.output);
                // The Time2Level2 design event must come only from the process that played level 1
                // through, and exactly once after it starts level 2. A fresh process resuming at
                // level 2 logs none.
                Assert.DoesNotContain(again.output, l => l.Contains("Time2Level2"));
            }
            StartAndShoot(play);
            Assert.Single(play.output, l => l.StartsWith("[analytics] design Game:Time2Level2 "));
        }
    }

    static void UseAllBalls(Play play)
    {
        // Off-colour shots never clear the tower, so this loop spends every ball. The final wait
        // lets the last shot and the out-of-balls page settle.
        while (play.Balls > 0)
        {
            play.Shoot(false);
        }
        play.Send("wait 3");
    }

    [Fact]
    public void ContinueGivesThreeBallsOnceALevel()
    {
        using (Play play = new Play())
        {
            play.Send("wait 1");
            UseAllBalls(play);
            Assert.Contains("Last ball!", string.Join("\n", play.output));
            Assert.Contains("pages: continue", play.Status);
            // Continuing plays a rewarded video, then restores 3 balls with progress still 0%.
            // Running out a second time in the same level skips the offer and fails straight to
            // the consent page.
            play.Send("click Continue");
            Assert.Contains("[ads] rewarded video shown", play.output);
            play.Send("wait 0.5");
            Assert.Contains("balls 3 | progress 0% | ball #", play.Status);
            Assert.Contains("text \"3 more balls!\"", play.Status);
            UseAllBalls(play);
            Assert.Contains("text \"Level failed\" | pages: consent", play.Status);
        }
    }

    [Fact]
    public void SkipLosesAndReplaysTheLevel()
    {
        using (Play play = new Play())
        {
            play.Send("wait 1");
            UseAllBalls(play);
            // Skipping fails the level. After the wait, level 1 replays with its full 20 balls.
            play.Send("click Skip");
            Assert.Contains("text \"Level failed\"", play.Status);
            play.Send("wait 5");
            Assert.Contains("[analytics] progression Fail Level 1", play.output);
            Assert.StartsWith("level 1 | balls 20 | progress 0%", play.Status);
        }
    }

    [Fact]
    public void ColourblindToggleRepaintsAndIsSaved()
    {
        // The colourblind palette as the hex strings the player prints. The ball and every visible
        // block must use it after the toggle, and so must the ball of a new process on the same
        // saves.
        string[] palette = Parameters.COLORBLIND_BLOCK_COLORS.Select(Scene.Hex).ToArray();
        using (Play play = new Play())
        {
            play.Send("click ColorblindButton");
            Assert.Contains("[analytics] design Player:Chose:ColorblindOn", play.output);
            play.Send("wait 1");
            Assert.Contains(play.Ball, palette);
            Assert.All(play.Look(), b => Assert.Contains(b[2], palette));
            using (Play again = new Play(play.saves))
            {
                Assert.Contains(again.Ball, palette);
            }
        }
    }

    [Fact]
    public void LeaderboardButtonSignsInAndReportsTheLevel()
    {
        using (Play play = new Play())
        {
            play.Send("click GameCenterButton");
            Assert.Contains("[social] local player signed in", play.output);
            Assert.Contains("[social] leaderboard shown", play.output);
            // The reported score is the current level, which is 1 in a fresh save.
            Assert.Contains("[social] score 1 reported to YOUR_LEADERBOARD_ID", play.output);
        }
    }

    [Fact]
    public void BannerShowsAndAnUnpaidPremiumPurchaseIsRefused()
    {
        using (Play play = new Play())
        {
            play.Send("wait 1");
            Assert.Contains("[ads] banner loaded", play.output);
            // Purchases are refused unless UnityPurchasing.PayNextPurchase was called first. A
            // second refused click must also leave the banner in place.
            play.Send("click PremiumButton");
            Assert.Contains(play.output, l => l.EndsWith("refused: unpaid"));
            play.Send("click PremiumButton");
            Assert.DoesNotContain("[ads] banner destroyed", play.output);
        }
    }

    [Fact]
    public void PaidPremiumRemovesTheBannerAndReportsTheTransaction()
    {
        System.IO.StringWriter output = Game.Launch();
        // In-process, so the purchase can be marked paid. The paid purchase destroys the banner,
        // reports a tenjin transaction and removes both the premium button and the banner
        // background object.
        UnityPurchasing.PayNextPurchase();
        Scene.Run("click PremiumButton");
        Assert.Contains("[ads] banner destroyed", output.ToString());
        Assert.Contains("[tenjin] transaction", output.ToString());
        Assert.Null(GameObject.Find("PremiumButton"));
        Assert.Null(GameObject.Find("SYSTEM OBJECT BannerBackground"));
    }

    [Fact]
    public void ConsentConnectsAttribution()
    {
        using (Play play = new Play())
        {
            // A fresh save shows the consent page. Accepting logs two opt-ins and one connect. A
            // second process on the same saves shows no page, connects at start and connects again
            // on resume, two connects in all.
            Assert.EndsWith("pages: consent", play.Status);
            play.Send("click Accept");
            Assert.Equal(new[] { "[tenjin] opt in", "[tenjin] opt in", "[tenjin] connect" }, play.output.Where(l => l.StartsWith("[tenjin]")));
            Assert.EndsWith("pages: none", play.Status);
            using (Play again = new Play(play.saves))
            {
                Assert.EndsWith("pages: none", again.Status);
                again.Send("pause");
                again.Send("resume");
                Assert.Equal(2, again.output.Count(l => l == "[tenjin] connect"));
            }
        }
    }

    [Fact]
    public void MessagesAndOrnamentsFollowTheSystemLanguage()
    {
        using (Play play = new Play(language: "fr_FR.UTF-8"))
        {
            // A French locale changes the logged outline distance to (2, -2) and the win message
            // to its French text.
            Assert.Contains("[text effects] BetterOutline distance (2, -2)", play.output);
            OneColourTower(play);
            Assert.Contains("text \"Niveau réussi !\"", play.Status);
        }
    }

    [Fact]
    public void UaPanelRebuildsTheTower()
    {
        using (Play play = new Play())
        {
            // Three floors in two colours must show between 1 and 15 visible blocks, each one of
            // the two typed colours.
            play.Send("type nbOfFloors 3");
            play.Send("type blocksColors 00FF00 0000FF");
            play.Send("wait 1");
            var blocks = play.Look();
            Assert.InRange(blocks.Count, 1, 15);
            Assert.All(blocks, b => Assert.Contains(b[2], new[] { "#00FF00", "#0000FF" }));
        }
    }

    [Fact]
    public void BlockPushedOffTheTowerFloats()
    {
        Game.Launch();
        // Picks the highest unlocked block and pushes it outward and up. After 6 units progress
        // has risen, and the block rests at about y -0.3, still there one unit later instead of
        // sinking.
        Block block = Object.FindObjectsOfType<Block>().Where(b => !b.IsLocked()).OrderBy(b => -b.transform.position.y).First();
        Vector3 outward = new Vector3(block.transform.position.x, 0, block.transform.position.z).normalized;
        block.GetComponent<Rigidbody>().velocity = outward * 2 + new Vector3(0, 1, 0);
        Loop.Advance(6);
        Assert.True(Tower.GetProgression() > 0);
        Assert.InRange(block.transform.position.y, -0.45f, -0.15f);
        Loop.Advance(1);
        Assert.InRange(block.transform.position.y, -0.45f, -0.15f);
    }
}
