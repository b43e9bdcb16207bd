/*
 * Plays the drums on the gameplay screen by holding virtual pad buttons through CVirtualPad and
 * awaiting conditions through CGameDriver. It checks which drum is hit, which cues start, and
 * which particle systems fill the four effect slots for each visual style. It also checks the
 * hi-hat pedal, the RightShoulder modifier and the rule that controller 2's controls are ignored.
 * Cues started by a hit are found by comparing CGameDriver.PlayingCues before and after.
 * RulesScript rewrites entries of the static CDrumSetSettings.ControllerDrums map, and StyleScript
 * sets GameSettings.Default.CurrentVisualEffect before entering gameplay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DrumSession.DrumSet;
using DrumSession.Helpers;
using GameStateManagement;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using ParticleSample;
using Xunit;

namespace DrumSession.Tests
{
    /// <summary>
    /// Playing the drums on the gameplay screen, its effects and the rules of the kit's
    /// controls.
    /// </summary>
    public class PlayTests
    {
        [Fact]
        public void PadPressPlaysTheMappedDrumAndFiresItsEffect()
        {
            CGameDriver.Run(PlayScript);
        }

        [Theory]
        [InlineData("Dots", "DOTS1 DOTS3 DOTS2 DOTS4")]
        [InlineData("Fireworks", "FIREWORKS1 FIREWORKS2 FIREWORKS3 FIREWORKS4")]
        [InlineData("Paints", "PAINT1 PAINT2 PAINT3 PAINT4")]
        [InlineData("Sun Flare", "HORIZON FLARE FLARE2 FLARE3")]
        [InlineData("Random", "DOTS3 FLARE3 PAINT2 FIREWORKS4")]
        public void EachVisualStyleShowsItsFourSystems(string style, string systems)
        {
            // The style and its four expected system names travel as one "style|names" argument,
            // which StyleScript splits back apart.
            CGameDriver.Run(StyleScript, style + "|" + systems);
        }

        [Fact]
        public void PedalCymbalAndSecondControllerRules()
        {
            CGameDriver.Run(RulesScript);
        }

        /// <summary>
        /// The order of the slot fields matches the order of the names in each style's expected
        /// list: index i of one pairs with index i of the other.
        /// </summary>
        static readonly string[] SLOTS = { "m_PrimaryParticle", "m_SecondaryParticle", "m_ThirdParticle", "m_FourthParticle" };

        /// <summary>
        /// The drum's cue among the cues started while the condition was awaited.
        /// </summary>
        static IEnumerable HitAndWait(Buttons button, CDrum drum, List<Cue> started)
        {
            // Cues already playing are recorded before the press, so Except leaves only the cues
            // started while the hit was awaited.
            List<Cue> before = CGameDriver.PlayingCues();
            CVirtualPad.Set(button, true);
            yield return (Func<bool>)(() => drum.IsHit);
            started.AddRange(CGameDriver.PlayingCues().Except(before));
            CVirtualPad.Set(button, false);
            // The button is released before the final yield, so the next press in a caller starts
            // from a released pad.
            yield return 2;
        }

        static IEnumerable PlayScript(CGameDriver driver)
        {
            yield return MenuTests.ToGameplay(driver);
            GameplayScreen gameplay = (GameplayScreen)driver.Top;
            CDrum kick = CDrumSetSettings.ActiveDrumSet.Drums[CDrumSetSettings.DrumTypes.DRUM_TYPE_KICK1];
            List<Cue> started = new List<Cue>();

            CVirtualPad.Set(Buttons.A, true);
            yield return (Func<bool>)(() => kick.IsHit);
            // No snapshot is taken here, so every playing cue counts; only the kick's cue among
            // them is required.
            started.AddRange(CGameDriver.PlayingCues());
            // The kick's burst goes to the third slot, and the primary slot stays idle.
            Assert.True(CGameDriver.Field<ParticleSystem>(gameplay, "m_ThirdParticle").Active);
            Assert.False(CGameDriver.Field<ParticleSystem>(gameplay, "m_PrimaryParticle").Active);
            Assert.Contains(started, cue => cue.Name == kick.SoundCue);
            yield return null;
            // IsHit lasts only one step: one yield later it is false even though A is still held.
            Assert.False(kick.IsHit);
            CVirtualPad.Set(Buttons.A, false);

            // A background burst comes every sixth second.
            yield return (Func<bool>)(() => Enumerable.Range(1, 7).Any(i =>
                CGameDriver.Field<ParticleSystem>(gameplay, "m_BackgroundParticle" + i).Active));

            // The trial overlay shows once the trial time is over.
            Assert.False(CGameDriver.Field<bool>(gameplay, "m_bShowTrialModeInfo"));
            // Setting the private expiry time to now by reflection ends the trial time at once;
            // after the driver's pause of 2 the overlay flag must be set.
            typeof(GameplayScreen).GetField("m_TrialExpireTime", System.Reflection.BindingFlags.Instance |
                System.Reflection.BindingFlags.NonPublic).SetValue(gameplay, DateTime.Now);
            yield return 2;
            Assert.True(CGameDriver.Field<bool>(gameplay, "m_bShowTrialModeInfo"));
        }

        static IEnumerable StyleScript(CGameDriver driver)
        {
            string[] parts = driver.Argument.Split('|');
            // The style is set before gameplay opens, because the slots are compared right after
            // the screen comes on top.
            GameSettings.Default.CurrentVisualEffect = parts[0];
            yield return MenuTests.ToGameplay(driver);
            GameplayScreen gameplay = (GameplayScreen)driver.Top;
            Dictionary<string, ParticleSystem> effects = CGameDriver.Field<Dictionary<string, ParticleSystem>>(gameplay, "m_ParticleEffects");

            string[] systems = parts[1].Split(' ');
            for (int i = 0; i < 4; i++)
            {
                // Assert.Same compares by reference with the dictionary's instances, so a system
                // of the same type in the wrong slot still fails.
                Assert.Same(effects[systems[i]], CGameDriver.Field<ParticleSystem>(gameplay, SLOTS[i]));
            }

            // X plays the hi-hat, whose effect is the first slot's.
            ParticleSystem primary = CGameDriver.Field<ParticleSystem>(gameplay, SLOTS[0]);
            // A throwaway cue list is passed because this script only checks the effect, not the
            // sound.
            yield return HitAndWait(Buttons.X, CDrumSetSettings.ActiveDrumSet.Drums[CDrumSetSettings.DrumTypes.DRUM_TYPE_HIHAT_CLOSE], new List<Cue>());
            Assert.True(primary.Active);

            if (parts[0] == "Random")
            {
                // Idle slots are redrawn from all sixteen systems, the last one included.
                yield return (Func<bool>)(() => !primary.Active);
                HashSet<ParticleSystem> seen = new HashSet<ParticleSystem>();
                // The private redraw is invoked 400 times with one null argument, and the contents
                // of all four slots are collected after each call: 1600 draws in all.
                System.Reflection.MethodInfo redraw = typeof(GameplayScreen).GetMethod("UpdateRandomParticleSelection",
                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                for (int i = 0; i < 400; i++)
                {
                    redraw.Invoke(gameplay, new object[] { null });
                    seen.UnionWith(SLOTS.Select(slot => CGameDriver.Field<ParticleSystem>(gameplay, slot)));
                }
                Assert.Equal(16, seen.Count);
            }
        }

        static IEnumerable RulesScript(CGameDriver driver)
        {
            yield return MenuTests.ToGameplay(driver);
            Dictionary<CDrumSetSettings.DrumTypes, CDrum> drums = CDrumSetSettings.ActiveDrumSet.Drums;
            CHiHatDrum hiHat = (CHiHatDrum)drums[CDrumSetSettings.DrumTypes.DRUM_TYPE_HIHAT_CLOSE];
            List<Cue> started = new List<Cue>();

            // Open hi-hat: the opened cue.
            yield return HitAndWait(Buttons.X, hiHat, started);
            // Without the pedal, X plays the open hi-hat: its OpenedSoundCue starts and its closed
            // SoundCue does not.
            Assert.False(hiHat.IsClosed);
            Assert.Contains(started, cue => cue.Name == hiHat.OpenedSoundCue);
            Assert.DoesNotContain(started, cue => cue.Name == hiHat.SoundCue);

            // The pedal held closes it; its press hits the foot hi-hat.
            started.Clear();
            CVirtualPad.Set(Buttons.LeftShoulder, true);
            yield return (Func<bool>)(() => drums[CDrumSetSettings.DrumTypes.DRUM_TYPE_HIHAT_FOOT].IsHit);
            // The driver's pause of 2 after the foot hit lets the pedal's hold register before
            // IsClosed is checked.
            yield return 2;
            Assert.True(hiHat.IsClosed);
            yield return HitAndWait(Buttons.X, hiHat, started);
            Assert.Contains(started, cue => cue.Name == hiHat.SoundCue);
            Assert.DoesNotContain(started, cue => cue.Name == hiHat.OpenedSoundCue);
            CVirtualPad.Set(Buttons.LeftShoulder, false);
            yield return 2;
            // Releasing the pedal reopens the hi-hat after the same pause.
            Assert.False(hiHat.IsClosed);

            // A with RightShoulder held is the cymbal AA, not A.
            CDrumSetSettings.ControllerDrums[CDrumSetSettings.DrumControls.CNTL_AA1] = CDrumSetSettings.DrumTypes.DRUM_TYPE_CRASH2;
            CVirtualPad.Set(Buttons.RightShoulder, true);
            // RightShoulder is held for a pause of 3 before A goes down, so the modifier is
            // already in effect at the press.
            yield return 3;
            bool bKickHit = false;
            CVirtualPad.Set(Buttons.A, true);
            // Because IsHit lasts one step, |= keeps any kick hit seen while polling; the wait
            // ends on the first CRASH2 hit.
            yield return (Func<bool>)(() => (bKickHit |= drums[CDrumSetSettings.DrumTypes.DRUM_TYPE_KICK1].IsHit) ||
                                            drums[CDrumSetSettings.DrumTypes.DRUM_TYPE_CRASH2].IsHit);
            Assert.False(bKickHit);
            CVirtualPad.Set(Buttons.A, false);
            CVirtualPad.Set(Buttons.RightShoulder, false);
            yield return 2;

            // Controller 2's controls do nothing while one controller plays.
            CDrumSetSettings.ControllerDrums[CDrumSetSettings.DrumControls.CNTL_Y2] = CDrumSetSettings.DrumTypes.DRUM_TYPE_TOM_LOW;
            bool bTomHit = false;
            CVirtualPad.Set(Buttons.Y, true);
            yield return (Func<bool>)(() => (bTomHit |= drums[CDrumSetSettings.DrumTypes.DRUM_TYPE_TOM_LOW].IsHit) ||
                                            drums[CDrumSetSettings.DrumTypes.DRUM_TYPE_CRASH].IsHit);
            Assert.False(bTomHit);
            CVirtualPad.Set(Buttons.Y, false);
        }
    }
}
