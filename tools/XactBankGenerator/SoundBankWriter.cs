using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace XactBankGenerator
{
    /// <summary>
    /// Writes the XACT sound bank (.xsb, format 43) as MonoGame's SoundBank reads it: a simple
    /// cue per CueDefinition, playing a simple sound that plays wave i of the one wave bank.
    /// Drum sounds also name the three RPC curves and the reverb DSP preset.
    /// </summary>
    class SoundBankWriter
    {
        #region Public methods

        /// <summary>
        /// Writes the file to strPath; uCurveOffsets are the .xgs offsets of the RPC curves.
        /// </summary>
        public void Write(string strPath, List<CueDefinition> cues, uint[] uCurveOffsets)
        {
            using (BinaryWriter writer = new BinaryWriter(File.Create(strPath)))
            {
                int iNamesLength = cues.Sum(cue => cue.Name.Length + 1);
                XactFormat.WriteHeader(writer, "SDBK", 43);
                writer.Write((ushort)cues.Count);  // simple cues
                writer.Write(0);                   // complex cues, ?
                writer.Write((ushort)cues.Count);  // all cues
                writer.Write((byte)1);             // wave banks
                writer.Write((ushort)cues.Count);  // sounds
                writer.Write(iNamesLength);        // name table length, ?
                // Simple cues, complex cues, cue names, ?, variation tables, ?, wave bank names,
                // cue name hash table, hash values, sounds; then the bank's own name.
                long lOffsets = XactFormat.WriteOffsetTable(writer, 10);
                XactFormat.WriteFixedString(writer, "Sound Bank", 64);

                // MonoGame looks the wave bank up by this name.
                XactFormat.Patch(writer, lOffsets + 24);
                XactFormat.WriteFixedString(writer, WaveBankWriter.BANK_NAME, 64);

                // Simple cue: flags, sound offset (patched below).
                XactFormat.Patch(writer, lOffsets);
                long lCues = writer.BaseStream.Position;
                writer.Write(new byte[5 * cues.Count]);
                XactFormat.Patch(writer, lOffsets + 8);
                XactFormat.WriteNames(writer, cues.ConvertAll(cue => cue.Name));

                // Simple sounds playing track i of wave bank 0. Flags: 0x02 RPC, 0x10 DSP.
                XactFormat.Patch(writer, lOffsets + 36);
                int iRpcLength = 3 + 4 * uCurveOffsets.Length;
                for (int i = 0; i < cues.Count; i++)
                {
                    XactFormat.Patch(writer, lCues + 5 * i + 1);
                    bool bDrum = cues[i].Category == CueTable.CATEGORY_DRUMS;
                    writer.Write(bDrum ? (byte)0x12 : (byte)0);
                    writer.Write((ushort)cues[i].Category);
                    writer.Write(XactFormat.VolumeToByte(cues[i].VolumeDb));
                    writer.Write((short)0);  // pitch
                    writer.Write((byte)0);   // priority
                    writer.Write((ushort)(12 + (bDrum ? iRpcLength + 7 : 0)));  // entry length
                    writer.Write((ushort)i);
                    writer.Write((byte)0);   // wave bank
                    if (bDrum)
                    {
                        writer.Write((ushort)iRpcLength);
                        writer.Write((byte)uCurveOffsets.Length);
                        Array.ForEach(uCurveOffsets, writer.Write);
                        writer.Write((ushort)7);  // DSP: length, one preset, preset 0 (the reverb)
                        writer.Write((byte)1);
                        writer.Write(0);
                    }
                }
            }
        }

        #endregion
    }
}
