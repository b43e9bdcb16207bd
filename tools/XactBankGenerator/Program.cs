using System;
using System.Collections.Generic;
using System.IO;

namespace XactBankGenerator
{
    /// <summary>
    /// Writes the game's XACT files (xactDrumSessionAudio.xgs, Wave Bank.xwb, Sound Bank.xsb)
    /// with placeholder waves into the folder given as argument, or else into
    /// src/DrumSession/Content/Audio under the working directory (the repository root).
    /// </summary>
    class Program
    {
        #region Public methods

        /// <summary>Entry point; returns 0 on success.</summary>
        public static int Main(string[] args)
        {
            string strFolder = args.Length > 0 ? args[0] : Path.Combine("src", "DrumSession", "Content", "Audio");
            if (!Directory.Exists(Path.GetDirectoryName(Path.GetFullPath(strFolder))))
            {
                Console.Error.WriteLine("Run this from the repository root, or give the output folder as argument.");
                return 1;
            }
            Directory.CreateDirectory(strFolder);
            List<CueDefinition> cues = CueTable.Build();
            List<byte[]> waves = cues.ConvertAll(WaveSynthesizer.Render);

            uint[] uCurveOffsets = new GlobalSettingsWriter().Write(Path.Combine(strFolder, "xactDrumSessionAudio.xgs"));
            new WaveBankWriter().Write(Path.Combine(strFolder, "Wave Bank.xwb"), waves);
            new SoundBankWriter().Write(Path.Combine(strFolder, "Sound Bank.xsb"), cues, uCurveOffsets);
            Console.WriteLine("Wrote {0} cues to {1}", cues.Count, Path.GetFullPath(strFolder));
            return 0;
        }

        #endregion
    }
}
