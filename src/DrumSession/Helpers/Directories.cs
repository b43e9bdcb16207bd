/*
 * Builds the content and audio folder paths by joining fixed subfolder names onto the title's
 * storage location, which is read once into a static field.
 */
using Microsoft.Xna.Framework.Storage;
using System.IO;

namespace DrumSession.Helpers
{
    internal class Directories
    {
        private Directories() { }
        public static readonly string GameBaseDirectory = StorageContainer.TitleLocation;

        public static string ContentDirectory
        {
            get { return Path.Combine(GameBaseDirectory, "Content"); }
        }

        public static string SoundsDirectory
        {
            get { return Path.Combine(GameBaseDirectory, @"Content\Audio");  }
        }

    }

}
