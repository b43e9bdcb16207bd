// Stand-in for XNA 3.1's Microsoft.Xna.Framework.Storage.StorageContainer, which MonoGame does
// not have; only TitleLocation is called.
namespace Microsoft.Xna.Framework.Storage
{
    /// <summary>
    /// The title's install location as MonoGame's TitleContainer sees it.
    /// </summary>
    public class StorageContainer
    {
        /// <summary>
        /// The empty relative root: TitleContainer opens title files relative to the title
        /// location and refuses rooted paths.
        /// </summary>
        public static string TitleLocation
        {
            get { return string.Empty; }
        }
    }
}
