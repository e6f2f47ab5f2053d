using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void ASecondRunReadsTheLevelSavedByTheFirstFight()
        {
            using (var player = new Player())
            {
                player.Run("wait 3; tap Continue; wait 2");
                var show = Player.LastShow(player.Run("wait 1; show"));
                Assert.Contains("Canvas/MainPage/Chit/LevelPointBySec/Text: 6", show);
                Assert.Contains("Canvas/MainPage/Chit/LevelFuncShift/Text: 1.5", show);
            }
        }
    }
}
