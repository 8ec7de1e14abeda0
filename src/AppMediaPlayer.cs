using System;
using Windows.Media;
using Windows.Media.Core;
using Windows.Media.Playback;
using Windows.Storage.Streams;

namespace MusicApp
{
    /// <summary>
    /// The one player the whole app shares: every page subscribes to Player and starts tracks
    /// through PlayTrack, so playback goes on across navigation.
    /// </summary>
    public static class AppMediaPlayer
    {
        // Created with the class, before the first page subscribes to its events. Its automatic
        // integration with the system media controls is off: the pages drive those controls
        // themselves through SystemMediaTransportControls.GetForCurrentView().
        public static MediaPlayer Player { get; } = new MediaPlayer
        {
            AudioCategory = MediaPlayerAudioCategory.Media,
            CommandManager = { IsEnabled = false }
        };

        /// <summary>
        /// Sets the track as the player's source, fills the system media display and starts
        /// playback. A malformed audio address throws before anything changes. Call it on the UI
        /// thread: the system media controls belong to the current view.
        /// </summary>
        public static void PlayTrack(string audioPath, string title, string artist, string albumCoverPath)
        {
            var source = MediaSource.CreateFromUri(new Uri(audioPath));

            var display = SystemMediaTransportControls.GetForCurrentView().DisplayUpdater;
            display.Type = MediaPlaybackType.Music;
            display.MusicProperties.Title = title ?? string.Empty;
            display.MusicProperties.Artist = artist ?? string.Empty;
            try
            {
                display.Thumbnail = RandomAccessStreamReference.CreateFromUri(new Uri(albumCoverPath));
            }
            catch
            {
                // A missing or malformed cover falls back to the bundled default image.
                display.Thumbnail = RandomAccessStreamReference.CreateFromUri(new Uri("ms-appx:///Assets/DefaultAlbum.png"));
            }
            display.Update();

            Player.Source = source;
            Player.Play();
        }
    }
}
