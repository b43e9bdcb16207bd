/*
 * Starts Sound's audio engine and plays every member of Sound.SoundsEnum by its name. For each cue
 * it checks that it is playing and that a DrumVol set on the cue reads back, and it stops the cue
 * before the next one.
 */
using System;
using DrumSession.Sounds;
using Microsoft.Xna.Framework.Audio;
using Xunit;

namespace DrumSession.Tests
{
    /// <summary>
    /// The XACT banks behind every drum (OpenAL's null output where there is no sound device).
    /// </summary>
    public class SoundTests
    {
        [Fact]
        public void EveryCuePlaysAndTakesTheDrumVariables()
        {
            Sound.Initialize();
            Assert.NotNull(Sound.audioEngine);
            Sound.SetVolumes(1, 1, 5);

            foreach (Sound.SoundsEnum sound in Enum.GetValues(typeof(Sound.SoundsEnum)))
            {
                // Play is given 50, 50 and 0, the same values as the initial DrumVol, DrumPitch
                // and DrumReverb in the generated global settings.
                Cue cue = Sound.Play(sound.ToString(), 50, 50, 0);
                // The member's name is the failure message, so a failing run names the cue that
                // did not play.
                Assert.True(cue.IsPlaying, sound.ToString());
                cue.SetVariable("DrumVol", 80);
                cue.SetVariable("DrumPitch", 20);
                Assert.Equal(80, cue.GetVariable("DrumVol"));
                Sound.StopSoundCue(cue);
            }
        }
    }
}
