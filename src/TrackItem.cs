using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.WindowsRuntime;

namespace MusicApp
{
    /// <summary>
    /// Plain data holder for one entry in the track list; the XAML template binds Title, Artist and
    /// AlbumCoverPath, and play/tap handlers read it back from Tag or DataContext.
    /// </summary>
    public class TrackItem
    {
        public string Title { get; set; }                // Track title
        public string AudioPath { get; set; }             // Path to audio file
        public string AlbumCoverPath { get; set; }        // Path to album cover image
        public string FilePath { get; set; }              // Full path to the file (optional)
        public string Artist { get; set; }                // Artist name
    }
}
