using System.IO;
using System.Linq;
using Xunit;

public class JobTests
{
    [Fact]
    public void StartsAtTheSavedLevelWithItsTowerColoursAndBalls()
    {
        string saves = Directory.CreateTempSubdirectory().FullName;
        Directory.CreateDirectory(Path.Combine(saves, "tower-game"));
        File.WriteAllText(Path.Combine(saves, "tower-game", "PlayerPrefs.txt"), "12dxf45rt1zb41juko5m=5\n");
        using (Play play = new Play(saves))
        {
            Assert.StartsWith("level 5 | balls 22 | progress 0%", play.Status);
            play.Send("wait 3");
            string[] colors = play.Look().Select(b => b[2]).Distinct().ToArray();
            Assert.Equal(4, colors.Length);
            Assert.Contains(play.Ball, colors);
        }
    }
}
