using System;
using System.Collections;
using GameStateManagement;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DrumSession.Tests
{
    /// <summary>
    /// The game starts with the intro and its jazz beat over the background; select, or
    /// the end of its 20 seconds, brings the main menu.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void IntroThenMainMenuOnSelect()
        {
            CGameDriver.Run(SelectScript);
        }

        [Fact]
        public void IntroEndsByItselfAfterTwentySeconds()
        {
            CGameDriver.Run(TimeoutScript);
        }

        static IEnumerable SelectScript(CGameDriver driver)
        {
            yield return driver.OnTop<IntroScreen>();
            Assert.IsType<BackgroundScreen>(driver.Screens.GetScreens()[0]);
            yield return (Func<bool>)(() => CGameDriver.PlayingCues().Count > 0);
            yield return driver.Press(Buttons.A);
            yield return driver.OnTop<MainMenuScreen>();
            Assert.Equal(2, driver.Screens.GetScreens().Length);
        }

        static IEnumerable TimeoutScript(CGameDriver driver)
        {
            DateTime start = DateTime.Now;
            yield return driver.OnTop<IntroScreen>();
            yield return driver.OnTop<MainMenuScreen>();
            Assert.InRange((DateTime.Now - start).TotalSeconds, 19, 25);
        }
    }
}
