/*
 * Drives the game through the options, pause and credits menus with scripted pad presses. It
 * checks that trial mode locks kits and offers the purchase, that a visual effect chosen while
 * paused reaches gameplay, that the help box appears after a delay, and that the credits loop
 * plays and stops. Each test hands an iterator script to CGameDriver.Run. A script yields nested
 * scripts, presses, waits for a screen on top, and Func<bool> conditions, and reads private state
 * by field name through CGameDriver.Field. ToOptions is the shared prefix of the kit and help
 * scripts. TrialKitScript runs in trial mode, while FullKitScript turns Guide.SimulateTrialMode
 * off before navigating.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DrumSession.DrumSet;
using DrumSession.Helpers;
using GameStateManagement;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using ParticleSample;
using Xunit;

namespace DrumSession.Tests
{
    /// <summary>
    /// The options, the credits and the help boxes.
    /// </summary>
    public class OptionsTests
    {
        [Fact]
        public void TrialLocksKitsWithoutStandardAndOffersThePurchase()
        {
            CGameDriver.Run(TrialKitScript);
        }

        [Fact]
        public void FullVersionChoosesAnyKit()
        {
            CGameDriver.Run(FullKitScript);
        }

        [Fact]
        public void VisualEffectChosenInPauseIsPlayedOnResume()
        {
            CGameDriver.Run(VisualEffectScript);
        }

        [Fact]
        public void HelpBoxShowsAfterTheDelayForEntriesWithHelp()
        {
            CGameDriver.Run(HelpScript);
        }

        [Fact]
        public void CreditsPlayALoopAndCloseOnSelect()
        {
            CGameDriver.Run(CreditsScript);
        }

        /// <summary>
        /// Options is the second main menu entry, so one DPadDown and then A opens it. The final
        /// OnTop wait makes the caller's next step start only once the options menu is the top
        /// screen.
        /// </summary>
        internal static IEnumerable ToOptions(CGameDriver driver)
        {
            yield return MenuTests.ToMainMenu(driver);
            yield return driver.Press(Buttons.DPadDown);
            yield return driver.Press(Buttons.A);
            yield return driver.OnTop<OptionsMenuScreen>();
        }

        static IEnumerable TrialKitScript(CGameDriver driver)
        {
            yield return ToOptions(driver);
            OptionsMenuScreen options = (OptionsMenuScreen)driver.Top;
            // The preview player is taken from the options screen before the kit list opens, so
            // the same instance can be checked running inside the list and stopped after leaving
            // it.
            CDrumAudioPlayer preview = CGameDriver.Field<CDrumAudioPlayer>(options, "m_AudioPlayer");
            yield return driver.Press(Buttons.A);
            yield return driver.OnTop<ListMenuScreen>();
            Assert.True(preview.IsRunning);

            // Above Standard1 is Power, locked in trial.
            yield return driver.Press(Buttons.DPadUp);
            // Locked kits carry the "(Full Version Only)" suffix in the list's item text, so the
            // exact label shows that the lock applies.
            Assert.Equal("Power (Full Version Only)", ((ListMenuScreen)driver.Top).SelectedItem);
            yield return driver.Press(Buttons.A);
            yield return driver.OnTop<MessageBoxScreen>();
            // Choosing a locked kit opens a purchase offer first. Accepting it while still in
            // trial leads to a second box that starts with "Not allowed", and dismissing that box
            // returns to the options menu.
            Assert.StartsWith("Select all drum sets in the full version", CGameDriver.Field<string>(driver.Top, "m_strMessage"));
            yield return driver.Press(Buttons.A);
            yield return driver.OnTop<MessageBoxScreen>();
            Assert.StartsWith("Not allowed", CGameDriver.Field<string>(driver.Top, "m_strMessage"));
            yield return driver.Press(Buttons.A);
            yield return driver.OnTop<OptionsMenuScreen>();
            // The refused choice leaves the kit that was active before, Standard1, in place.
            Assert.Equal("Standard1", CDrumSetSettings.ActiveDrumSet.Name);
            // The preview's stop is awaited as a condition rather than asserted at once, so it may
            // end some updates after the options menu is back on top.
            yield return (Func<bool>)(() => !preview.IsRunning);
        }

        static IEnumerable FullKitScript(CGameDriver driver)
        {
            // Turning trial simulation off before navigating makes Power selectable; the same
            // single DPadUp from Standard1 reaches it.
            Guide.SimulateTrialMode = false;
            yield return ToOptions(driver);
            yield return driver.Press(Buttons.A);
            yield return driver.OnTop<ListMenuScreen>();
            yield return driver.Press(Buttons.DPadUp);
            yield return driver.Press(Buttons.A);
            yield return driver.OnTop<OptionsMenuScreen>();
            // Assert.Same requires the active set to be the very instance stored in AllDrumSets
            // under "Power", not merely one with an equal name.
            Assert.Same(CDrumSetSettings.AllDrumSets["Power"], CDrumSetSettings.ActiveDrumSet);
        }

        static IEnumerable VisualEffectScript(CGameDriver driver)
        {
            // The gameplay screen is kept before pausing, so its private slots can be read again
            // after resuming.
            yield return MenuTests.ToGameplay(driver);
            GameplayScreen gameplay = (GameplayScreen)driver.Top;
            yield return driver.Press(Buttons.Start);
            yield return driver.OnTop<PauseMenuScreen>();
            yield return driver.Press(Buttons.A);
            yield return driver.OnTop<OptionsMenuScreen>();
            // Two DPadDowns in the options menu reach its third entry, the visual effect list. One
            // DPadDown in that list moves to the entry that sets GameSettings.VE_FIREWORKS.
            yield return driver.Press(Buttons.DPadDown);
            yield return driver.Press(Buttons.DPadDown);
            yield return driver.Press(Buttons.A);
            yield return driver.OnTop<ListMenuScreen>();
            yield return driver.Press(Buttons.DPadDown);
            yield return driver.Press(Buttons.A);
            yield return driver.OnTop<OptionsMenuScreen>();
            Assert.Equal(GameSettings.VE_FIREWORKS, GameSettings.Default.CurrentVisualEffect);

            // Two presses of B back out of the options menu and then the pause menu, returning to
            // the same gameplay screen.
            yield return driver.Press(Buttons.B);
            yield return driver.OnTop<PauseMenuScreen>();
            yield return driver.Press(Buttons.B);
            yield return driver.OnTop<GameplayScreen>();
            Dictionary<string, ParticleSystem> effects = CGameDriver.Field<Dictionary<string, ParticleSystem>>(gameplay, "m_ParticleEffects");
            // On resume, the primary slot must hold the exact FIREWORKS1 system from the screen's
            // own effect dictionary.
            Assert.Same(effects["FIREWORKS1"], CGameDriver.Field<ParticleSystem>(gameplay, "m_PrimaryParticle"));
        }

        static IEnumerable HelpScript(CGameDriver driver)
        {
            yield return ToOptions(driver);
            // The help box is read from the options screen as soon as that screen is on top. It
            // starts closed and then opens with no input at all.
            CHelpMessage help = CGameDriver.Field<CHelpMessage>(driver.Top, "m_HelpBox");
            Assert.Equal(CHelpMessage.MessageStates.MSG_CLOSED, help.State);
            yield return (Func<bool>)(() => help.State == CHelpMessage.MessageStates.MSG_OPEN);

            // Back has no help: the box closes and stays closed.
            for (int i = 0; i < 3; i++)
            {
                yield return driver.Press(Buttons.DPadDown);
            }
            // Three DPadDowns move the selection onto Back, whose missing help closes the box.
            yield return (Func<bool>)(() => help.State == CHelpMessage.MessageStates.MSG_CLOSED);
            // The wait ends either when the box leaves the closed state or after 2 seconds. The
            // following assertion then requires that it never reopened during that time.
            DateTime until = DateTime.Now.AddSeconds(2);
            yield return (Func<bool>)(() => help.State != CHelpMessage.MessageStates.MSG_CLOSED || DateTime.Now > until);
            Assert.Equal(CHelpMessage.MessageStates.MSG_CLOSED, help.State);
        }

        static IEnumerable CreditsScript(CGameDriver driver)
        {
            yield return MenuTests.ToMainMenu(driver);
            // Credits is the fourth main menu entry, three DPadDowns below the first.
            for (int i = 0; i < 3; i++)
            {
                yield return driver.Press(Buttons.DPadDown);
            }
            yield return driver.Press(Buttons.A);
            yield return driver.OnTop<CreditsScreen>();
            CDrumAudioPlayer loop = CGameDriver.Field<CDrumAudioPlayer>(driver.Top, "m_AudioPlayer");
            Assert.True(loop.IsRunning);
            // A closes the credits and returns to the main menu; the loop's stop is then awaited
            // rather than asserted at once.
            yield return driver.Press(Buttons.A);
            yield return driver.OnTop<MainMenuScreen>();
            yield return (Func<bool>)(() => !loop.IsRunning);
        }
    }
}
