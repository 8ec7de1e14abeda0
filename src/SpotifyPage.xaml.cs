/*
 * Fills a fixed list of four tracks in the constructor, shows them in NewReleasesControl, and
 * starts a tapped track on the app-wide AppMediaPlayer so it outlives this page. Taps are resolved
 * from the sender Grid's DataContext; a failed start is caught and only written to debug output.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;

namespace MusicApp
{
    /// <summary>
    /// The New Releases page that MainPage's tile opens.
    /// </summary>
    public sealed partial class SpotifyPage : Page
    {
        /// <summary>
        /// Assigned only by LoadNewReleaseTracks; replacing it afterwards leaves NewReleasesControl
        /// on the old collection.
        /// </summary>
        public ObservableCollection<TrackItem> NewReleaseTracks { get; set; }

        public SpotifyPage()
        {
            // InitializeComponent creates NewReleasesControl, which LoadNewReleaseTracks needs at
            // its last step.
            InitializeComponent();
            LoadNewReleaseTracks();
        }

        /// <summary>
        /// The last tracks added to AllTracksPage's catalogue, newest first.
        /// </summary>
        private void LoadNewReleaseTracks()
        {
            NewReleaseTracks = new ObservableCollection<TrackItem>
            {
                new TrackItem
                {
                    // Unlike EDMPage, titles here omit the artist, which PlayTrack shows
                    // separately.
                    Title = "Windows",
                    AudioPath = "https://ia801701.us.archive.org/11/items/stilliloveyou/K-391%20-%20Windows.mp3",
                    AlbumCoverPath = "https://art-host.example/Assets/ncs/3.jpg",
                    Artist = "K391"
                },
                new TrackItem
                {
                    Title = "Nekozilla",
                    AudioPath = "https://ia803109.us.archive.org/27/items/generic-nekozilla-lfz-remix-_different-heaven_-6189037-wEqcGyYvm/nekozilla-lfz-remix-_different-heaven_-6189037-wEqcGyYvm-nekozilla-lfz-remix-_different-heaven_-6189037-wEqcGyYvm.mp3",
                    AlbumCoverPath = "https://art-host.example/Assets/ncs/3.jpg",
                    Artist = "LFZ Remix"
                },
                new TrackItem
                {
                    Title = "DIVE INTO STREAM",
                    AudioPath = "https://ia600906.us.archive.org/29/items/penseesdeauville/dintos.mp3",
                    AlbumCoverPath = "https://4.bp.blogspot.com/-AWpspn7Y3s8/W5cF7ARoIOI/AAAAAAAAB94/3Ei2aP2wRpge-RDOuhvVqAifJUybiGvzwCLcBGAs/s640/433737.jpg",
                    Artist = "Hatsune Miku"
                },
                new TrackItem
                {
                    Title = "Ievan Polkka (Sped up)",
                    AudioPath = "https://ia800906.us.archive.org/29/items/penseesdeauville/Ievan%20Polkka%20Song%20-%20Hatsune%20Miku%20%28Copyright%20Free%20Song%29.mp3",
                    AlbumCoverPath = "https://4.bp.blogspot.com/-AWpspn7Y3s8/W5cF7ARoIOI/AAAAAAAAB94/3Ei2aP2wRpge-RDOuhvVqAifJUybiGvzwCLcBGAs/s640/433737.jpg",
                    Artist = "Hatsune Miku"
                }
            };

            // Set in code rather than bound in XAML.
            NewReleasesControl.ItemsSource = NewReleaseTracks;
        }

        private void NewReleaseTrack_Tapped(object sender, TappedRoutedEventArgs e)
        {
            // A tap from anything but a Grid carrying a TrackItem gives null and returns without
            // touching playback.
            var track = (sender as Grid)?.DataContext as TrackItem;
            if (track == null) return;

            try
            {
                // A bad audio address throws before Source is replaced, so the current track is
                // not interrupted.
                AppMediaPlayer.PlayTrack(track.AudioPath, track.Title, track.Artist, track.AlbumCoverPath);
            }
            catch (Exception ex)
            {
                // Caught so a bad entry cannot crash the app; nothing is shown to the user.
                Debug.WriteLine($"Error: {ex.Message}");
            }
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens when there is no earlier page in the Frame.
            if (Frame.CanGoBack)
                Frame.GoBack();
        }
    }
}
