/*
 * Holds the game's options in one shared instance that callers reach through Default. The private
 * constructor stops other code from making a second copy, so every reader sees the same fullscreen
 * flag, volumes, visual effect and safe-area rectangle. Screen size comes from constants and has
 * no setter. The settable properties store what they are given with no range or value checks.
 */
using System;
using Microsoft.Xna.Framework;


namespace DrumSession.Helpers
{
    [Serializable()]
    class GameSettings
    {
        /// <summary>
        /// Created when the type initializes, so Default never returns null and needs no lazy
        /// setup.
        /// </summary>
        static GameSettings defaultInstance = new GameSettings();

        private GameSettings() { }

        public static GameSettings Default
        {
            get
            {
                return GameSettings.defaultInstance;
            }
        }

        // default values:
        private bool m_bFullscreen = true;
        /// <summary>
        /// Starting volumes, used until a setter changes them; the setters store any float,
        /// including values below zero.
        /// </summary>
        private float m_fSoundVolume = 1.0f;
        private float m_fMusicVolume = 1.0f;
        /// <summary>
        /// Drum volume starts at 5.0, well above the 1.0 of sound and music, so a drum-specific
        /// scale cannot be assumed to be 0 to 1.
        /// </summary>
        private float m_fDrumVolume = 5.0f;
        /// <summary>
        /// Meant to hold one of the VE_ names declared below, but the setter accepts any string.
        /// </summary>
        private string m_visualEffect = VE_DOTS;
        /// <summary>
        /// Stays at the default Rectangle until SafeArea is assigned.
        /// </summary>
        private Rectangle m_recSafeArea;

        //Soundeffects
        public enum DrumSetEnum
        {
            HIPHOP_DRUM,
            JAZZ_DRUM,
            POWER_DRUM,
            STANDARD_DRUM,
            TECHNO_DRUM,
        }

        public bool Fullscreen
        {
            get
            {
                return m_bFullscreen;
            }
            set
            {
                m_bFullscreen = value;
            }
        }

        /// <summary>
        /// Fixed at 1280 by 720, a 16:9 size; the read-only properties below always return these
        /// values.
        /// </summary>
        private const int SCREEN_WIDTH = 1280;
        private const int SCREEN_HEIGHT = 720;
        public int ScreenWidth
        {
            get
            {
                return SCREEN_WIDTH;
            }
        }
        public int ScreenHeight
        {
            get
            {
                return SCREEN_HEIGHT;
            }
        }

        public float SoundVolume
        {
            get
            {
                return m_fSoundVolume;
            }
            set
            {
                m_fSoundVolume = value;
            }
        }

        public float MusicVolume
        {
            get
            {
                return m_fMusicVolume;
            }
            set
            {
                m_fMusicVolume = value;
            }
        }

        public float DrumVolume
        {
            get
            {
                return m_fDrumVolume;
            }
            set
            {
                m_fDrumVolume = value;
            }
        }

        public string CurrentVisualEffect
        {
            get
            {
                return m_visualEffect;
            }
            set
            {
                m_visualEffect = value;
            }
        }

        public Rectangle SafeArea
        {
            get
            {
                return m_recSafeArea;
            }
            set
            {
                m_recSafeArea = value;
            }
        }

        public const string VE_FLARE = "Sun Flare";
        public const string VE_DOTS = "Dots";
        public const string VE_FIREWORKS = "Fireworks";
        public const string VE_PAINTS = "Paints";
        public const string VE_RANDOM = "Random";

        /// <summary>
        /// Begins with a space so it can be appended directly after other text.
        /// </summary>
        public const string TRIAL_MODE_INFO = " (Full Version Only)";

        public const double HELP_TIME = 1.5;
    }
}
