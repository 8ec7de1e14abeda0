/*
 * Builds a fixed list of six tracks when the page is constructed, hands it to EDMTracksControl,
 * and plays a tapped track through the shared AppMediaPlayer, so the song keeps playing after the
 * page is left. The tap handler reads the track back from the tapped Grid's DataContext, and any
 * failure from PlayTrack is only written to debug output.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;

namespace MusicApp
{
    public sealed partial class EDMPage : Page
    {
        /// <summary>
        /// Public so XAML can reach it; the control gets this collection object once, so assigning
        /// a new collection here later would not change what is shown.
        /// </summary>
        public ObservableCollection<TrackItem> EDMTracks { get; set; }

        public EDMPage()
        {
            // Must run before LoadEDMTracks, which assigns to EDMTracksControl, a field that is
            // null until the XAML is loaded.
            InitializeComponent();
            LoadEDMTracks();
        }

        /// <summary>
        /// The dance tracks of AllTracksPage's catalogue.
        /// </summary>
        private void LoadEDMTracks()
        {
            EDMTracks = new ObservableCollection<TrackItem>
            {
                new TrackItem
                {
                    // The title already holds the artist name, so the system media display shows
                    // it twice: once as title and once as artist.
                    Title = "Jim Yosef - Arrow",
                    AudioPath = "https://media-host.example/Arrow.mp3",
                    AlbumCoverPath = "https://art-host.example/Assets/ncs/1.jpg",
                    Artist = "Jim Yosef"
                },
                new TrackItem
                {
                    Title = "Tobu - Candyland",
                    AudioPath = "https://media-host.example/Candyland.mp3",
                    AlbumCoverPath = "https://art-host.example/Assets/ncs/4.jpeg",
                    Artist = "Tobu"
                },
                new TrackItem
                {
                    Title = "Elektronomia - Energy",
                    AudioPath = "https://media-host.example/Energy.mp3",
                    AlbumCoverPath = "https://art-host.example/Assets/ncs/5.jpg",
                    Artist = "Elektronomia"
                },
                new TrackItem
                {
                    Title = "DEAF KEV - Invincible",
                    AudioPath = "https://media-host.example/Invincible.mp3",
                    AlbumCoverPath = "https://art-host.example/Assets/ncs/3.jpg",
                    Artist = "DEAF KEV"
                },
                new TrackItem
                {
                    Title = "Different Heaven - My heart",
                    AudioPath = "https://media-host.example/My%20Heart.mp3",
                    AlbumCoverPath = "https://art-host.example/Assets/ncs/1.jpg",
                    Artist = "Different Heaven"
                },
                new TrackItem
                {
                    Title = "TheFatRat - Xenogenesis",
                    AudioPath = "https://media-host.example/Xenogenesis.mp3",
                    AlbumCoverPath = "https://art-host.example/Assets/ncs/5.jpg",
                    Artist = "TheFatRat"
                }
            };

            // A direct assignment, not a binding.
            EDMTracksControl.ItemsSource = EDMTracks;
        }

        private void EDMTrack_Tapped(object sender, TappedRoutedEventArgs e)
        {
            // Any sender that is not a Grid, or a Grid whose DataContext is not a TrackItem,
            // yields null and the tap is ignored.
            var track = (sender as Grid)?.DataContext as TrackItem;
            if (track == null) return;

            try
            {
                // A malformed audio address throws here before the player's source changes, so the
                // song already playing goes on.
                AppMediaPlayer.PlayTrack(track.AudioPath, track.Title, track.Artist, track.AlbumCoverPath);
            }
            catch (Exception ex)
            {
                // The user sees nothing.
                Debug.WriteLine($"Error: {ex.Message}");
            }
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            // False when this page is first in the Frame's history, and then the button does
            // nothing.
            if (Frame.CanGoBack)
                Frame.GoBack();
        }
    }
}
