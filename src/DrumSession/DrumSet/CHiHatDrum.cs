namespace DrumSession.DrumSet
{
    /// <summary>
    /// Hi-hat with two cues: the base cue is the closed sound, typed HIHAT_CLOSE. IsClosed starts
    /// false and is not tied to DrumType.
    /// </summary>
    class CHiHatDrum : CDrum
    {
        bool m_bIsClosed;
        string m_openedSoundCue;

        public bool IsClosed
        {
            get { return m_bIsClosed; }
            set { m_bIsClosed = value; }
        }

        public string OpenedSoundCue
        {
            get { return m_openedSoundCue; }
            set { m_openedSoundCue = value; }
        }

        /// <summary>
        /// Constructor takes in a closed even number beat, not to be confused
        /// with closed drum, which is the beat on beat with bass drum.
        /// </summary>
        public CHiHatDrum(string soundCue, string openedSoundCue) : 
            base(soundCue, CDrumSetSettings.DrumTypes.DRUM_TYPE_HIHAT_CLOSE)
        {
            m_openedSoundCue = openedSoundCue;
        }
    }
}
