global using CueDefinition = (string Name, int Category, double VolumeDb, double Frequency,
    double Noise, double Decay, double Length, double Sweep);

using System;
using System.Collections.Generic;

namespace XactBankGenerator
{
    /// <summary>
    /// The cues the game plays: the member names of Sound.SoundsEnum, in its order (the tool
    /// keeps its own copy: it does not reference the game), each as a CueDefinition: category,
    /// level of its sound (dB) and its placeholder wave: frequency (Hz), noise share (0..1),
    /// decay time constant and length (s), sweep (start frequency raised by that factor).
    /// </summary>
    static class CueTable
    {
        #region Constants

        /// <summary>Category indices, in the order GlobalSettingsWriter writes them.</summary>
        public const int CATEGORY_GLOBAL = 0, CATEGORY_DEFAULT = 1, CATEGORY_MUSIC = 2, CATEGORY_DRUMS = 3;

        /// <summary>
        /// Level of the drum sounds. The game sets the Drums category to 5.0 while playing and
        /// OpenAL clamps a voice's gain at 1.0, so -20 dB (x0.1) gives a hit at DrumVol 50 a
        /// gain of 0.5 and leaves the +6 dB of DrumVol 100 audible.
        /// </summary>
        const double DRUM_VOLUME_DB = -20.0, MENU_VOLUME_DB = -6.0;

        static readonly string[] s_strNames =
        {
            "crash_big", "crash_electro", "crash_electro2", "crash_normal", "crash_small", "crash_soft",
            "crash_soft2", "crash2_big", "crash2_small", "hihat_close1", "hihat_close2", "hihat_close3",
            "hihat_close4", "hihat_foot", "hihat_open", "kickdrum_electro", "kickdrum_electro2",
            "kickdrum_hiphop", "kickdrum_jazz", "kickdrum_jazz2", "kickdrum_power1", "kickdrum_power2",
            "kickdrum_standard1", "kickdrum_standard2", "kickdrum_standard3", "kickdrum_techno",
            "kickdrum_techno2", "kickdrum2_power", "kickdrum2_standard", "ride", "ride2", "ride3",
            "snaredrum_electro1", "snaredrum_electro2", "snaredrum_electro3", "snaredrum_electro4",
            "snaredrum_electro5", "snaredrum_power1", "snaredrum_power2", "snaredrum_power3",
            "snaredrum_rim", "snaredrum_standard1", "snaredrum_standard2", "snaredrum_standard3",
            "snaredrum_standard4", "snaredrum_standard5", "snaredrum_soft", "tom_electro_high",
            "tom_electro_low", "tom_electro_medium", "tom_jazz_high", "tom_jazz_low", "tom_jazz_medium",
            "tom_power_high", "tom_power_low", "tom_power_medium", "tom_standard_high",
            "tom_standard_low", "tom_standard_medium", "tom_synth_high", "tom_synth_low",
            "tom_synth_medium", "conga_high", "conga_low", "conga_medium", "clap", "cowbell", "tambo",
            "triangle", "MenuMusic", "menu_select", "menu_confirm", "menu_move"
        };

        /// <summary>Placeholder timbre by name prefix; the first match wins.</summary>
        static readonly (string Prefix, double Hz, double Noise, double Decay, double Length, double Sweep)[] s_families =
        {
            ("menu_", 660.0, 0.0, 0.04, 0.12, 0.0), ("crash", 330.0, 0.75, 0.12, 0.3, 0.0),
            ("hihat_open", 700.0, 0.8, 0.12, 0.3, 0.0), ("hihat", 800.0, 0.85, 0.03, 0.15, 0.0),
            ("kickdrum", 50.0, 0.05, 0.08, 0.2, 2.0), ("ride", 520.0, 0.5, 0.15, 0.3, 0.0),
            ("snaredrum", 185.0, 0.55, 0.06, 0.15, 0.5), ("tom", 100.0, 0.1, 0.08, 0.2, 0.6),
            ("conga", 240.0, 0.05, 0.06, 0.15, 0.3), ("clap", 1100.0, 0.9, 0.04, 0.15, 0.0),
            ("cowbell", 560.0, 0.0, 0.08, 0.2, 0.0), ("tambo", 1400.0, 0.8, 0.05, 0.15, 0.0),
            ("triangle", 1760.0, 0.0, 0.15, 0.4, 0.0)
        };

        #endregion

        #region Public methods

        /// <summary>
        /// Builds the cue list. Within a family each further cue is a semitone higher, and
        /// "_high"/"_medium" toms and congas are raised a fifth/a major third, so every cue
        /// sounds different. MenuMusic is a 2.4 s arpeggio (see WaveSynthesizer).
        /// </summary>
        public static List<CueDefinition> Build()
        {
            List<CueDefinition> cues = new List<CueDefinition>();
            Dictionary<string, int> counts = new Dictionary<string, int>();
            foreach (string strName in s_strNames)
            {
                if (strName == "MenuMusic")
                {
                    cues.Add((strName, CATEGORY_MUSIC, MENU_VOLUME_DB, 220.0, 0.0, 0.15, 2.4, 0.0));
                    continue;
                }
                var family = Array.Find(s_families, f => strName.StartsWith(f.Prefix, StringComparison.Ordinal));
                int iIndex;
                counts.TryGetValue(family.Prefix, out iIndex);
                counts[family.Prefix] = iIndex + 1;

                double dFrequency = family.Hz * Math.Pow(2.0, iIndex / 12.0);
                dFrequency *= strName.EndsWith("_high") ? 1.5 : strName.EndsWith("_medium") ? 1.25 : 1.0;
                bool bMenu = family.Prefix == "menu_";
                cues.Add((strName, bMenu ? CATEGORY_DEFAULT : CATEGORY_DRUMS, bMenu ? MENU_VOLUME_DB : DRUM_VOLUME_DB,
                          dFrequency, family.Noise, family.Decay, family.Length, family.Sweep));
            }
            return cues;
        }

        #endregion
    }
}
