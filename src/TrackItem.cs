using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.WindowsRuntime;

namespace MusicApp
{
    /// <summary>
    /// Plain data holder for one entry in the track list; the XAML template binds Title, Artist and
    /// AlbumCoverPath, and play/tap handlers read it back from Tag or DataContext.
    /// </summary>
    public class TrackItem : INotifyPropertyChanged
    {
        public string Title { get; set; }                // Track title
        public string AudioPath { get; set; }             // Path to audio file
        public string AlbumCoverPath { get; set; }        // Path to album cover image
        public string FilePath { get; set; }              // Full path to the file (optional)
        public string Artist { get; set; }                // Artist name

        private bool isCurrentTrack;

        // True for the track now playing; raises PropertyChanged so the list's mark follows it.
        public bool IsCurrentTrack
        {
            get => isCurrentTrack;
            set
            {
                if (isCurrentTrack == value) return;
                isCurrentTrack = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
