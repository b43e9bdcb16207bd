/*
 * Each test runs a script in a game process of its own through CGameDriver.Run. ToMainMenu and
 * ToGameplay are internal so that other test classes can start their scripts from those screens.
 * The scripts check menu movement, confirmations, trial refusals, screen order through the loading
 * screen, list scrolling, and InputState's counting of presses.
 */
using System;
using System.Collections;
using System.Linq;
using GameStateManagement;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DrumSession.Tests
{
    /// <summary>
    /// The main menu and the pause menu, with the rules of the menus, the input
    /// and the message box they rest on.
    /// </summary>
    public class MenuTests
    {
        [Fact]
        public void MainMenuOpensTheEntryUnderTheCursorAndAsksBeforeExit()
        {
            CGameDriver.Run(MainMenuScript);
        }

        [Fact]
        public void PurchaseInTrialShowsNotAllowed()
        {
            CGameDriver.Run(PurchaseScript);
        }

        [Fact]
        public void PauseResumesAndExitsThroughTheLoadingScreen()
        {
            CGameDriver.Run(PauseScript);
        }

        [Fact]
        public void ListSelectionStopsAtBothEndsAndScrollsTheWindow()
        {
            CGameDriver.Run(ListScript);
        }

        [Fact]
        public void NewButtonPressFiresOncePerPress()
        {
            CGameDriver.Run(NewPressScript);
        }

        /// <summary>
        /// From the intro to the main menu.
        /// </summary>
        internal static IEnumerable ToMainMenu(CGameDriver driver)
        {
            // The script waits for the intro to be fully on before pressing, so the press is not
            // lost during its transition.
            yield return driver.OnTop<IntroScreen>();
            yield return driver.Press(Buttons.A);
            yield return driver.OnTop<MainMenuScreen>();
        }

        /// <summary>
        /// From the intro through the loading screen to the gameplay screen.
        /// </summary>
        internal static IEnumerable ToGameplay(CGameDriver driver)
        {
            yield return ToMainMenu(driver);
            // The first main menu entry, with no rows moved, starts the gameplay.
            yield return driver.Press(Buttons.A);
            yield return driver.OnTop<GameplayScreen>();
        }

        static IEnumerable MainMenuScript(CGameDriver driver)
        {
            yield return ToMainMenu(driver);
            // The second entry opens the options.
            yield return driver.Press(Buttons.DPadDown);
            yield return driver.Press(Buttons.A);
            yield return driver.OnTop<OptionsMenuScreen>();
            yield return driver.Press(Buttons.B);
            yield return driver.OnTop<MainMenuScreen>();

            // Cancel asks first; cancelling the question stays in the menu.
            yield return driver.Press(Buttons.B);
            yield return driver.OnTop<MessageBoxScreen>();
            yield return driver.Press(Buttons.B);
            yield return driver.OnTop<MainMenuScreen>();

            // Exit is the last entry; the selection stops there however far down is pressed.
            for (int i = 0; i < 6; i++)
            {
                yield return driver.Press(Buttons.DPadDown);
            }
            yield return driver.Press(Buttons.A);
            yield return driver.OnTop<MessageBoxScreen>();
            // ExpectExit comes before the press that exits, so the game ending before the script
            // counts as success.
            yield return driver.ExpectExit();
            yield return driver.Press(Buttons.A);
            // This wait never holds, so only the game's exit ends the run; if the game does not
            // exit, the driver's deadline throws.
            yield return (Func<bool>)(() => false);
        }

        static IEnumerable PurchaseScript(CGameDriver driver)
        {
            yield return ToMainMenu(driver);
            yield return driver.Press(Buttons.DPadDown);
            // Two rows down is the third entry, the purchase.
            yield return driver.Press(Buttons.DPadDown);
            yield return driver.Press(Buttons.A);
            yield return driver.OnTop<MessageBoxScreen>();
            // A new game process runs in trial, so the purchase is refused.
            Assert.StartsWith("Not allowed", CGameDriver.Field<string>(driver.Top, "m_strMessage"));
            yield return driver.Press(Buttons.A);
            yield return driver.OnTop<MainMenuScreen>();
        }

        static IEnumerable PauseScript(CGameDriver driver)
        {
            yield return ToMainMenu(driver);
            yield return driver.Press(Buttons.A);
            // The check is on type alone, without OnTop's active state, so the loading screen is
            // caught as soon as it is on top.
            yield return (Func<bool>)(() => driver.Top is LoadingScreen);
            Assert.StartsWith("Tip:", CGameDriver.Field<string>(driver.Top, "m_strMessage"));
            yield return driver.OnTop<GameplayScreen>();

            yield return driver.Press(Buttons.Start);
            yield return driver.OnTop<PauseMenuScreen>();
            // The pause menu's second entry leads back to gameplay.
            yield return driver.Press(Buttons.DPadDown);
            yield return driver.Press(Buttons.A);
            yield return driver.OnTop<GameplayScreen>();

            // Back opens the pause menu as Start does.
            yield return driver.Press(Buttons.Back);
            yield return driver.OnTop<PauseMenuScreen>();
            yield return driver.Press(Buttons.DPadDown);
            yield return driver.Press(Buttons.DPadDown);
            // The third entry asks first, and A confirms the exit to the main menu.
            yield return driver.Press(Buttons.A);
            yield return driver.OnTop<MessageBoxScreen>();
            yield return driver.Press(Buttons.A);
            yield return (Func<bool>)(() => driver.Top is LoadingScreen);
            yield return driver.OnTop<MainMenuScreen>();
            // After the loading screen only the background and the main menu remain; the gameplay
            // and pause screens are gone.
            Assert.Equal(new[] { typeof(BackgroundScreen), typeof(MainMenuScreen) },
                         driver.Screens.GetScreens().Select(screen => screen.GetType()));
        }

        static IEnumerable ListScript(CGameDriver driver)
        {
            yield return ToMainMenu(driver);
            // A list of ten items is pushed straight onto the screen manager, so the test needs no
            // game menu that leads to it.
            ListMenuScreen list = new ListMenuScreen("Test");
            for (int i = 0; i < 10; i++)
            {
                list.AddListItem("Item " + i);
            }
            driver.Screens.AddScreen(list);
            yield return driver.OnTop<ListMenuScreen>();

            // Up on the first entry stays at 0.
            yield return driver.Press(Buttons.DPadUp);
            Assert.Equal(0, CGameDriver.Field<int>(list, "selectedEntry"));
            // Eleven presses down on ten entries test the lower end: the selection stops at 9.
            for (int i = 0; i < 11; i++)
            {
                yield return driver.Press(Buttons.DPadDown);
            }
            Assert.Equal(9, CGameDriver.Field<int>(list, "selectedEntry"));
            // The first visible row has moved from 0 to 2 to follow the selection down.
            Assert.Equal(2, CGameDriver.Field<int>(list, "m_iVisibleStartIndex"));
            // Nine presses up bring the selection back to 0, and the window scrolls back with it.
            for (int i = 0; i < 9; i++)
            {
                yield return driver.Press(Buttons.DPadUp);
            }
            Assert.Equal(0, CGameDriver.Field<int>(list, "m_iVisibleStartIndex"));

            yield return driver.Press(Buttons.A);
            Assert.Equal("Item 0", list.SelectedItem);
        }

        static IEnumerable NewPressScript(CGameDriver driver)
        {
            yield return ToMainMenu(driver);
            // This is the InputState that the screen manager reads once each drawn frame.
            InputState input = CGameDriver.Field<InputState>(driver.Screens, "m_Input");
            int iNewPresses = 0;
            int iHeld = 0;
            // Y is held for six frames without Press, so it is never released between the reads.
            CVirtualPad.Set(Buttons.Y, true);
            for (int i = 0; i < 6; i++)
            {
                yield return null;
                iNewPresses += input.IsNewButtonPress(Buttons.Y) ? 1 : 0;
                iHeld += input.IsButtonPress(Buttons.Y) ? 1 : 0;
            }
            CVirtualPad.Set(Buttons.Y, false);
            yield return 2;
            // A new press counts only on the first frame of the hold, while the held state counts
            // on all six.
            Assert.Equal(1, iNewPresses);
            Assert.Equal(6, iHeld);
            // After the release and two frames, Y no longer reads as pressed.
            Assert.False(input.IsButtonPress(Buttons.Y));
        }
    }
}
