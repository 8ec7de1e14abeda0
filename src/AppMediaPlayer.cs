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
        // Created with the class, before the first page subscribes to its events.
        public static MediaPlayer Player { get; } = new MediaPlayer { AudioCategory = MediaPlayerAudioCategory.Media };

        /// <summary>
        /// Sets the track as the player's source, fills the system media display and starts
        /// playback. A malformed audio address throws before anything changes.
        /// </summary>
        public static void PlayTrack(string audioPath, string title, string artist, string albumCoverPath)
        {
            var item = new MediaPlaybackItem(MediaSource.CreateFromUri(new Uri(audioPath)));

            var display = item.GetDisplayProperties();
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
            item.ApplyDisplayProperties(display);

            Player.Source = item;
            Player.Play();
        }
    }
}
