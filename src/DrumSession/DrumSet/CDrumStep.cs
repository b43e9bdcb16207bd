namespace DrumSession.DrumSet
{
    /// <summary>
    /// One step of a drum beat played by CDrumAudioPlayer: either a pause of DelayTime
    /// milliseconds or a hit of the drum named DrumName.
    /// </summary>
    public class CDrumStep
    {
        /// <summary>
        /// STEP_DELAY waits, STEP_HIT plays a drum at once.
        /// </summary>
        public enum StepAction { STEP_DELAY, STEP_HIT }

        StepAction m_Action;
        int m_iDelayTime;
        string m_strDrumName;

        /// <summary>
        /// Get/Setter for what this step does.
        /// </summary>
        public StepAction Action
        {
            get { return m_Action; }
            set { m_Action = value; }
        }

        /// <summary>
        /// Get/Setter for the pause of a delay step, in milliseconds.
        /// </summary>
        public int DelayTime
        {
            get { return m_iDelayTime; }
            set { m_iDelayTime = value; }
        }

        /// <summary>
        /// Get/Setter for the drum a hit step plays, a key of CDrumSetSettings.AllDrums.
        /// </summary>
        public string DrumName
        {
            get { return m_strDrumName; }
            set { m_strDrumName = value; }
        }
    }
}
