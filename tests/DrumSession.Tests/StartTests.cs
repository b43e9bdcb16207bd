using System.Collections;
using GameStateManagement;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DrumSession.Tests
{
    /// <summary>
    /// Job 1: the game starts with the intro over the background; select brings the main menu.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void IntroThenMainMenuOnSelect()
        {
            CGameDriver.Run(Script);
        }

        static IEnumerable Script(CGameDriver driver)
        {
            yield return driver.OnTop<IntroScreen>();
            Assert.IsType<BackgroundScreen>(driver.Screens.GetScreens()[0]);
            yield return driver.Press(Buttons.A);
            yield return driver.OnTop<MainMenuScreen>();
            Assert.Equal(2, driver.Screens.GetScreens().Length);
        }
    }
}
