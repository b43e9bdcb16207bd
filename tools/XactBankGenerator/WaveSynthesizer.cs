using System;
using System.Buffers.Binary;

namespace XactBankGenerator
{
    /// <summary>
    /// Renders the placeholder waves: mono 16-bit PCM, a decaying sine (with an optional
    /// downward sweep) mixed with white noise. The output depends only on the cue, so every
    /// run writes the same banks.
    /// </summary>
    static class WaveSynthesizer
    {
        #region Constants

        public const int SAMPLE_RATE = 11025;
        const double PEAK = 0.8 * short.MaxValue;

        /// <summary>A-minor arpeggio (Hz) for MenuMusic, 0.3 s a note.</summary>
        static readonly double[] s_dMusicNotes = { 220.0, 261.63, 329.63, 440.0, 523.25, 440.0, 329.63, 261.63 };

        #endregion

        #region Public methods

        /// <summary>Returns the cue's wave as little-endian 16-bit samples.</summary>
        public static byte[] Render(CueDefinition cue)
        {
            int iCount = (int)(cue.Length * SAMPLE_RATE);
            byte[] data = new byte[iCount * 2];
            // xorshift32 noise, seeded from the frequency: the same on every run.
            uint uSeed = (uint)(cue.Frequency * 1000.0) | 1;
            double dPhase = 0.0;
            double dNoteLength = cue.Length / s_dMusicNotes.Length;
            for (int i = 0; i < iCount; i++)
            {
                double dTime = (double)i / SAMPLE_RATE;
                double dFrequency = cue.Frequency * (1.0 + cue.Sweep * Math.Exp(-dTime / 0.04));
                double dEnvelopeTime = dTime;
                if (cue.Category == CueTable.CATEGORY_MUSIC)
                {
                    int iNote = (int)(dTime / dNoteLength);
                    dFrequency = s_dMusicNotes[iNote];
                    dEnvelopeTime = dTime - iNote * dNoteLength;
                }
                dPhase += 2.0 * Math.PI * dFrequency / SAMPLE_RATE;

                uSeed ^= uSeed << 13;
                uSeed ^= uSeed >> 17;
                uSeed ^= uSeed << 5;
                double dNoise = uSeed / (double)uint.MaxValue * 2.0 - 1.0;

                double dTone = Math.Sin(dPhase) + 0.3 * Math.Sin(2.0 * dPhase);
                double dValue = ((1.0 - cue.Noise) * dTone / 1.3 + cue.Noise * dNoise) * Math.Exp(-dEnvelopeTime / cue.Decay);
                // A 2 ms fade at the end keeps the cut-off from clicking.
                dValue *= Math.Min(1.0, (iCount - i) / (0.002 * SAMPLE_RATE));
                BinaryPrimitives.WriteInt16LittleEndian(data.AsSpan(2 * i), (short)Math.Round(dValue * PEAK));
            }
            return data;
        }

        #endregion
    }
}
