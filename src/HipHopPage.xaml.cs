/*
 * Runs a hip-hop track list page that plays its tracks through a media player shared app-wide,
 * mirrors play state on an on-page control bar, a full-screen view and the system media transport
 * controls, and manages a slide-in menu and back navigation. Playback starts in PlayMusic, which
 * records the chosen index and hands the track to AppMediaPlayer. The player's events then drive
 * the UI: opening shows the track and starts the progress timer, ending advances to the next
 * track, and state changes sync the icons and system status. Every player event and system-button
 * press is marshalled to the UI dispatcher before touching controls. The constructor subscribes to
 * the shared player and the system controls, and OnNavigatingFrom takes those subscriptions off
 * again.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using Windows.Foundation;
using Windows.Media;
using Windows.Media.Playback;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Core;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Navigation;
using Windows.UI.Xaml.Input;

namespace MusicApp
{
    public sealed partial class HipHopPage : Page
    {
        /// <summary>
        /// The playlist, built once in LoadHipHopTracks and bound as the track list's items; every
        /// index field below points into it.
        /// </summary>
        public ObservableCollection<TrackItem> HipHopTracks { get; set; }
        /// <summary>
        /// True once a track has been chosen, whether or not it is currently playing, since it only
        /// tests currentTrackIndex.
        /// </summary>
        public bool IsTrackPlaying => currentTrackIndex >= 0;

        /// <summary>
        /// Refreshes the slider and time texts; it is started when media opens or the full-screen
        /// view opens, and stopped when that view closes, the list runs empty or the page is left.
        /// </summary>
        private DispatcherTimer progressTimer;
        /// <summary>
        /// Index into HipHopTracks of the chosen track; -1 means none yet, and the next and
        /// previous arithmetic starts from it.
        /// </summary>
        private int currentTrackIndex = -1;
        /// <summary>
        /// Page-side copy of the play state, used to pick the play or pause icon; the
        /// CurrentStateChanged handler rewrites it from the real playback state.
        /// </summary>
        private bool isPlaying = false;
        /// <summary>
        /// Tracks whether the slide-in menu is open so ToggleMenu knows which way to go.
        /// </summary>
        private bool isMenuOpen = false;
        private MediaPlayer _mediaPlayer;
        // Kept so that OnNavigatingFrom can take this page's handlers off the shared player.
        private TypedEventHandler<MediaPlayer, object> _mediaOpenedHandler, _mediaEndedHandler, _stateChangedHandler;

        /// <summary>
        /// A track whose title equals this exact string gets the video background in the
        /// full-screen view instead of the blurred cover; the playlist uses the same constant so
        /// the two always match.
        /// </summary>
        private const string SPECIAL_TRACK_TITLE = "Betrayal LV.1 ( With Canva )";
        private const string BETRAYAL_VIDEO_PATH = "ms-appx:///Assets/Videos/canva.mp4";
        private const string FALLBACK_VIDEO_PATH = "ms-appx:///Assets/Videos/fallback.mp4";

        public HipHopPage()
        {
            // The order matters: the XAML controls must exist before the handlers and list touch
            // them, and _mediaPlayer must be set before SetupMediaPlayerEvents subscribes to it.
            InitializeComponent();
            _mediaPlayer = AppMediaPlayer.Player;
            SetupMediaPlayerEvents();
            InitializeProgressTimer();
            InitializeSystemMedia();
            LoadHipHopTracks();
        }

        private void SetupMediaPlayerEvents()
        {
            // Each lambda is stored in its field as it is attached so the very same delegate can
            // be removed later; the player raises these events off the UI thread, hence the
            // dispatcher hop.
            _mediaPlayer.MediaOpened += _mediaOpenedHandler = async (s, e) =>
            {
                await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
                {
                    LoadingIndicator.Visibility = Visibility.Collapsed;
                    isPlaying = true;
                    UpdatePlayButtonIcon(true);
                    progressTimer?.Start();

                    // Guards against an index that is -1 or beyond the list before reading the
                    // track for the system display.
                    if (currentTrackIndex >= 0 && currentTrackIndex < HipHopTracks.Count)
                    {
                        UpdateSystemMediaInfo(HipHopTracks[currentTrackIndex]);
                    }
                });
            };

            _mediaPlayer.MediaEnded += _mediaEndedHandler = async (s, e) =>
            {
                await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
                {
                    // When a track ends playback moves on by itself, wrapping to the first track
                    // after the last, and the full-screen view follows if it is open.
                    PlayNextTrack();
                    UpdateFullScreenPlayer();
                });
            };

            _mediaPlayer.CurrentStateChanged += _stateChangedHandler = async (s, e) =>
            {
                await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
                {
                    // Reads the real state rather than trusting the event, so buffering or opening
                    // counts as not playing and shows the play icon with a Paused system status.
                    isPlaying = _mediaPlayer.PlaybackSession.PlaybackState == MediaPlaybackState.Playing;
                    UpdatePlayButtonIcon(isPlaying);

                    MediaPlaybackStatus status = isPlaying ? MediaPlaybackStatus.Playing : MediaPlaybackStatus.Paused;
                    UpdateSystemPlaybackStatus(status);
                });
            };
        }

        /// <summary>
        /// Starts a track: sets the index, fills the control bar and blurred cover, asks the shared
        /// player to play it and pushes the metadata to the system controls.
        /// </summary>
        private void PlayMusic(TrackItem trackItem)
        {
            // The index is assigned before the check, so a track not in the list resets
            // currentTrackIndex to -1 and nothing else changes.
            currentTrackIndex = HipHopTracks.IndexOf(trackItem);
            if (currentTrackIndex == -1) return;

            ControlBarTitle.Text = trackItem.Title;
            ControlBarArtist.Text = trackItem.Artist ?? "Unknown Artist";

            // A null or malformed cover path makes the Uri constructor throw, and the default
            // album image is shown instead.
            try
            {
                ControlBarCover.Source = new BitmapImage(new Uri(trackItem.AlbumCoverPath));
                BlurredCoverSource.UriSource = new Uri(trackItem.AlbumCoverPath);
            }
            catch
            {
                ControlBarCover.Source = new BitmapImage(new Uri("ms-appx:///Assets/DefaultAlbum.png"));
                BlurredCoverSource.UriSource = new Uri("ms-appx:///Assets/DefaultAlbum.png");
            }

            // The loading indicator stays visible until the MediaOpened handler collapses it, or
            // until this catch collapses it if starting playback throws.
            try
            {
                LoadingIndicator.Visibility = Visibility.Visible;
                AppMediaPlayer.PlayTrack(trackItem.AudioPath,
                                         trackItem.Title,
                                         trackItem.Artist,
                                         trackItem.AlbumCoverPath);
                // The system display is filled here right away and again when media opens.
                UpdateSystemMediaInfo(trackItem);
            }
            catch (Exception ex)
            {
                LoadingIndicator.Visibility = Visibility.Collapsed;
                Debug.WriteLine($"Error: {ex.Message}");
            }
        }

        /// <summary>
        /// Advances one track with wraparound; with 7 tracks, index 6 gives (6 + 1) % 7 = 0, and
        /// with nothing played yet (-1) it gives 0.
        /// </summary>
        private void PlayNextTrack()
        {
            if (HipHopTracks.Count > 0)
            {
                int nextIndex = (currentTrackIndex + 1) % HipHopTracks.Count;
                PlayMusic(HipHopTracks[nextIndex]);
            }
            else
            {
                isPlaying = false;
                UpdatePlayButtonIcon(false);
                progressTimer?.Stop();
                ControlBarTitle.Text = "No track selected";
                ControlBarArtist.Text = "Tap a track to play";
                ControlBarCover.Source = new BitmapImage(new Uri("ms-appx:///Assets/DefaultAlbum.png"));
                BlurredCoverSource.UriSource = new Uri("ms-appx:///Assets/DefaultAlbum.png");
            }
        }

        /// <summary>
        /// Steps back one track with wraparound; adding Count keeps the value non-negative, so with
        /// 7 tracks index 0 gives (0 - 1 + 7) % 7 = 6.
        /// </summary>
        private void PlayPreviousTrack()
        {
            if (HipHopTracks.Count > 0)
            {
                // With nothing played yet (-1) and 7 tracks this gives (-1 - 1 + 7) % 7 = 5.
                int previousIndex = (currentTrackIndex - 1 + HipHopTracks.Count) % HipHopTracks.Count;
                PlayMusic(HipHopTracks[previousIndex]);
            }
        }

        /// <summary>
        /// Turns on the five system buttons this page handles and starts the system status as
        /// Stopped.
        /// </summary>
        private void InitializeSystemMedia()
        {
            SystemMediaTransportControls systemMediaControls = SystemMediaTransportControls.GetForCurrentView();
            systemMediaControls.IsPlayEnabled = true;
            systemMediaControls.IsPauseEnabled = true;
            systemMediaControls.IsNextEnabled = true;
            systemMediaControls.IsPreviousEnabled = true;
            systemMediaControls.IsStopEnabled = true;
            // Attached per page instance and removed in OnNavigatingFrom.
            systemMediaControls.ButtonPressed += SystemMediaControls_ButtonPressed;
            systemMediaControls.PlaybackStatus = MediaPlaybackStatus.Stopped;

            Debug.WriteLine("System media controls initialized");
        }

        /// <summary>
        /// Handles the system media buttons; the event can arrive off the UI thread, so the work
        /// runs on the dispatcher.
        /// </summary>
        private async void SystemMediaControls_ButtonPressed(
    SystemMediaTransportControls sender,
    SystemMediaTransportControlsButtonPressedEventArgs args
)
        {
            await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
            {
                Debug.WriteLine($"System media button pressed: {args.Button}");

                switch (args.Button)
                {
                    case SystemMediaTransportControlsButton.Play:
                        // Play only resumes when a track has been chosen and the player is not
                        // already playing; otherwise the press is ignored.
                        if (_mediaPlayer.PlaybackSession.PlaybackState != MediaPlaybackState.Playing)
                        {
                            if (currentTrackIndex >= 0)
                            {
                                _mediaPlayer.Play();
                                isPlaying = true;
                                UpdatePlayButtonIcon(true);
                                UpdateSystemPlaybackStatus(MediaPlaybackStatus.Playing);
                            }
                        }
                        break;

                    case SystemMediaTransportControlsButton.Pause:
                        if (_mediaPlayer.PlaybackSession.PlaybackState == MediaPlaybackState.Playing)
                        {
                            _mediaPlayer.Pause();
                            isPlaying = false;
                            UpdatePlayButtonIcon(false);
                            UpdateSystemPlaybackStatus(MediaPlaybackStatus.Paused);
                        }
                        break;

                    case SystemMediaTransportControlsButton.Next:
                        if (HipHopTracks.Count > 0)
                        {
                            PlayNextTrack();
                            UpdateFullScreenPlayer();
                        }
                        break;

                    case SystemMediaTransportControlsButton.Previous:
                        if (HipHopTracks.Count > 0)
                        {
                            PlayPreviousTrack();
                            UpdateFullScreenPlayer();
                        }
                        break;

                    // Stop pauses the player rather than ending playback, so the position is kept,
                    // while the system status is reported as Stopped.
                    case SystemMediaTransportControlsButton.Stop:
                        _mediaPlayer.Pause();
                        isPlaying = false;
                        UpdatePlayButtonIcon(false);
                        UpdateSystemPlaybackStatus(MediaPlaybackStatus.Stopped);
                        break;
                }
            });
        }

        /// <summary>
        /// Only sets the status shown by the system controls; the player itself is not touched.
        /// </summary>
        private void UpdateSystemPlaybackStatus(MediaPlaybackStatus status)
        {
            SystemMediaTransportControls systemMediaControls = SystemMediaTransportControls.GetForCurrentView();
            systemMediaControls.PlaybackStatus = status;
        }

        /// <summary>
        /// Fills the system media display with the track's title, artist and cover, then commits it
        /// with Update.
        /// </summary>
        private void UpdateSystemMediaInfo(TrackItem track)
        {
            SystemMediaTransportControls systemMediaControls = SystemMediaTransportControls.GetForCurrentView();

            systemMediaControls.DisplayUpdater.Type = MediaPlaybackType.Music;
            systemMediaControls.DisplayUpdater.MusicProperties.Title = track.Title;
            systemMediaControls.DisplayUpdater.MusicProperties.Artist = track.Artist;

            // A bad cover path falls back to the default image, and if that also fails the
            // thumbnail is left as it was.
            try
            {
                systemMediaControls.DisplayUpdater.Thumbnail =
                    RandomAccessStreamReference.CreateFromUri(new Uri(track.AlbumCoverPath));
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"Error setting thumbnail: {ex.Message}");
                try
                {
                    systemMediaControls.DisplayUpdater.Thumbnail =
                        RandomAccessStreamReference.CreateFromUri(new Uri("ms-appx:///Assets/DefaultAlbum.png"));
                }
                catch { }
            }

            // The display properties take effect only once Update is called, so it runs after
            // every field is set.
            systemMediaControls.DisplayUpdater.Update();
        }

        private void InitializeProgressTimer()
        {
            progressTimer = new DispatcherTimer();
            // Ticks twice a second, which is often enough for a seconds readout.
            progressTimer.Interval = TimeSpan.FromMilliseconds(500);
            progressTimer.Tick += ProgressTimer_Tick;
        }

        /// <summary>
        /// Skips the update while the session is missing or the duration is still unknown (zero),
        /// which also keeps the slider maximum from being set to 0.
        /// </summary>
        private void ProgressTimer_Tick(object sender, object e)
        {
            if (_mediaPlayer.PlaybackSession != null &&
                _mediaPlayer.PlaybackSession.NaturalDuration.TotalSeconds > 0)
            {
                TimeSpan duration = _mediaPlayer.PlaybackSession.NaturalDuration;
                TimeSpan position = _mediaPlayer.PlaybackSession.Position;

                // The slider works in seconds: a 3:30 track gives Maximum 210, and a position of
                // 65 seconds shows as 1:05.
                ProgressSlider.Maximum = duration.TotalSeconds;
                ProgressSlider.Value = position.TotalSeconds;

                // Minutes and seconds below an hour; from an hour on the hours come first, so a
                // position of 1:05:30 shows as 1:05:30.
                CurrentTimeText.Text = position.ToString(position.TotalHours >= 1 ? @"h\:mm\:ss" : @"m\:ss");
                TotalTimeText.Text = duration.ToString(duration.TotalHours >= 1 ? @"h\:mm\:ss" : @"m\:ss");
            }
        }

        /// <summary>
        /// Builds the fixed playlist and binds it to the list control in code rather than through a
        /// XAML binding.
        /// </summary>
        private void LoadHipHopTracks()
        {
            HipHopTracks = new ObservableCollection<TrackItem>
            {
                new TrackItem {
                    Title = "RETALIATION",
                    AudioPath = "https://tracks.example/retaliation.mp3",
                    AlbumCoverPath = "https://tracks.example/retaliation.png",
                    Artist = "fatestchan"
                },

new TrackItem {
    Title = "CATATONIC",
    AudioPath = "https://ia601701.us.archive.org/11/items/stilliloveyou/CATATONIC%20-%20fatestchan.mp3",
    AlbumCoverPath = "https://tracks.example/catatonic.png",
    Artist = "fatestchan"
},
new TrackItem {
    Title = "Fluxxwave (REMIX)",
    AudioPath ="https://tracks.example/fluxrm.mp3",
    AlbumCoverPath = "https://i.scdn.co/image/ab67616d0000b273aa00c31473fe4542a1ed81a2",
    Artist = "clovis reyes, EPROVES REMIX"
},


new TrackItem {
    Title = "Betrayal LV.2 ( JP REMIX )",
    AudioPath = "https://tracks.example/betrayal2o.mp3",
    AlbumCoverPath = "https://f4.bcbits.com/img/0038216326_10.jpg",
    Artist = "fate$tchan, Ricky Wu"
},
new TrackItem {
    Title = "ORQUESTRA MALDITA_BR (EPROVES REMIX)",
    AudioPath = "https://tracks.example/br.mp3",
    AlbumCoverPath = "https://i.scdn.co/image/ab67616d0000b2735443e7ddafe075e963a6bd34",
    Artist = "EPROVES REMIX"
},
new TrackItem {
    Title = SPECIAL_TRACK_TITLE,
    AudioPath = "https://tracks.example/betrayal1.mp3",
    AlbumCoverPath = "https://tracks.example/VOL1.jpg",
    Artist = "fate$tchan"
},
new TrackItem {
    Title = "WAKE UP (REMIX)",
    AudioPath = "https://tracks.example/wakeup.mp3",
    AlbumCoverPath = "https://i.scdn.co/image/ab67616d0000b273a3a0d9665cc88b29b1d69f8f",
    Artist = "MOONDEITY, EPROVES REMIX"
},

            };

            // ItemsSource takes the collection object itself, so the list reflects adds and
            // removes made to HipHopTracks later.
            HipHopTracksControl.ItemsSource = HipHopTracks;
        }

        /// <summary>
        /// Swaps the full-screen backdrop from the blurred cover to a looping-style video: the
        /// video shows at 0.9 opacity, the blurred cover fades to 0 and the album art with its
        /// overlay is hidden.
        /// </summary>
        private void EnableVideoBackground()
        {
            try
            {
                VideoBackground.Visibility = Visibility.Visible;
                VideoBackground.Opacity = 0.9;
                FullScreenBlurredBackground.Opacity = 0.0;
                AlbumArtContainer.Visibility = Visibility.Collapsed;

                VideoOverlay.Visibility = Visibility.Visible;
                AlbumArtOverlay.Visibility = Visibility.Collapsed;

                VideoBackground.Source = new Uri(BETRAYAL_VIDEO_PATH);
                VideoBackground.Play();

                Debug.WriteLine("Video background enabled for Betrayal LV.1 with 0.9 opacity");
            }
            catch (Exception ex)
            {
                // If setting up the video throws, the view is put back to the cover layout.
                Debug.WriteLine($"Error playing video background: {ex.Message}");
                DisableVideoBackground();
            }
        }

        /// <summary>
        /// Restores the cover layout; the blurred backdrop goes back to 0.4 opacity and the video
        /// is stopped as well as hidden.
        /// </summary>
        private void DisableVideoBackground()
        {
            VideoBackground.Visibility = Visibility.Collapsed;
            VideoBackground.Stop();

            FullScreenBlurredBackground.Opacity = 0.4;
            AlbumArtContainer.Visibility = Visibility.Visible;

            VideoOverlay.Visibility = Visibility.Collapsed;
            AlbumArtOverlay.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Chooses the backdrop by exact title match against SPECIAL_TRACK_TITLE; any other title,
        /// or a null one, gets the cover layout.
        /// </summary>
        private void SetVideoBackground(string trackTitle)
        {
            if (trackTitle == SPECIAL_TRACK_TITLE)
            {
                EnableVideoBackground();
            }
            else
            {
                DisableVideoBackground();
            }
        }

        /// <summary>
        /// Fills the full-screen view from the current track, syncs its play icon with isPlaying
        /// and shows it.
        /// </summary>
        private void OpenFullScreenPlayer()
        {
            if (currentTrackIndex >= 0 && currentTrackIndex < HipHopTracks.Count)
            {
                TrackItem track = HipHopTracks[currentTrackIndex];

                // No try/catch here, so a bad cover path throws out of this method, unlike in
                // PlayMusic.
                FullScreenAlbumArt.Source = new BitmapImage(new Uri(track.AlbumCoverPath));
                FullScreenTitle.Text = track.Title;
                FullScreenArtist.Text = track.Artist ?? "Unknown Artist";

                FullScreenBlurredSource.UriSource = new Uri(track.AlbumCoverPath);
                SetVideoBackground(track.Title);
            }

            // The icon is found by name inside the button's visual tree, which exists only once
            // the button has been laid out; a null result just skips the update.
            SymbolIcon fullScreenSymbol = FindChild<SymbolIcon>(FullScreenPlayButton, "FullScreenPlayIcon");
            if (fullScreenSymbol != null)
            {
                fullScreenSymbol.Symbol = isPlaying ? Symbol.Pause : Symbol.Play;
            }

            FullScreenPlayer.Visibility = Visibility.Visible;
            // Started even with no track chosen; the tick handler does nothing until a duration is
            // known.
            progressTimer?.Start();
        }

        /// <summary>
        /// Hides the view and stops the timer; playback itself continues.
        /// </summary>
        private void CloseFullScreenPlayer()
        {
            FullScreenPlayer.Visibility = Visibility.Collapsed;
            progressTimer?.Stop();

            // The video is stopped before DisableVideoBackground restores the cover layout.
            VideoBackground.Stop();
            DisableVideoBackground();
        }

        /// <summary>
        /// Refreshes the full-screen view after a track change, but only while it is visible, so
        /// callers may call it unconditionally.
        /// </summary>
        private void UpdateFullScreenPlayer()
        {
            if (FullScreenPlayer.Visibility == Visibility.Visible &&
                currentTrackIndex >= 0 && currentTrackIndex < HipHopTracks.Count)
            {
                TrackItem track = HipHopTracks[currentTrackIndex];
                FullScreenAlbumArt.Source = new BitmapImage(new Uri(track.AlbumCoverPath));
                FullScreenTitle.Text = track.Title;
                FullScreenArtist.Text = track.Artist ?? "Unknown Artist";

                FullScreenBlurredSource.UriSource = new Uri(track.AlbumCoverPath);
                SetVideoBackground(track.Title);
            }
        }

        /// <summary>
        /// The track comes from the button's Tag, set in the item template; any other sender or Tag
        /// is ignored.
        /// </summary>
        private void HipHopTrackPlay_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button?.Tag is TrackItem trackItem)
            {
                PlayMusic(trackItem);
            }
        }

        /// <summary>
        /// Tapping a row plays the TrackItem that the row's Grid is bound to.
        /// </summary>
        private void HipHopTrack_Tapped(object sender, TappedRoutedEventArgs e)
        {
            var grid = sender as Grid;
            if (grid?.DataContext is TrackItem trackItem)
            {
                PlayMusic(trackItem);
            }
        }

        /// <summary>
        /// Only toggles the player; the icon and isPlaying change later through the
        /// CurrentStateChanged handler.
        /// </summary>
        private void ControlBarPlayButton_Click(object sender, RoutedEventArgs e)
        {
            // Any state other than Playing, such as paused, buffering or opening, counts as
            // stopped and leads to Play.
            if (_mediaPlayer.PlaybackSession.PlaybackState == MediaPlaybackState.Playing)
            {
                _mediaPlayer.Pause();
            }
            else if (currentTrackIndex >= 0)
            {
                _mediaPlayer.Play();
            }
        }

        /// <summary>
        /// Same toggle as the control bar button, for the full-screen view.
        /// </summary>
        private void FullScreenPlayButton_Click(object sender, RoutedEventArgs e)
        {
            if (_mediaPlayer.PlaybackSession.PlaybackState == MediaPlaybackState.Playing)
            {
                _mediaPlayer.Pause();
            }
            else if (currentTrackIndex >= 0)
            {
                _mediaPlayer.Play();
            }
        }

        /// <summary>
        /// Next and previous also refresh the full-screen view, which is a no-op when it is hidden.
        /// </summary>
        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            PlayNextTrack();
            UpdateFullScreenPlayer();
        }

        private void PreviousButton_Click(object sender, RoutedEventArgs e)
        {
            PlayPreviousTrack();
            UpdateFullScreenPlayer();
        }

        /// <summary>
        /// Does nothing when there is no page to go back to.
        /// </summary>
        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            if (Frame.CanGoBack)
            {
                Frame.GoBack();
            }
        }

        /// <summary>
        /// Hooks the system back request and, when the shared player is already playing, shows the
        /// pause icon at once.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            SystemNavigationManager systemNavigationManager = SystemNavigationManager.GetForCurrentView();
            systemNavigationManager.BackRequested += OnBackRequested;

            // Only the playing case is synced; otherwise the icon stays as it was when the page
            // was built.
            if (_mediaPlayer.PlaybackSession.PlaybackState == MediaPlaybackState.Playing)
            {
                isPlaying = true;
                UpdatePlayButtonIcon(true);
            }

            base.OnNavigatedTo(e);
        }

        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            SystemNavigationManager.GetForCurrentView().BackRequested -= OnBackRequested;
            // The shared player and the system controls outlive this page, and a return builds a
            // new page: this one's handlers come off them, and its timer stops.
            _mediaPlayer.MediaOpened -= _mediaOpenedHandler;
            _mediaPlayer.MediaEnded -= _mediaEndedHandler;
            _mediaPlayer.CurrentStateChanged -= _stateChangedHandler;
            SystemMediaTransportControls.GetForCurrentView().ButtonPressed -= SystemMediaControls_ButtonPressed;
            progressTimer?.Stop();
            base.OnNavigatingFrom(e);
        }

        /// <summary>
        /// Marks the request handled only when HandleBackButton acted, leaving it to the system
        /// otherwise.
        /// </summary>
        private void OnBackRequested(object sender, BackRequestedEventArgs e)
        {
            if (HandleBackButton())
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Back closes the innermost open layer first: the menu, then the full-screen view, and
        /// only then leaves the page.
        /// </summary>
        private bool HandleBackButton()
        {
            if (MenuPanel.Visibility == Visibility.Visible)
            {
                CloseMenu();
                return true;
            }
            else if (FullScreenPlayer.Visibility == Visibility.Visible)
            {
                CloseFullScreenPlayer();
                return true;
            }
            else if (Frame.CanGoBack)
            {
                // With both overlays closed, back leaves the page when the frame allows it;
                // otherwise false is returned.
                Frame.GoBack();
                return true;
            }
            return false;
        }

        private void CloseFullScreenPlayer_Click(object sender, RoutedEventArgs e)
        {
            CloseFullScreenPlayer();
        }

        private void MenuButton_Click(object sender, RoutedEventArgs e)
        {
            ToggleMenu();
        }

        private void CloseMenu_Click(object sender, RoutedEventArgs e)
        {
            CloseMenu();
        }

        private void MenuOverlay_Tapped(object sender, TappedRoutedEventArgs e)
        {
            CloseMenu();
        }

        /// <summary>
        /// Opens or closes the menu depending on isMenuOpen, so the flag must stay in step with
        /// OpenMenu and CloseMenu.
        /// </summary>
        private void ToggleMenu()
        {
            if (isMenuOpen)
            {
                CloseMenu();
            }
            else
            {
                OpenMenu();
            }
        }

        /// <summary>
        /// Shows the panel and the dimming overlay and slides the panel to X offset 0.
        /// </summary>
        private void OpenMenu()
        {
            MenuPanel.Visibility = Visibility.Visible;
            MenuOverlay.Visibility = Visibility.Visible;
            MenuTransform.X = 0;
            isMenuOpen = true;
        }

        /// <summary>
        /// Puts the panel back at X offset 280 and hides both panel and overlay; calling it while
        /// already closed changes nothing visible.
        /// </summary>
        private void CloseMenu()
        {
            MenuTransform.X = 280;
            MenuPanel.Visibility = Visibility.Collapsed;
            MenuOverlay.Visibility = Visibility.Collapsed;
            isMenuOpen = false;
        }

        /// <summary>
        /// Opens the full-screen view only when a valid track is chosen, so taps before any
        /// playback are ignored.
        /// </summary>
        private void ControlBar_Tapped(object sender, TappedRoutedEventArgs e)
        {
            if (currentTrackIndex >= 0 && currentTrackIndex < HipHopTracks.Count)
            {
                OpenFullScreenPlayer();
            }
        }

        /// <summary>
        /// Sets both play buttons' icons, Pause while playing and Play otherwise; a missing icon is
        /// skipped.
        /// </summary>
        private void UpdatePlayButtonIcon(bool playing)
        {
            SymbolIcon controlBarSymbol = FindChild<SymbolIcon>(ControlBarPlayButton, "PlayPauseIcon");
            if (controlBarSymbol != null)
            {
                controlBarSymbol.Symbol = playing ? Symbol.Pause : Symbol.Play;
            }

            SymbolIcon fullScreenSymbol = FindChild<SymbolIcon>(FullScreenPlayButton, "FullScreenPlayIcon");
            if (fullScreenSymbol != null)
            {
                fullScreenSymbol.Symbol = playing ? Symbol.Pause : Symbol.Play;
            }
        }

        /// <summary>
        /// Depth-first search of the visual tree for the first T, optionally by Name; a null
        /// parent, no match or an unlaid-out tree gives null.
        /// </summary>
        private T FindChild<T>(DependencyObject parent, string childName = null) where T : DependencyObject
        {
            if (parent == null) return null;

            T foundChild = null;
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);

            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);

                // Only elements that are not T are searched into, so a T whose name does not match
                // is skipped along with everything beneath it.
                if (!(child is T))
                {
                    foundChild = FindChild<T>(child, childName);
                    if (foundChild != null) break;
                }
                else if (!string.IsNullOrEmpty(childName))
                {
                    // A T that is not a FrameworkElement has no Name and cannot match when a name
                    // is given.
                    var frameworkElement = child as FrameworkElement;
                    if (frameworkElement != null && frameworkElement.Name == childName)
                    {
                        foundChild = (T)child;
                        break;
                    }
                }
                else
                {
                    // With no name given, the first T found in depth-first order is returned.
                    foundChild = (T)child;
                    break;
                }
            }

            return foundChild;
        }

        /// <summary>
        /// Closes the menu, then goes back without checking CanGoBack.
        /// </summary>
        private void MenuHome_Click(object sender, RoutedEventArgs e)
        {
            CloseMenu();
            Frame.GoBack();
        }

        /// <summary>
        /// The library and settings entries only close the menu.
        /// </summary>
        private void MenuLibrary_Click(object sender, RoutedEventArgs e)
        {
            CloseMenu();
        }

        private void MenuSettings_Click(object sender, RoutedEventArgs e)
        {
            CloseMenu();
        }
    }
}
