/*
 * These tests call the kit logic in the test process itself, with no game running. xUnit makes a
 * new instance for each test, so the constructor gives each one its own empty storage folder
 * through XDG_DATA_HOME and then loads the settings. The variable is process-wide, so this relies
 * on the assembly attribute that runs the tests one at a time. Saves are checked by calling
 * Initialize again and reading what comes back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using DrumSession.DrumSet;
using Xunit;

namespace DrumSession.Tests
{
    /// <summary>
    /// The drum kit logic under play, the options and the configuration: the drum and kit data,
    /// the player's storage, the working copy and the beats.
    /// </summary>
    public class DrumSetSettingsTests
    {
        public DrumSetSettingsTests()
        {
            // This is the same variable that CGameDriver.Run sets for its child processes, read
            // here by the in-process saves.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "DrumSessionTests", Guid.NewGuid().ToString()));
            // It loads from a folder that has just been named and is still empty, so only the
            // system drums and kits are there.
            CDrumSetSettings.Initialize();
        }

        [Fact]
        public void SystemDrumsAreTypedByTheirCueAndEveryKitHasEachType()
        {
            // Each drum's type follows from its cue name: a "crash2" cue is typed CRASH2 and a
            // jazz medium tom is TOM_MID. A cue with no drum slot, such as the triangle, is typed
            // OTHER.
            Assert.Equal(CDrumSetSettings.DrumTypes.DRUM_TYPE_CRASH2, CDrumSetSettings.AllDrums["crash2_big"].DrumType);
            Assert.Equal(CDrumSetSettings.DrumTypes.DRUM_TYPE_KICK2, CDrumSetSettings.AllDrums["kickdrum2_power"].DrumType);
            Assert.Equal(CDrumSetSettings.DrumTypes.DRUM_TYPE_TOM_MID, CDrumSetSettings.AllDrums["tom_jazz_medium"].DrumType);
            Assert.Equal(CDrumSetSettings.DrumTypes.DRUM_TYPE_OTHER, CDrumSetSettings.AllDrums["triangle"].DrumType);
            // The open hi-hat sound belongs to the closed hi-hat as its second cue and is not a
            // drum of its own.
            Assert.Equal("hihat_open", ((CHiHatDrum)CDrumSetSettings.AllDrums["hihat_close2"]).OpenedSoundCue);
            Assert.DoesNotContain("hihat_open", CDrumSetSettings.AllDrums.Keys);
            Assert.DoesNotContain("menu_move", CDrumSetSettings.AllDrums.Keys);

            // There are five system kits, and Standard1 is active at the start.
            Assert.Equal(5, CDrumSetSettings.AllDrumSets.Count);
            Assert.Equal("Standard1", CDrumSetSettings.ActiveDrumSet.Name);
            foreach (CDrumSet drumSet in CDrumSetSettings.AllDrumSets.Values)
            {
                // The sorted keys equal the full list of enum values, so each kit has exactly one
                // drum for every type, none missing and none extra.
                Assert.Equal(Enum.GetValues(typeof(CDrumSetSettings.DrumTypes)).Cast<CDrumSetSettings.DrumTypes>(),
                             drumSet.Drums.Keys.OrderBy(type => type));
                // Each drum is stored under the type it reports itself.
                Assert.All(drumSet.Drums, kvp => Assert.Equal(kvp.Key, kvp.Value.DrumType));
            }
        }

        [Fact]
        public void SavedDrumKitAndControlsAreThereAgainAfterInitialize()
        {
            CDrum drum = new CDrum("snaredrum_power2", CDrumSetSettings.DrumTypes.DRUM_TYPE_SNARE);
            // 70 differs from the default pitch of 50, so the reload below shows the saved value.
            drum.Pitch = 70;
            Assert.True(CDrumSetSettings.SaveUserDrum(drum, "My Snare"));
            // The test adds the drum to AllDrums itself before a kit refers to it.
            CDrumSetSettings.AllDrums.Add(drum.Name, drum);

            CDrumSet drumSet = new CDrumSet(CDrumSetSettings.ActiveDrumSet);
            // AddDrum puts the drum in the copy's snare slot, replacing the one taken from the
            // active kit.
            drumSet.AddDrum(drum);
            Assert.True(CDrumSetSettings.SaveUserDrumset(drumSet, "My Kit"));

            // One control is unmapped, one remapped, and the pedal moved, so that all three kinds
            // of change are saved.
            CDrumSetSettings.ControllerDrums.Remove(CDrumSetSettings.DrumControls.CNTL_LS1);
            CDrumSetSettings.ControllerDrums[CDrumSetSettings.DrumControls.CNTL_B1] = CDrumSetSettings.DrumTypes.DRUM_TYPE_HIHAT_FOOT;
            CDrumSetSettings.HiHatPedalControl = CDrumSetSettings.DrumControls.CNTL_B1;
            Assert.True(CDrumSetSettings.SaveControlSettings());

            // A name already taken gets a number.
            CDrum other = new CDrum("snaredrum_rim", CDrumSetSettings.DrumTypes.DRUM_TYPE_SNARE);
            Assert.True(CDrumSetSettings.SaveUserDrum(other, "My Snare"));
            Assert.Equal("My Snare 2", other.Name);

            CDrumSetSettings.Initialize();
            CDrum saved = CDrumSetSettings.AllDrums["My Snare"];
            Assert.Equal(70, saved.Pitch);
            Assert.Equal("snaredrum_power2", saved.SoundCue);
            // Same: after the reload, the saved kit refers to the loaded drum object and not to a
            // separate copy.
            Assert.Same(saved, CDrumSetSettings.AllDrumSets["My Kit"].GetDrum(CDrumSetSettings.DrumTypes.DRUM_TYPE_SNARE));
            Assert.Equal("snaredrum_rim", CDrumSetSettings.AllDrums["My Snare 2"].SoundCue);
            Assert.Equal(CDrumSetSettings.DrumTypes.DRUM_TYPE_HIHAT_FOOT, CDrumSetSettings.ControllerDrums[CDrumSetSettings.DrumControls.CNTL_B1]);
            Assert.False(CDrumSetSettings.ControllerDrums.ContainsKey(CDrumSetSettings.DrumControls.CNTL_LS1));
            Assert.Equal(CDrumSetSettings.DrumControls.CNTL_B1, CDrumSetSettings.HiHatPedalControl);
        }

        [Fact]
        public void SavesReturnFalseWhenTheStorageCannotBeWritten()
        {
            string strRoot = Path.Combine(Path.GetTempPath(), "DrumSessionTests", Guid.NewGuid().ToString());
            Directory.CreateDirectory(strRoot);
            // A plain file takes the DrumSession name under the storage root, so the saves cannot
            // make their folder there.
            File.WriteAllText(Path.Combine(strRoot, "DrumSession"), "not a folder");
            // This is set after the constructor's Initialize, so only the saves see the blocked
            // root.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", strRoot);

            // Each save reports failure by returning false rather than throwing.
            Assert.False(CDrumSetSettings.SaveUserDrum(new CDrum(), "Lost"));
            Assert.False(CDrumSetSettings.SaveUserDrumset(new CDrumSet(CDrumSetSettings.ActiveDrumSet), "Lost"));
            Assert.False(CDrumSetSettings.SaveControlSettings());
        }

        [Fact]
        public void WorkingCopyEditsLeaveTheOriginalKitAlone()
        {
            CDrumSet original = CDrumSetSettings.ActiveDrumSet;
            CDrumSet copy = new CDrumSet(original);
            // The copy's snare is swapped; the original should keep its own.
            copy.RemoveDrum(CDrumSetSettings.DrumTypes.DRUM_TYPE_SNARE);
            copy.AddDrum(CDrumSetSettings.AllDrums["snaredrum_power1"]);

            // The copy keeps the kit's name until it is saved under a new one.
            Assert.Equal(original.Name, copy.Name);
            Assert.Equal("snaredrum_standard1", original.GetDrum(CDrumSetSettings.DrumTypes.DRUM_TYPE_SNARE).Name);
            Assert.Equal("snaredrum_power1", copy.GetDrum(CDrumSetSettings.DrumTypes.DRUM_TYPE_SNARE).Name);
            // Same: untouched slots share the drum objects with the original, so the copy is
            // shallow at the drum level.
            Assert.Same(original.GetDrum(CDrumSetSettings.DrumTypes.DRUM_TYPE_KICK1), copy.GetDrum(CDrumSetSettings.DrumTypes.DRUM_TYPE_KICK1));
        }

        [Fact]
        public void BeatsPlayOnlyDrumsOfTheNamedKit()
        {
            CDrumSet jazz = CDrumSetSettings.AllDrumSets["Jazz"];
            foreach (Action<CDrumAudioPlayer, string> beat in new Action<CDrumAudioPlayer, string>[]
                { CDrumLoops.InitializeJazzBeat, CDrumLoops.InitializeBluesBeat, CDrumLoops.InitializeStandardBeat })
            {
                CDrumAudioPlayer player = new CDrumAudioPlayer();
                // Every beat builder is given the kit name "Jazz", including the blues and
                // standard beats.
                beat(player, "Jazz");
                List<CDrumStep> hits = player.Steps.Where(step => step.Action == CDrumStep.StepAction.STEP_HIT).ToList();
                Assert.NotEmpty(hits);
                // Each hit names a drum that is in the Jazz kit, whichever beat built the steps.
                Assert.All(hits, step => Assert.Contains(CDrumSetSettings.AllDrums[step.DrumName], jazz.Drums.Values));
                // At least one positive delay ensures the steps are not all hits fired at once.
                Assert.Contains(player.Steps, step => step.Action == CDrumStep.StepAction.STEP_DELAY && step.DelayTime > 0);
            }
        }

        [Fact]
        public void DelayStepWaitsBeforeTheNextStep()
        {
            CDrumAudioPlayer player = new CDrumAudioPlayer();
            CDrumStep delay = new CDrumStep();
            delay.Action = CDrumStep.StepAction.STEP_DELAY;
            delay.DelayTime = 400;
            player.Steps.Add(delay);

            // Play runs the steps while the test thread sleeps, so IsRunning can be read during
            // the delay.
            player.Play();
            // At 200 ms the 400 ms delay is half done; at 700 ms it has ended, leaving 300 ms of
            // margin for the player to stop.
            Thread.Sleep(200);
            Assert.True(player.IsRunning);
            Thread.Sleep(500);
            Assert.False(player.IsRunning);
        }
    }
}
