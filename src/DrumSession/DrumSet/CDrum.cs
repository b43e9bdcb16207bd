using DrumSession.Sounds;

namespace DrumSession.DrumSet
{
    /// <summary>
    /// Represents a drum that contains both visual and sound representations.
    /// </summary>
    public class CDrum
    {
        /// <summary>
        /// Pitch and volume defaults are passed unchanged to Sound.Play by CDrumAudioPlayer, so
        /// they must be in whatever range that call accepts.
        /// </summary>
        const float DEFAULT_PITCH = 50.0f;
        const float DEFAULT_VOLUME = 50.0f;
        const float DEFAULT_REVERB = 0.0f;
        const float DEFAULT_INTENSITY = 0.5f;

        /// <summary>
        /// The default cue is the enum member's name as a string, so renaming that member changes
        /// the cue looked up.
        /// </summary>
        string m_Cue = Sound.SoundsEnum.snaredrum_standard1.ToString();
        string m_strName;
        float m_fReverb;
        bool m_bHit;
        CDrumSetSettings.DrumTypes m_DrumType = CDrumSetSettings.DrumTypes.DRUM_TYPE_SNARE;
        float m_fPitch = DEFAULT_PITCH;
        float m_fVolume = DEFAULT_VOLUME;
        float m_fIntensity = DEFAULT_INTENSITY;

        /// <summary>
        /// Constructor that initializes the drum to a single cue defaults
        /// to the snare drum.
        /// </summary>
        public CDrum()
        {
            // Name starts out equal to the cue. Setting SoundCue later does not update Name.
            m_strName = m_Cue;
        }


        /// <summary>
        /// Cue constructor
        /// </summary>
        /// <param name="soundCue"></param>
        public CDrum(string soundCue, CDrumSetSettings.DrumTypes drumType)
        {
            m_Cue = soundCue;
            m_strName = m_Cue;
            // The type is set independently of the cue; nothing here checks that the two match.
            m_DrumType = drumType;
        }


        /// <summary>
        /// Get/Setter for the drum type.
        /// </summary>
        public CDrumSetSettings.DrumTypes DrumType
        {
            get { return m_DrumType; }
            set { m_DrumType = value; }
        }

        /// <summary>
        /// Get/Setter for whether drum has been hit or not.
        /// This triggers showing animation..
        /// </summary>
        public bool IsHit
        {
            get { return m_bHit; }
            // Nothing in this class resets the flag; whoever sets it is responsible for clearing
            // it after the animation.
            set { m_bHit = value; }
        }


        /// <summary>
        /// Get/Setter for simple <string> drum name.
        /// </summary>
        public string Name
        {
            get { return m_strName; }
            set { m_strName = value; }
        }

        
        /// <summary>
        /// Get/Setter for the pitch property.
        /// </summary>
        public float Pitch
        {
            get
            {
                return m_fPitch;
            }
            set
            {
                m_fPitch = value;
            }
        }


        /// <summary>
        /// Get/Setter for the sound cue name.
        /// </summary>
        public string SoundCue
        {
            get
            {
                return m_Cue;
            }
            set
            {
                m_Cue = value;
            }
        }

        /// <summary>
        /// Get/Setter for the volume property.
        /// </summary>
        public float Volume
        {
            get
            {
                return m_fVolume;
            }
            set
            {
                m_fVolume = value;
            }
        }


        /// <summary>
        /// Get/Setter for the reverb property.
        /// </summary>
        public float Reverb
        {
            get
            {
                return m_fReverb;
            }
            set
            {
                m_fReverb = value;
            }
        }


        /// <summary>
        /// Get/Setter for the intensity property.
        /// </summary>
         public float Intensity
        {
            get
            {
                return m_fIntensity;
            }
            set
            {
                m_fIntensity = value;
            }
        }
    }  // class
}
