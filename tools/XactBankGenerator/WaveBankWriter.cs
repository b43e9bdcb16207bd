using System.Collections.Generic;
using System.IO;

namespace XactBankGenerator
{
    /// <summary>
    /// Writes an in-memory XACT wave bank (.xwb, version 46) as MonoGame's WaveBank reads it:
    /// header with five segments, bank data, 24-byte entries, then the PCM data.
    /// </summary>
    class WaveBankWriter
    {
        #region Constants

        /// <summary>The name MonoGame registers the bank under; the sound bank refers to it.</summary>
        public const string BANK_NAME = "Wave Bank";

        #endregion

        #region Public methods

        /// <summary>Writes the waves to strPath; wave i is track i of the sound bank.</summary>
        public void Write(string strPath, List<byte[]> waves)
        {
            using (BinaryWriter writer = new BinaryWriter(File.Create(strPath)))
            {
                writer.Write(new byte[] { (byte)'W', (byte)'B', (byte)'N', (byte)'D' });
                writer.Write(46);  // content version
                writer.Write(44);  // header version
                writer.Write(new byte[5 * 8]);  // segments, patched below

                // Bank data (96 bytes at 52).
                writer.Write(0);   // flags: in memory, no entry names
                writer.Write(waves.Count);
                XactFormat.WriteFixedString(writer, BANK_NAME, 64);
                writer.Write(24);  // entry size
                writer.Write(64);  // entry name size
                writer.Write(4);   // alignment
                writer.Write(0);   // compact format
                writer.Write(0L);  // build time

                // Entries (24 bytes each, at 148): duration in samples << 4, format, offset into
                // the wave data, length, loop start and length. Format: PCM | 1 channel << 2 |
                // rate << 5 | block align 2 << 23 | 16-bit << 31.
                uint uFormat = (1u << 2) | ((uint)WaveSynthesizer.SAMPLE_RATE << 5) | (2u << 23) | (1u << 31);
                int iOffset = 0;
                foreach (byte[] wave in waves)
                {
                    writer.Write((uint)(wave.Length / 2) << 4);
                    writer.Write(uFormat);
                    writer.Write(iOffset);
                    writer.Write(wave.Length);
                    writer.Write(0L);
                    iOffset += (wave.Length + 3) & ~3;
                }
                long lWaveData = writer.BaseStream.Position;
                foreach (byte[] wave in waves)
                {
                    writer.Write(wave);
                    writer.Write(new byte[((wave.Length + 3) & ~3) - wave.Length]);
                }

                // Segments: bank data, entries, seek tables and entry names (empty), wave data.
                long[] lSegments = { 52, 96, 148, 24 * waves.Count, lWaveData, 0, lWaveData, 0, lWaveData, iOffset };
                for (int i = 0; i < lSegments.Length; i++)
                {
                    XactFormat.Patch(writer, 12 + 4 * i, lSegments[i]);
                }
            }
        }

        #endregion
    }
}
