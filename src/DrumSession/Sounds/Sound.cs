/*
 * Wraps XACT audio behind static state. Initialize builds the engine from the settings file in the
 * sounds directory, loads the wave bank and then the sound bank, looks up the Default, Drums and
 * Music categories and applies the saved volumes. The play methods look cues up by name in that
 * sound bank, and SetVolumes maps three volumes onto the three categories. Initialize has to run
 * before anything else. If no audio hardware is found, the exception is swallowed, the sound bank
 * stays null, and the play and stop-music methods return without doing anything.
 */
namespace DrumSession.Sounds
{
	using System.IO;
	using System.Threading;

	using Microsoft.Xna.Framework.Audio;

	class Sound
	{
		#region Static Members
		public static AudioEngine audioEngine;
		static WaveBank waveBank;
		static SoundBank soundBank;
        static AudioCategory defaultCategory;
        static AudioCategory drumsCategory;
        static AudioCategory musicCategory;

		#endregion

		#region Constructors
		private Sound()
		{
		}
		#endregion

        /// <summary>
        /// Member names double as cue names: Play(SoundsEnum) passes the name from ToString, so
        /// menu_move plays the cue named "menu_move", and renaming a member breaks its lookup.
        /// </summary>
        public enum SoundsEnum
        {
            crash_big,
            crash_electro,
            crash_electro2,
            crash_normal,
            crash_small,
            crash_soft,
            crash_soft2,
            crash2_big,
            crash2_small,
            hihat_close1,
            hihat_close2,
            hihat_close3,
            hihat_close4,
            hihat_foot,
            hihat_open,
            kickdrum_electro,
            kickdrum_electro2,
            kickdrum_hiphop,
            kickdrum_jazz,
            kickdrum_jazz2,
            kickdrum_power1,
            kickdrum_power2,
            kickdrum_standard1,
            kickdrum_standard2,
            kickdrum_standard3,
            kickdrum_techno,
            kickdrum_techno2,
            kickdrum2_power,
            kickdrum2_standard,
            ride,
            ride2,
            ride3,
            snaredrum_electro1,
            snaredrum_electro2,
            snaredrum_electro3,
            snaredrum_electro4,
            snaredrum_electro5,
            snaredrum_power1,
            snaredrum_power2,
            snaredrum_power3,
            snaredrum_rim,
            snaredrum_standard1,
            snaredrum_standard2,
            snaredrum_standard3,
            snaredrum_standard4,
            snaredrum_standard5,
            snaredrum_soft,
            tom_electro_high,
            tom_electro_low,
            tom_electro_medium,
            tom_jazz_high,
            tom_jazz_low,
            tom_jazz_medium,
            tom_power_high,
            tom_power_low,
            tom_power_medium,
            tom_standard_high,
            tom_standard_low,
            tom_standard_medium,
            tom_synth_high,
            tom_synth_low,
            tom_synth_medium,
            conga_high,
            conga_low,
            conga_medium,
            clap,
            cowbell,
            tambo,
            triangle,
            MenuMusic,
            menu_select,
            menu_confirm,
            menu_move
        };

		#region Public Static Methods
		public static void Initialize()
		{
			try
			{
				string directory = DrumSession.Helpers.Directories.SoundsDirectory;

                // The engine is created first because both banks and the category lookups need it;
                // if this constructor throws, the assignment never happens and audioEngine keeps
                // its previous value, which is null on a first call.
                audioEngine = new AudioEngine(Path.Combine(directory, "xactDrumSessionAudio.xgs"));
                defaultCategory = audioEngine.GetCategory("Default");
                drumsCategory = audioEngine.GetCategory("Drums");
                musicCategory = audioEngine.GetCategory("Music");
                waveBank = new WaveBank(audioEngine, Path.Combine(directory, "Wave Bank.xwb"));
				if (waveBank != null)
				{
                    soundBank = new SoundBank(audioEngine, Path.Combine(directory, "Sound Bank.xsb"));
				}
                SetVolumes(DrumSession.Helpers.GameSettings.Default.SoundVolume, DrumSession.Helpers.GameSettings.Default.MusicVolume, DrumSession.Helpers.GameSettings.Default.DrumVolume);
			}
			catch (Microsoft.Xna.Framework.Audio.NoAudioHardwareException)
			{
				// Silently fail - no audio hardware
			}
		}

        /// <summary>
        /// Sets the per-hit variables before Play so the very first sound uses them, and returns
        /// the cue so the caller can stop it later with StopSoundCue; the result is null when audio
        /// did not initialize, so callers must handle a null cue.
        /// </summary>
        public static Cue Play(string soundName, float fPitch, float fVolume, float fReverb)
        {
            if (soundBank == null)
            {
                return null;
            }
            Cue hitCue = soundBank.GetCue(soundName);
            hitCue.SetVariable("DrumVol", fVolume);
            hitCue.SetVariable("DrumPitch", fPitch);
            hitCue.SetVariable("DrumReverb", fReverb);
            hitCue.Play();
            return hitCue;
        }

		public static void Play(SoundsEnum sound)
		{
            if (soundBank == null)
            {
                return;
            }
            // Fire-and-forget: PlayCue hands no cue back, so sounds started here cannot be stopped
            // individually.
            soundBank.PlayCue(sound.ToString());
		}

        public static void StopMusic()
        {
            // Music isn't managed by the soundbank - be forceful
            if (soundBank == null)
            {
                return;
            }
            // GetCue returns a new MenuMusic cue instance, which is started, left for 10 ms while
            // the calling thread is blocked, and then stopped at once.
            Cue musicCue = soundBank.GetCue("MenuMusic");
            {
                musicCue.Play(); 
                Thread.Sleep(10);
                musicCue.Stop(AudioStopOptions.Immediate);
            }
        }

        public static void StopSoundCue(Cue soundCue)
        {
            soundCue.Stop(AudioStopOptions.Immediate);
        }

        public static void SetVolumes(float soundVolume, float musicVolume, float drumVolume)
        {
            // audioEngine stays null when the engine could not be created, which also leaves the
            // categories unset, so this guard keeps the SetVolume calls off them.
            if (audioEngine != null)
            {
                // The argument order differs from the category fields: soundVolume goes to
                // Default, musicVolume to Music and drumVolume to Drums.
                defaultCategory.SetVolume(soundVolume);
                musicCategory.SetVolume(musicVolume);
                drumsCategory.SetVolume(drumVolume);
            }
        }
		#endregion
	}
}
