using System.Collections.Generic;

namespace DrumSession.DrumSet
{
    /// <summary>
    /// Drum beats for the previews: each appends one bar, played on the drums of a named kit, to
    /// a CDrumAudioPlayer.
    /// </summary>
    static class CDrumLoops
    {
        #region Public methods

        /// <summary>
        /// A swung ride pattern with the hi-hat pedal on two and four (triplet steps of 150 ms).
        /// </summary>
        public static void InitializeJazzBeat(CDrumAudioPlayer player, string drumSetName)
        {
            Dictionary<CDrumSetSettings.DrumTypes, string> pattern = new Dictionary<CDrumSetSettings.DrumTypes, string>();
            pattern.Add(CDrumSetSettings.DrumTypes.DRUM_TYPE_RIDE,       "x--x-xx--x-x");
            pattern.Add(CDrumSetSettings.DrumTypes.DRUM_TYPE_HIHAT_FOOT, "---x-----x--");
            pattern.Add(CDrumSetSettings.DrumTypes.DRUM_TYPE_KICK1,      "x-----------");
            pattern.Add(CDrumSetSettings.DrumTypes.DRUM_TYPE_SNARE,      "--------x--x");
            AddBar(player, drumSetName, pattern, 150);
        }

        /// <summary>
        /// A shuffle on the closed hi-hat, kick on one and three, snare on two and four (triplet
        /// steps of 200 ms).
        /// </summary>
        public static void InitializeBluesBeat(CDrumAudioPlayer player, string drumSetName)
        {
            Dictionary<CDrumSetSettings.DrumTypes, string> pattern = new Dictionary<CDrumSetSettings.DrumTypes, string>();
            pattern.Add(CDrumSetSettings.DrumTypes.DRUM_TYPE_HIHAT_CLOSE, "x-xx-xx-xx-x");
            pattern.Add(CDrumSetSettings.DrumTypes.DRUM_TYPE_KICK1,       "x-----x-----");
            pattern.Add(CDrumSetSettings.DrumTypes.DRUM_TYPE_SNARE,       "---x-----x--");
            AddBar(player, drumSetName, pattern, 200);
        }

        /// <summary>
        /// A straight rock beat: eighths on the closed hi-hat, a crash on one, kick and snare
        /// (eighth steps of 250 ms).
        /// </summary>
        public static void InitializeStandardBeat(CDrumAudioPlayer player, string drumSetName)
        {
            Dictionary<CDrumSetSettings.DrumTypes, string> pattern = new Dictionary<CDrumSetSettings.DrumTypes, string>();
            pattern.Add(CDrumSetSettings.DrumTypes.DRUM_TYPE_CRASH,       "x-------");
            pattern.Add(CDrumSetSettings.DrumTypes.DRUM_TYPE_HIHAT_CLOSE, "-xxxxxxx");
            pattern.Add(CDrumSetSettings.DrumTypes.DRUM_TYPE_KICK1,       "x---xx--");
            pattern.Add(CDrumSetSettings.DrumTypes.DRUM_TYPE_SNARE,       "--x---x-");
            AddBar(player, drumSetName, pattern, 250);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Appends the pattern step by step: at each 'x' a hit of that type's drum in the kit,
        /// then a delay of one step.
        /// </summary>
        private static void AddBar(CDrumAudioPlayer player, string drumSetName,
                                   Dictionary<CDrumSetSettings.DrumTypes, string> pattern, int iStepTime)
        {
            CDrumSet drumSet = CDrumSetSettings.AllDrumSets[drumSetName];
            int iSteps = 0;
            foreach (string strRow in pattern.Values)
            {
                iSteps = strRow.Length;
            }

            for (int i = 0; i < iSteps; i++)
            {
                foreach (KeyValuePair<CDrumSetSettings.DrumTypes, string> kvp in pattern)
                {
                    if (kvp.Value[i] == 'x')
                    {
                        CDrumStep hit = new CDrumStep();
                        hit.Action = CDrumStep.StepAction.STEP_HIT;
                        hit.DrumName = drumSet.GetDrum(kvp.Key).Name;
                        player.Steps.Add(hit);
                    }
                }

                CDrumStep delay = new CDrumStep();
                delay.Action = CDrumStep.StepAction.STEP_DELAY;
                delay.DelayTime = iStepTime;
                player.Steps.Add(delay);
            }
        }

        #endregion
    }
}
