using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace XactBankGenerator
{
    /// <summary>
    /// Helpers shared by the writers: the common header, strings, offset tables patched once
    /// the sections are written, and XACT's volume byte.
    /// </summary>
    static class XactFormat
    {
        #region Public methods

        /// <summary>
        /// Writes magic, tool and format version, crc (0: MonoGame does not check it), last
        /// modified time (0: every run writes the same bytes) and platform (1: Windows).
        /// </summary>
        public static void WriteHeader(BinaryWriter writer, string strMagic, ushort uFormatVersion)
        {
            writer.Write(Encoding.ASCII.GetBytes(strMagic));
            writer.Write((ushort)45);
            writer.Write(uFormatVersion);
            writer.Write((ushort)0);
            writer.Write(0L);
            writer.Write((byte)1);
        }

        /// <summary>
        /// Writes iCount offsets as 0xFFFFFFFF (XACT's "no such table"); returns where they start.
        /// </summary>
        public static long WriteOffsetTable(BinaryWriter writer, int iCount)
        {
            long lStart = writer.BaseStream.Position;
            writer.Write(Enumerable.Repeat((byte)0xFF, 4 * iCount).ToArray());
            return lStart;
        }

        /// <summary>
        /// Overwrites the 32-bit value at lPosition with lValue, or with the current end of the
        /// stream when lValue is -1, and returns to the end.
        /// </summary>
        public static void Patch(BinaryWriter writer, long lPosition, long lValue = -1)
        {
            uint uValue = (uint)(lValue == -1 ? writer.BaseStream.Position : lValue);
            writer.Seek((int)lPosition, SeekOrigin.Begin);
            writer.Write(uValue);
            writer.Seek(0, SeekOrigin.End);
        }

        /// <summary>Writes the string as UTF-8, padded with zeros to iLength bytes.</summary>
        public static void WriteFixedString(BinaryWriter writer, string strValue, int iLength)
        {
            writer.Write(Encoding.UTF8.GetBytes(strValue.PadRight(iLength, '\0')));
        }

        /// <summary>Writes each string as ASCII followed by a zero byte.</summary>
        public static void WriteNames(BinaryWriter writer, IEnumerable<string> names)
        {
            foreach (string strName in names)
            {
                writer.Write(Encoding.ASCII.GetBytes(strName + "\0"));
            }
        }

        /// <summary>
        /// The volume byte nearest dDecibels on XACT's curve (MonoGame's XactHelpers.ParseDecibels):
        /// 0 is -96 dB, 180 is 0 dB, 255 is +6 dB.
        /// </summary>
        public static byte VolumeToByte(double dDecibels)
        {
            Func<int, double> decibels = i => -163.7385212334047 / (1.0 + Math.Pow(i / 80.1748600297963, 0.432254984608615)) + 67.7385212334047;
            return (byte)Enumerable.Range(0, 256).OrderBy(i => Math.Abs(decibels(i) - dDecibels)).First();
        }

        #endregion
    }
}
