/*
 * Each test runs a script in a game of its own, in a child process, through CGameDriver.Run. The
 * scripts steer the menus with virtual pad presses, wait for screens with OnTop, and assert on
 * CDrumSetSettings and on screen fields between steps. The helpers build on one another:
 * ToConfiguration starts from OptionsTests.ToOptions, and ToHiHat starts from ToConfiguration. A
 * failing assert throws inside the game process, which exits nonzero, so Run fails with its
 * output. Each run gets a new empty storage folder, so one test's saves never reach another.
 */
using System;
using System.Collections;
using System.Linq;
using DrumSession.DrumSet;
using GameStateManagement;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DrumSession.Tests
{
    /// <summary>
    /// The drum configuration screen, its button assignment and its saves.
    /// </summary>
    public class ConfigurationTests
    {
        [Fact]
        public void ButtonAssignmentSwapsUnmapsAndCancelsThenSavesOnLeaving()
        {
            // The script is passed by method, not called: Run hands its type and name to the child
            // process, which invokes it there.
            CGameDriver.Run(ButtonScript);
        }

        [Fact]
        public void FullVersionSavesTheDrumAndTheKitToStorage()
        {
            CGameDriver.Run(SaveScript);
        }

        [Fact]
        public void TrialOffersThePurchaseInsteadOfSaving()
        {
            CGameDriver.Run(TrialSaveScript);
        }

        [Fact]
        public void KitListPreviewsTheFocusedKit()
        {
            CGameDriver.Run(KitPreviewScript);
        }

        [Fact]
        public void DiscardedKitChangesLeaveTheActiveKit()
        {
            CGameDriver.Run(DiscardScript);
        }

        static IEnumerable ToConfiguration(CGameDriver driver)
        {
            // A nested script: the driver runs it to its end before going on to the next step.
            yield return OptionsTests.ToOptions(driver);
            yield return driver.Press(Buttons.DPadDown);
            yield return driver.Press(Buttons.A);
            // Waiting for the screen to be fully active keeps the next presses from landing while
            // it is still coming on.
            yield return driver.OnTop<DrumsetSettingsScreen>();
        }

        /// <summary>
        /// Modify Drum Set, then the first drum (the hi-hat) for editing.
        /// </summary>
        static IEnumerable ToHiHat(CGameDriver driver)
        {
            yield return ToConfiguration(driver);
            // Two rows down from the first item. The A presses below follow one another with only
            // Press's released frames between them and no OnTop wait.
            yield return driver.Press(Buttons.DPadDown);
            yield return driver.Press(Buttons.DPadDown);
            yield return driver.Press(Buttons.A);
            yield return driver.Press(Buttons.A);
        }

        /// <summary>
        /// The Button item, then the entry that many rows down the button list, then its answer.
        /// </summary>
        static IEnumerable AssignButton(CGameDriver driver, int iRows, Buttons answer)
        {
            yield return driver.Press(Buttons.A);
            yield return driver.OnTop<ButtonAssignmentScreen>();
            // With iRows at 0 the answer goes to the first entry, which ButtonScript calls None.
            for (int i = 0; i < iRows; i++)
            {
                yield return driver.Press(Buttons.DPadDown);
            }
            // A confirms the focused entry and B cancels; either way the script then waits to be
            // back on the drum settings screen.
            yield return driver.Press(answer);
            yield return driver.OnTop<DrumsetSettingsScreen>();
        }

        /// <summary>
        /// Raises the pitch slider of the drum being edited.
        /// </summary>
        static IEnumerable RaisePitch(CGameDriver driver)
        {
            yield return driver.Press(Buttons.DPadDown);
            // Forty frames pass on the slider row before the hold starts.
            yield return 40;
            // The button is held for twenty frames rather than pressed. A held button keeps moving
            // the slider, so the pitch ends above its starting 50.
            CVirtualPad.Set(Buttons.DPadRight, true);
            yield return 20;
            CVirtualPad.Set(Buttons.DPadRight, false);
            yield return 2;
        }

        static IEnumerable ButtonScript(CGameDriver driver)
        {
            yield return ToHiHat(driver);
            // Four rows down reach the item whose A opens ButtonAssignmentScreen, as AssignButton
            // expects.
            for (int i = 0; i < 4; i++)
            {
                yield return driver.Press(Buttons.DPadDown);
            }

            // "A (1)" is the row under "None": the hi-hat takes A, the kick the hi-hat's X.
            yield return AssignButton(driver, 1, Buttons.A);
            Assert.Equal(CDrumSetSettings.DrumTypes.DRUM_TYPE_HIHAT_CLOSE, CDrumSetSettings.ControllerDrums[CDrumSetSettings.DrumControls.CNTL_A1]);
            // The swap moves the kick onto X, so the two drums trade controls and no control is
            // left empty.
            Assert.Equal(CDrumSetSettings.DrumTypes.DRUM_TYPE_KICK1, CDrumSetSettings.ControllerDrums[CDrumSetSettings.DrumControls.CNTL_X1]);

            // Cancel changes nothing.
            yield return AssignButton(driver, 3, Buttons.B);
            Assert.Equal(CDrumSetSettings.DrumTypes.DRUM_TYPE_HIHAT_CLOSE, CDrumSetSettings.ControllerDrums[CDrumSetSettings.DrumControls.CNTL_A1]);

            // None unmaps the hi-hat.
            yield return AssignButton(driver, 0, Buttons.A);
            // The check is on the values, so no control at all still plays the hi-hat, not just
            // A1.
            Assert.DoesNotContain(CDrumSetSettings.DrumTypes.DRUM_TYPE_HIHAT_CLOSE, CDrumSetSettings.ControllerDrums.Values);

            // Leaving the kit saves the controls; they are there again at the next start.
            yield return driver.Press(Buttons.B);
            yield return driver.Press(Buttons.B);
            // Five frames let both screens close and the save run before storage is read.
            yield return 5;
            // Initialize reloads the settings, so the asserts below check what leaving the kit
            // saved rather than the map still in memory.
            CDrumSetSettings.Initialize();
            // An unmapped control is absent from the map rather than mapped to some empty value.
            Assert.False(CDrumSetSettings.ControllerDrums.ContainsKey(CDrumSetSettings.DrumControls.CNTL_A1));
            Assert.Equal(CDrumSetSettings.DrumTypes.DRUM_TYPE_KICK1, CDrumSetSettings.ControllerDrums[CDrumSetSettings.DrumControls.CNTL_X1]);
        }

        static IEnumerable SaveScript(CGameDriver driver)
        {
            // This turns trial mode off so that saving is allowed. TrialSaveScript leaves it alone
            // and gets the purchase offer instead.
            Guide.SimulateTrialMode = false;
            yield return ToHiHat(driver);
            yield return RaisePitch(driver);

            // The keyboard answers with the drum's own name, so the new drum gets a number.
            yield return driver.Press(Buttons.X);
            yield return driver.OnTop<MessageBoxScreen>();
            // The new drum's name is the original name with " 2" added, the same numbering
            // DrumSetSettingsTests checks for taken names.
            Assert.Equal("New drum created: hihat_close1 2", CGameDriver.Field<string>(driver.Top, "m_strMessage"));
            yield return driver.Press(Buttons.A);
            yield return driver.OnTop<DrumsetSettingsScreen>();

            // A second X saves the kit, which now refers to the new drum.
            yield return driver.Press(Buttons.X);
            yield return driver.OnTop<MessageBoxScreen>();
            Assert.Equal("New drumset created: Standard1 2", CGameDriver.Field<string>(driver.Top, "m_strMessage"));
            yield return driver.Press(Buttons.A);
            yield return driver.OnTop<DrumsetSettingsScreen>();
            // The saved kit becomes the active one under its new name.
            Assert.Equal("Standard1 2", CDrumSetSettings.ActiveDrumSet.Name);

            CDrumSetSettings.Initialize();
            // The cast checks that the drum was saved as a hi-hat and loads back as one.
            CHiHatDrum saved = (CHiHatDrum)CDrumSetSettings.AllDrums["hihat_close1 2"];
            Assert.True(saved.Pitch > 50);
            // Same, not Equal: the reloaded kit refers to the very drum object loaded under that
            // name.
            Assert.Same(saved, CDrumSetSettings.AllDrumSets["Standard1 2"].GetDrum(CDrumSetSettings.DrumTypes.DRUM_TYPE_HIHAT_CLOSE));
            // The edit went into the new drum only; the system drum keeps pitch 50.
            Assert.Equal(50, CDrumSetSettings.AllDrums["hihat_close1"].Pitch);
        }

        static IEnumerable TrialSaveScript(CGameDriver driver)
        {
            yield return ToHiHat(driver);
            yield return RaisePitch(driver);
            yield return driver.Press(Buttons.X);
            yield return driver.OnTop<MessageBoxScreen>();
            // In trial mode X offers the purchase instead of saving.
            Assert.StartsWith("Save new drums in the full version", CGameDriver.Field<string>(driver.Top, "m_strMessage"));
            yield return driver.Press(Buttons.A);
            yield return driver.OnTop<MessageBoxScreen>();
            // Accepting the offer still ends in refusal, as the main menu's purchase entry does in
            // MenuTests.
            Assert.StartsWith("Not allowed", CGameDriver.Field<string>(driver.Top, "m_strMessage"));
            // Nothing was saved, so no numbered drum was added.
            Assert.DoesNotContain("hihat_close1 2", CDrumSetSettings.AllDrums.Keys);
        }

        static IEnumerable DiscardScript(CGameDriver driver)
        {
            Guide.SimulateTrialMode = false;
            yield return ToHiHat(driver);

            // Another hi-hat from the drum list changes the working copy of the kit.
            yield return driver.Press(Buttons.A);
            yield return driver.OnTop<ListMenuScreen>();
            // One row down in the drum list picks another drum for the hi-hat slot.
            yield return driver.Press(Buttons.DPadDown);
            yield return driver.Press(Buttons.A);
            yield return driver.OnTop<DrumsetSettingsScreen>();
            yield return driver.Press(Buttons.B);
            // The second B leaves the changed kit, which brings up the question instead of leaving
            // at once.
            yield return driver.Press(Buttons.B);
            yield return driver.OnTop<MessageBoxScreen>();
            Assert.StartsWith("Drum set modifications will be lost", CGameDriver.Field<string>(driver.Top, "m_strMessage"));
            yield return driver.Press(Buttons.A);
            yield return driver.OnTop<DrumsetSettingsScreen>();
            // Same: after the changes are discarded, the active kit is the stored Standard1 object
            // itself, not the edited working copy.
            Assert.Same(CDrumSetSettings.AllDrumSets["Standard1"], CDrumSetSettings.ActiveDrumSet);
        }

        static IEnumerable KitPreviewScript(CGameDriver driver)
        {
            yield return ToConfiguration(driver);
            // The player is read before the list opens, so the same instance can be checked while
            // the list is shown and after it closes.
            CDrumAudioPlayer preview = CGameDriver.Field<CDrumAudioPlayer>(driver.Top, "m_DrumLoopPlayer");
            yield return driver.Press(Buttons.A);
            yield return driver.OnTop<ListMenuScreen>();
            // The preview starts as soon as the list opens on its first kit, with no extra press.
            Assert.True(preview.IsRunning);
            // Every hit step uses a drum of Standard1, so the preview plays the focused kit rather
            // than the active one's cues by name.
            Assert.All(preview.Steps.Where(step => step.Action == CDrumStep.StepAction.STEP_HIT),
                       step => Assert.Contains(CDrumSetSettings.AllDrums[step.DrumName], CDrumSetSettings.AllDrumSets["Standard1"].Drums.Values));
            yield return driver.Press(Buttons.B);
            yield return driver.OnTop<DrumsetSettingsScreen>();
            // The wait ends only when the preview stops. If it never stops, the driver's deadline
            // throws and the test fails.
            yield return (Func<bool>)(() => !preview.IsRunning);
        }
    }
}
