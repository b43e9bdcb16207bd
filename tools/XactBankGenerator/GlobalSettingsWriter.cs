using System;
using System.IO;

namespace XactBankGenerator
{
    /// <summary>
    /// Writes the XACT global settings (.xgs, format 42) as MonoGame's AudioEngine reads them:
    /// categories, variables, RPC curves and the one reverb DSP preset.
    /// </summary>
    class GlobalSettingsWriter
    {
        #region Constants

        const byte VAR_PUBLIC = 0x01, VAR_CUE = 0x04, VAR_RESERVED = 0x08;
        const ushort RPC_VOLUME = 0, RPC_PITCH = 1, RPC_REVERB_SEND = 2;

        /// <summary>
        /// Name, max instances (255: no limit), behavior &lt;&lt; 3 (2: replace oldest), parent,
        /// flags (1: background music, 2: public), in CueTable.CATEGORY_* order. Music allows one
        /// instance: Sound.StopMusic (play a new MenuMusic, then stop it) relies on that.
        /// </summary>
        static readonly (string Name, byte Max, byte Behavior, ushort Parent, byte Flags)[] s_categories =
        {
            ("Global", 255, 0, 0xFFFF, 2), ("Default", 255, 0, 0, 2), ("Music", 1, 2 << 3, 0, 3), ("Drums", 255, 0, 0, 2)
        };

        /// <summary>
        /// Cue-instance variables: XACT's reserved Distance and OrientationAngle (set by
        /// Cue.Apply3D), then the three Sound.Play sets (a new drum: volume 50, pitch 50, reverb 0).
        /// </summary>
        static readonly (string Name, byte Flags, float Init, float Min, float Max)[] s_variables =
        {
            ("Distance", VAR_PUBLIC | VAR_CUE | VAR_RESERVED, 0f, 0f, float.MaxValue),
            ("OrientationAngle", VAR_PUBLIC | VAR_CUE | VAR_RESERVED, 0f, 0f, 180f),
            ("DrumVol", VAR_PUBLIC | VAR_CUE, 50f, 0f, 100f),
            ("DrumPitch", VAR_PUBLIC | VAR_CUE, 50f, 0f, 100f),
            ("DrumReverb", VAR_PUBLIC | VAR_CUE, 0f, 0f, 100f)
        };

        /// <summary>
        /// RPC curves: variable index, parameter, points (variable, value), linear.
        /// Volume in 1/100 dB: gain = DrumVol / 50 (0: -96 dB, 50: 0 dB, 100: +6 dB).
        /// Pitch: MonoGame takes value / 1000 as octaves, clamped to +-1: -12..+12 semitones.
        /// Reverb send in 1/100 dB: MonoGame sends the voice to the reverb whenever the mix is
        /// above 0, so DrumReverb 0 maps far below -96 dB, to a mix of exactly 0.
        /// </summary>
        static readonly (ushort Variable, ushort Parameter, float[] Points)[] s_curves =
        {
            (2, RPC_VOLUME, new float[] { 0, -9600, 1, -3398, 2.5f, -2602, 5, -2000, 10, -1398, 25, -602, 50, 0, 75, 352, 100, 602 }),
            (3, RPC_PITCH, new float[] { 0, -1000, 100, 1000 }),
            (4, RPC_REVERB_SEND, new float[] { 0, -100000, 1, -2400, 100, 0 })
        };

        /// <summary>The 22 "Microsoft Reverb" parameters (value, min, max) at XAudio2's defaults.</summary>
        static readonly float[] s_reverb =
        {
            5, 0, 300, 5, 0, 85, 6, 0, 30, 6, 0, 30, 27, 27, 62, 27, 27, 62, 8, 0, 15, 8, 0, 15,
            8, 0, 12, 4, 0, 9, 8, 0, 8, 4, 0, 14, 5, 0, 5, 5000, 20, 20000, 0, -100, 0, 0, -100, 0,
            0, -100, 20, 0, -100, 20, 1, 0.1f, 10000, 100, 0, 100, 100, 1, 100, 100, 0, 100
        };

        #endregion

        #region Public methods

        /// <summary>
        /// Writes the file to strPath and returns the file offsets of the curves (volume, pitch,
        /// reverb send): a sound names its curves by these offsets.
        /// </summary>
        public uint[] Write(string strPath)
        {
            uint[] uCurveOffsets = new uint[s_curves.Length];
            using (BinaryWriter writer = new BinaryWriter(File.Create(strPath)))
            {
                XactFormat.WriteHeader(writer, "XGSF", 42);
                writer.Write((ushort)s_categories.Length);
                writer.Write((ushort)s_variables.Length);
                writer.Write(0);  // two unknown 16-bit values
                writer.Write((ushort)s_curves.Length);
                writer.Write((ushort)1);  // DSP presets
                writer.Write((ushort)(s_reverb.Length / 3));
                // Categories, variables, ?, category name index, ?, variable name index, category
                // names, variable names, curves, DSP presets, DSP parameters.
                long lOffsets = XactFormat.WriteOffsetTable(writer, 11);

                XactFormat.Patch(writer, lOffsets);
                foreach (var category in s_categories)
                {
                    writer.Write(category.Max);
                    writer.Write(0);  // fade in, fade out (ms)
                    writer.Write(category.Behavior);
                    writer.Write(category.Parent);
                    writer.Write(XactFormat.VolumeToByte(0.0));
                    writer.Write(category.Flags);
                }
                XactFormat.Patch(writer, lOffsets + 4);
                foreach (var variable in s_variables)
                {
                    writer.Write(variable.Flags);
                    writer.Write(variable.Init);
                    writer.Write(variable.Min);
                    writer.Write(variable.Max);
                }
                XactFormat.Patch(writer, lOffsets + 24);
                XactFormat.WriteNames(writer, Array.ConvertAll(s_categories, c => c.Name));
                XactFormat.Patch(writer, lOffsets + 28);
                XactFormat.WriteNames(writer, Array.ConvertAll(s_variables, v => v.Name));

                XactFormat.Patch(writer, lOffsets + 32);
                for (int i = 0; i < s_curves.Length; i++)
                {
                    uCurveOffsets[i] = (uint)writer.BaseStream.Position;
                    writer.Write(s_curves[i].Variable);
                    writer.Write((byte)(s_curves[i].Points.Length / 2));
                    writer.Write(s_curves[i].Parameter);
                    for (int j = 0; j < s_curves[i].Points.Length; j += 2)
                    {
                        writer.Write(s_curves[i].Points[j]);
                        writer.Write(s_curves[i].Points[j + 1]);
                        writer.Write((byte)0);  // linear
                    }
                }

                XactFormat.Patch(writer, lOffsets + 36);
                writer.Write((byte)1);  // public
                writer.Write(s_reverb.Length / 3);
                XactFormat.Patch(writer, lOffsets + 40);
                for (int i = 0; i < s_reverb.Length; i += 3)
                {
                    writer.Write((byte)0);
                    writer.Write(s_reverb[i]);
                    writer.Write(s_reverb[i + 1]);
                    writer.Write(s_reverb[i + 2]);
                    writer.Write((ushort)0);
                }
            }
            return uCurveOffsets;
        }

        #endregion
    }
}
