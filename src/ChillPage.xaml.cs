/*
 * Plays a fixed list of chill tracks through a player shared across the app, and keeps this page's
 * control bar, full-screen view, side menu and the system media controls in step with it. Track
 * choices come from the list, the system Next and Previous buttons and track ends, and each goes
 * through PlayMusic. PlayMusic records currentTrackIndex and hands the track to
 * AppMediaPlayer.PlayTrack. The player's events then return through Dispatcher.RunAsync to update
 * isPlaying, the play icons and the progress timer. The constructor attaches the player handlers
 * and OnNavigatingFrom detaches them, because the player and the system controls outlive each page
 * instance.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Shapes;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Automation;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Windows.UI.Xaml.Data;
using Windows.Media.Core;
using Windows.Media.Playback;
using Windows.Media;
using Windows.Storage.Streams;

namespace MusicApp
{
    public sealed partial class ChillPage : Page
    {
        /// <summary>
        /// Ticks every 500 ms to copy the player's position into the slider and time texts. It
        /// starts when media opens or the full-screen view opens. It stops when that view closes,
        /// when the page is left, or when a track ends with no tracks listed.
        /// </summary>
        private DispatcherTimer progressTimer;
        public ObservableCollection<TrackItem> ChillTracks { get; set; }
        /// <summary>
        /// True once a track from ChillTracks has been chosen, whether or not audio is playing; a
        /// paused track still counts.
        /// </summary>
        public bool IsTrackPlaying => currentTrackIndex >= 0;
        /// <summary>
        /// Events for any media opened on this shared player reach this page's handlers while they
        /// are attached, including media started from other code.
        /// </summary>
        private MediaPlayer _mediaPlayer;
        // Kept so that OnNavigatingFrom can take this page's handlers off the shared player.
        private Windows.Foundation.TypedEventHandler<MediaPlayer, object> _mediaOpenedHandler, _mediaEndedHandler, _stateChangedHandler;
        /// <summary>
        /// Position of the chosen track in ChillTracks, or -1 when none is chosen. Play requests
        /// from the buttons are ignored while it is -1, and next/previous arithmetic starts from
        /// it.
        /// </summary>
        private int currentTrackIndex = -1;
        /// <summary>
        /// Mirrors whether the player is in the Playing state; OpenFullScreenPlayer reads it to
        /// pick the full-screen icon when that view is shown.
        /// </summary>
        private bool isPlaying = false;
        /// <summary>
        /// Kept apart from MenuPanel visibility so ToggleMenu can choose between opening and
        /// closing.
        /// </summary>
        private bool isMenuOpen = false;

        public ChillPage()
        {
            // Must run first, because the setup calls below touch named elements such as
            // ChillTracksControl, which exist only after the markup is loaded.
            this.InitializeComponent();
            // The page works on the app-wide player rather than one of its own, so nothing here
            // pauses or disposes it when the page is left.
            _mediaPlayer = AppMediaPlayer.Player;
            SetupMediaPlayerEvents();
            InitializeProgressTimer();
            InitializeSystemMedia();
            LoadChillTracks();
        }

        /// <summary>
        /// Each handler is added to the shared player every time a page instance is constructed,
        /// and kept in a field so that OnNavigatingFrom removes it when the page is left.
        /// </summary>
        private void SetupMediaPlayerEvents()
        {
            // Set up media opened event
            _mediaPlayer.MediaOpened += _mediaOpenedHandler = async (s, e) =>
            {
                // Player events arrive off the UI thread, so each handler queues its work on the
                // page's dispatcher before touching controls.
                await Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, () =>
                {
                    // Opening ends the loading state PlayMusic started; the system controls'
                    // status is left to the state-change handler.
                    LoadingIndicator.Visibility = Visibility.Collapsed;
                    isPlaying = true;
                    UpdatePlayButtonIcon(true);
                    progressTimer?.Start();
                });
            };

            // Set up media ended event
            _mediaPlayer.MediaEnded += _mediaEndedHandler = async (s, e) =>
            {
                await Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, () =>
                {
                    // Wraps from the last track to the first: with seven tracks and index 6, (6 +
                    // 1) % 7 = 0. The Count check keeps the modulo from dividing by zero.
                    if (ChillTracks.Count > 0)
                    {
                        int nextIndex = (currentTrackIndex + 1) % ChillTracks.Count;
                        PlayMusic(ChillTracks[nextIndex]);
                    }
                    else
                    {
                        // With nothing to play, the control bar goes back to its empty-state texts
                        // and the bundled default cover.
                        isPlaying = false;
                        UpdatePlayButtonIcon(false);
                        progressTimer?.Stop();
                        ControlBarTitle.Text = "No track selected";
                        ControlBarArtist.Text = "Tap a track to play";
                        ControlBarCover.Source = new BitmapImage(new Uri("ms-appx:///Assets/DefaultAlbum.png"));
                        BlurredCoverSource.UriSource = new Uri("ms-appx:///Assets/DefaultAlbum.png");
                    }
                });
            };

            // Set up playback state management
            _mediaPlayer.CurrentStateChanged += _stateChangedHandler = async (s, e) =>
            {
                await Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, () =>
                {
                    // Any state other than Playing, such as Opening, Buffering or Paused, shows as
                    // paused on the page icons and in the system controls.
                    isPlaying = _mediaPlayer.PlaybackSession.PlaybackState == MediaPlaybackState.Playing;
                    UpdatePlayButtonIcon(isPlaying);
                    UpdateSystemPlaybackStatus(isPlaying ? MediaPlaybackStatus.Playing : MediaPlaybackStatus.Paused);
                });
            };
        }

        private void PlayMusic(TrackItem trackItem)
        {
            // IndexOf locates the track in the list so later next/previous steps start from it; a
            // track not in ChillTracks sets the index to -1 and nothing else happens.
            currentTrackIndex = ChillTracks.IndexOf(trackItem);
            if (currentTrackIndex == -1) return;

            // Update UI immediately
            ControlBarTitle.Text = trackItem.Title;
            // The control bar is filled before the player is asked to load, so it names the new
            // track while loading; a null Artist shows as "Unknown Artist".
            ControlBarArtist.Text = trackItem.Artist ?? "Unknown Artist";

            // A cover path that is not a valid absolute URI makes the Uri constructor throw. The
            // exception is swallowed, and the previous cover stays in place.
            try
            {
                ControlBarCover.Source = new BitmapImage(new Uri(trackItem.AlbumCoverPath));
                BlurredCoverSource.UriSource = new Uri(trackItem.AlbumCoverPath);
            }
            catch { }

            // The loading indicator goes up before the call. It comes down either in the
            // MediaOpened handler or, if PlayTrack throws, in the catch below.
            try
            {
                // Show loading indicator
                LoadingIndicator.Visibility = Visibility.Visible;

                // Play using the global media player
                AppMediaPlayer.PlayTrack(
                    trackItem.AudioPath,
                    trackItem.Title,
                    trackItem.Artist,
                    trackItem.AlbumCoverPath);
            }
            catch (Exception ex)
            {
                LoadingIndicator.Visibility = Visibility.Collapsed;
                System.Diagnostics.Debug.WriteLine($"Error: {ex.Message}");
            }

            // An open full-screen view is filled again, so it shows the new track too, such as the
            // next one after a track ends.
            if (FullScreenPlayer.Visibility == Visibility.Visible)
            {
                OpenFullScreenPlayer();
            }
        }

        private void InitializeMediaPlayer()
        {
            _mediaPlayer = new MediaPlayer();
            _mediaPlayer.Volume = 1.0;

            // Add background service support
            _mediaPlayer.AudioCategory = MediaPlayerAudioCategory.Media;

            // Handle playback events
            _mediaPlayer.MediaOpened += async (s, e) =>
            {
                await Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, () =>
                {
                    LoadingIndicator.Visibility = Visibility.Collapsed;
                    if (currentTrackIndex >= 0 && currentTrackIndex < ChillTracks.Count)
                    {
                        var track = ChillTracks[currentTrackIndex];
                        UpdateAlbumArt(track);
                    }
                    _mediaPlayer.Play();
                    isPlaying = true;
                    UpdatePlayButtonIcon(true);
                    UpdateSystemPlaybackStatus(MediaPlaybackStatus.Playing);
                    progressTimer?.Start();
                });
            };

            _mediaPlayer.MediaEnded += async (s, e) =>
            {
                await Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, () =>
                {
                    if (ChillTracks.Count > 0)
                    {
                        int nextIndex = (currentTrackIndex + 1) % ChillTracks.Count;
                        PlayMusic(ChillTracks[nextIndex]);
                    }
                    else
                    {
                        isPlaying = false;
                        UpdatePlayButtonIcon(false);
                        UpdateSystemPlaybackStatus(MediaPlaybackStatus.Stopped);
                        progressTimer?.Stop();
                    }
                });
            };

            // Handle playback state changes
            _mediaPlayer.CurrentStateChanged += async (s, e) =>
            {
                await Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, () =>
                {
                    isPlaying = _mediaPlayer.PlaybackSession.PlaybackState == MediaPlaybackState.Playing;
                    UpdatePlayButtonIcon(isPlaying);
                    var status = isPlaying ? MediaPlaybackStatus.Playing : MediaPlaybackStatus.Paused;
                    UpdateSystemPlaybackStatus(status);
                });
            };
        }

        private void InitializeSystemMedia()
        {
            // Get system media controls
            var systemControls = SystemMediaTransportControls.GetForCurrentView();
            // All five buttons are enabled up front, and the press handler decides per button
            // whether a press does anything.
            systemControls.IsPlayEnabled = true;
            systemControls.IsPauseEnabled = true;
            systemControls.IsNextEnabled = true;
            systemControls.IsPreviousEnabled = true;
            systemControls.IsStopEnabled = true;

            // Handle button presses from system controls (notification, hardware buttons)
            systemControls.ButtonPressed += SystemMediaControls_ButtonPressed;

            // Initial state
            systemControls.PlaybackStatus = MediaPlaybackStatus.Stopped;

            System.Diagnostics.Debug.WriteLine("System media controls initialized");
        }

        /// <summary>
        /// Mirrors the page's own buttons for presses from the system media controls. It updates
        /// isPlaying, the page icons and the reported status at once instead of waiting for the
        /// player's state event.
        /// </summary>
        private async void SystemMediaControls_ButtonPressed(SystemMediaTransportControls sender, SystemMediaTransportControlsButtonPressedEventArgs args)
        {
            // Handle system control requests on UI thread
            await Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, () =>
            {
                System.Diagnostics.Debug.WriteLine($"System media button pressed: {args.Button}");

                switch (args.Button)
                {
                    case SystemMediaTransportControlsButton.Play:
                        // Resume playback if paused
                        if (_mediaPlayer.PlaybackSession.PlaybackState != MediaPlaybackState.Playing && currentTrackIndex >= 0)
                        {
                            // Play only resumes an already chosen track; with no track chosen, the
                            // press does nothing rather than start the first one.
                            _mediaPlayer.Play();
                            isPlaying = true;
                            UpdatePlayButtonIcon(true);
                            UpdateSystemPlaybackStatus(MediaPlaybackStatus.Playing);
                        }
                        break;

                    case SystemMediaTransportControlsButton.Pause:
                        // Pause playback if playing
                        if (_mediaPlayer.PlaybackSession.PlaybackState == MediaPlaybackState.Playing)
                        {
                            _mediaPlayer.Pause();
                            isPlaying = false;
                            UpdatePlayButtonIcon(false);
                            UpdateSystemPlaybackStatus(MediaPlaybackStatus.Paused);
                        }
                        break;

                    case SystemMediaTransportControlsButton.Next:
                        // Skip to next track
                        if (ChillTracks.Count > 0)
                        {
                            // Before any track is chosen the index is -1, so Next gives (-1 + 1) %
                            // 7 = 0, the first track.
                            int nextIndex = (currentTrackIndex + 1) % ChillTracks.Count;
                            PlayMusic(ChillTracks[nextIndex]);
                        }
                        break;

                    case SystemMediaTransportControlsButton.Previous:
                        // Go to previous track
                        if (ChillTracks.Count > 0)
                        {
                            // Adding Count before the modulo keeps the result non-negative: from
                            // index 0 with seven tracks, (0 - 1 + 7) % 7 = 6, the last track. With
                            // no track chosen, (-1 - 1 + 7) % 7 = 5 picks the second to last.
                            int prevIndex = (currentTrackIndex - 1 + ChillTracks.Count) % ChillTracks.Count;
                            PlayMusic(ChillTracks[prevIndex]);
                        }
                        break;

                    case SystemMediaTransportControlsButton.Stop:
                        // Stop pauses rather than stopping the player, so the position is kept and
                        // a later Play resumes there, while the system controls are told Stopped.
                        _mediaPlayer.Pause();
                        isPlaying = false;
                        UpdatePlayButtonIcon(false);
                        UpdateSystemPlaybackStatus(MediaPlaybackStatus.Stopped);
                        break;
                }
            });
        }

        /// <summary>
        /// Sets only the status shown by the system controls; the player's own state is not
        /// touched.
        /// </summary>
        private void UpdateSystemPlaybackStatus(MediaPlaybackStatus status)
        {
            var systemControls = SystemMediaTransportControls.GetForCurrentView();
            systemControls.PlaybackStatus = status;
        }

        private void UpdateSystemMediaInfo(TrackItem track)
        {
            var systemControls = SystemMediaTransportControls.GetForCurrentView();

            // Update display info (shows in notifications, lock screen)
            var updater = systemControls.DisplayUpdater;
            updater.Type = MediaPlaybackType.Music;
            updater.MusicProperties.Title = track.Title;
            updater.MusicProperties.Artist = track.Artist;

            // Set thumbnail
            try
            {
                updater.Thumbnail = RandomAccessStreamReference.CreateFromUri(new Uri(track.AlbumCoverPath));
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"Error setting thumbnail: {ex.Message}");

                // Fallback to default image
                try
                {
                    updater.Thumbnail = RandomAccessStreamReference.CreateFromUri(new Uri("ms-appx:///Assets/DefaultAlbum.png"));
                }
                catch { }
            }

            // Update the display
            updater.Update();
        }

        private void InitializeProgressTimer()
        {
            progressTimer = new DispatcherTimer();
            // Half a second is the refresh rate of the progress slider and time texts.
            progressTimer.Interval = TimeSpan.FromMilliseconds(500);
            progressTimer.Tick += ProgressTimer_Tick;
        }

        private void ProgressTimer_Tick(object sender, object e)
        {
            // NaturalDuration stays zero until the media is open and its length is known, so the
            // check keeps the slider maximum from being set to 0 between tracks.
            if (_mediaPlayer.PlaybackSession != null && _mediaPlayer.PlaybackSession.NaturalDuration.TotalSeconds > 0)
            {
                var totalDuration = _mediaPlayer.PlaybackSession.NaturalDuration;
                var currentPosition = _mediaPlayer.PlaybackSession.Position;

                // Maximum is set on every tick because each track has its own length. Setting it
                // before Value keeps the new position from being clamped to the previous track's
                // length.
                ProgressSlider.Maximum = totalDuration.TotalSeconds;
                ProgressSlider.Value = currentPosition.TotalSeconds;

                // Hours are shown from an hour on, so a 1.5 hour mix at 1:05:30 shows 1:05:30.
                CurrentTimeText.Text = currentPosition.ToString(currentPosition.TotalHours >= 1 ? @"h\:mm\:ss" : @"m\:ss");
                // Each text picks its format on its own, so a 90-minute mix at five and a half
                // minutes in shows 5:30 against 1:30:00.
                TotalTimeText.Text = totalDuration.ToString(totalDuration.TotalHours >= 1 ? @"h\:mm\:ss" : @"m\:ss");
            }
        }

        private void LoadChillTracks()
        {
            // Seven fixed entries; their order is the play order used by track ends and by Next
            // and Previous.
            ChillTracks = new ObservableCollection<TrackItem>
            {
                new TrackItem
                {
                    Title = "1.5 hours LO-FI Mix",
                    Artist = "OpenTracks",
                    AlbumCoverPath = "https://images.unsplash.com/photo-1571330735066-03aaa9429d89?q=80&w=1000",
                    AudioPath = "https://media.example/lofi.mp3"
                },
                new TrackItem
                {
                    Title = "Relaxing Waves",
                    Artist = "Ocean Sounds",
                    AlbumCoverPath = "https://images.unsplash.com/photo-1505142468610-359e7d316be0?q=80&w=1000",
                    AudioPath = "https://ia801609.us.archive.org/32/items/beachfront-ocean-waves-relaxing-nature-sounds-3-hours/Beachfront%20Ocean%20Waves%20-%20Relaxing%20Nature%20Sounds%203%20Hours.mp3"
                },
                new TrackItem
                {
                    Title = "Ambient Dreams",
                    Artist = "Sleepy Beats",
                    AlbumCoverPath = "https://images.unsplash.com/photo-1511379938547-c1f69419868d?q=80&w=1000",
                    AudioPath = "https://media.example/lofi1.mp3"
                },
                new TrackItem
                {
                    Title = "Peaceful Mind",
                    Artist = "Meditation Music",
                    AlbumCoverPath = "https://images.unsplash.com/photo-1518609878373-06d740f60d8b?q=80&w=1000",
                    AudioPath = "https://media.example/lofi2.mp3"
                },
                new TrackItem
                {
                    Title = "Calm Breeze",
                    Artist = "Nature Sounds",
                    AlbumCoverPath = "https://images.unsplash.com/photo-1506905925346-21bda4d32df4?q=80&w=1000",
                    AudioPath = "https://media.example/lofi3.mp3"
                },
                new TrackItem
                {
                    Title = "Cozy Alone Beats",
                    Artist = "Deep Sea Current",
                    AlbumCoverPath = "https://ia801500.us.archive.org/14/items/cozy-alone-lofi-chill-out-beats/Chambre%20de%20R%C3%AAve.jpg?cnt=0",
                    AudioPath = "https://dn721802.ca.archive.org/0/items/cozy-alone-lofi-chill-out-beats/Cozy%20Alone%20Lofi%20Chill%20Out%20Beats%20Music%20Mix.mp3"
                },
                new TrackItem
                {
                    Title = "Mes pensées le soir (V1)", AudioPath = "https://media.example/pensees.mp3", Artist = "LandeZa", AlbumCoverPath = "https://encrypted-tbn0.gstatic.com/images?q=tbn:ANd9GcTRdjhpMaD5UBpSp4yDlGWnExrAks2A9KpEhQ&s"
                }
            };
            // Assigned after the collection is complete, so the list control shows all seven
            // entries from the start and reflects later changes to the ObservableCollection.
            ChillTracksControl.ItemsSource = ChillTracks;
        }

        private void UpdateAlbumArt(TrackItem track)
        {
            try
            {
                ControlBarCover.Source = new BitmapImage(new Uri(track.AlbumCoverPath));
                BlurredCoverSource.UriSource = new Uri(track.AlbumCoverPath);
            }
            catch
            {
                ControlBarCover.Source = new BitmapImage(new Uri("ms-appx:///Assets/DefaultAlbum.png"));
                BlurredCoverSource.UriSource = new Uri("ms-appx:///Assets/DefaultAlbum.png");
            }
        }

        /// <summary>
        /// The list's play button carries its track in Tag; a sender that is not a Button, or a Tag
        /// that is not a TrackItem, is ignored.
        /// </summary>
        private void ChillTrackPlay_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            var track = button?.Tag as TrackItem;

            if (track != null)
            {
                PlayMusic(track);
            }
        }

        /// <summary>
        /// Tapping a row finds the track through the Grid's DataContext; any other sender or
        /// context is ignored.
        /// </summary>
        private void ChillTrack_Tapped(object sender, TappedRoutedEventArgs e)
        {
            var grid = sender as Grid;
            var track = grid?.DataContext as TrackItem;

            if (track != null)
            {
                PlayMusic(track);
            }
        }

        /// <summary>
        /// The icon is not changed here. Pause or Play changes the player's state, and the
        /// CurrentStateChanged handler then updates isPlaying, both icons and the system status.
        /// </summary>
        private void ControlBarPlayButton_Click(object sender, RoutedEventArgs e)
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

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            if (Frame.CanGoBack)
            {
                Frame.GoBack();
            }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Register back button handler
            Windows.UI.Core.SystemNavigationManager.GetForCurrentView().BackRequested
                += OnBackRequested;

            // Update play button state based on current playback
            if (_mediaPlayer.PlaybackSession.PlaybackState == MediaPlaybackState.Playing)
            {
                // Only the Playing case is synced here; when the player is not playing, isPlaying
                // and the icon are left as they are.
                isPlaying = true;
                UpdatePlayButtonIcon(true);
            }

            base.OnNavigatedTo(e);
        }

        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            Windows.UI.Core.SystemNavigationManager.GetForCurrentView().BackRequested
                -= OnBackRequested;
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
        /// Marks the system back request handled only when HandleBackButton acted, so an unhandled
        /// request falls through to the system.
        /// </summary>
        private void OnBackRequested(object sender, Windows.UI.Core.BackRequestedEventArgs e)
        {
            // Handle the back request
            if (HandleBackButton())
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Closes the innermost layer first: an open menu, then the full-screen view, and only then
        /// the page itself, so one back press undoes one step.
        /// </summary>
        private bool HandleBackButton()
        {
            // Check if menu is open
            if (MenuPanel.Visibility == Visibility.Visible)
            {
                CloseMenu();
                return true;
            }

            // Check if full screen player is open
            if (FullScreenPlayer.Visibility == Visibility.Visible)
            {
                CloseFullScreenPlayer();
                return true;
            }

            // Otherwise, try to navigate back
            if (Frame.CanGoBack)
            {
                Frame.GoBack();
                return true;
            }

            return false;
        }

        private void CloseFullScreenPlayer()
        {
            FullScreenPlayer.Visibility = Visibility.Collapsed;

            // The timer stops here as well, so the slider and time texts stop updating until media
            // opens again or the view is reopened.
            progressTimer?.Stop();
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

        private void OpenMenu()
        {
            MenuPanel.Visibility = Visibility.Visible;
            MenuOverlay.Visibility = Visibility.Visible;
            MenuTransform.X = 0;

            isMenuOpen = true;
        }

        private void CloseMenu()
        {
            // OpenMenu sets the offset back to 0, so the two methods keep this offset pair, both
            // visibilities and isMenuOpen in step.
            MenuTransform.X = 280;
            MenuPanel.Visibility = Visibility.Collapsed;
            MenuOverlay.Visibility = Visibility.Collapsed;

            isMenuOpen = false;
        }

        private void ControlBar_Tapped(object sender, TappedRoutedEventArgs e)
        {
            // The full-screen view opens only when a valid track is chosen; with none, tapping the
            // bar does nothing.
            if (currentTrackIndex >= 0 && currentTrackIndex < ChillTracks.Count)
            {
                OpenFullScreenPlayer();
            }
        }

        private void OpenFullScreenPlayer()
        {
            // Update full screen player UI with current track
            if (currentTrackIndex >= 0 && currentTrackIndex < ChillTracks.Count)
            {
                // Title, artist and both images are copied from the chosen track each time the
                // view opens, which is how PlayMusic refreshes a view that is already open.
                var currentTrack = ChillTracks[currentTrackIndex];

                FullScreenAlbumArt.Source = new BitmapImage(new Uri(currentTrack.AlbumCoverPath));
                FullScreenTitle.Text = currentTrack.Title;
                FullScreenArtist.Text = currentTrack.Artist ?? "Unknown Artist";
                FullScreenBlurredSource.UriSource = new Uri(currentTrack.AlbumCoverPath);
            }

            // Update play button state
            var playIcon = FindChild<SymbolIcon>(FullScreenPlayButton, "FullScreenPlayIcon");
            // The icon is found by name inside the button's visual tree. If the template has not
            // produced it yet, the lookup returns null and the icon is left as is.
            if (playIcon != null)
            {
                playIcon.Symbol = isPlaying ? Symbol.Pause : Symbol.Play;
            }

            FullScreenPlayer.Visibility = Visibility.Visible;
            // Starting the timer here brings the slider up to date while the view is shown, even
            // when the player is paused.
            progressTimer?.Start();
        }

        private void CloseFullScreenPlayer_Click(object sender, RoutedEventArgs e)
        {
            CloseFullScreenPlayer();
        }

        /// <summary>
        /// As with the control bar button, the icon follows later through the state-change handler.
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

        private void UpdatePlayButtonIcon(bool playing)
        {
            // Update in main control bar
            var playIcon = FindChild<SymbolIcon>(ControlBarPlayButton, "PlayPauseIcon");
            // Both icons change together so the control bar and the full-screen view agree; an
            // icon that cannot be found is skipped.
            if (playIcon != null)
            {
                playIcon.Symbol = playing ? Symbol.Pause : Symbol.Play;
            }

            // Update in full screen player
            var fullScreenPlayIcon = FindChild<SymbolIcon>(FullScreenPlayButton, "FullScreenPlayIcon");
            if (fullScreenPlayIcon != null)
            {
                fullScreenPlayIcon.Symbol = playing ? Symbol.Pause : Symbol.Play;
            }
        }

        // Helper method to find child elements by type and name
        private T FindChild<T>(DependencyObject parent, string childName = null) where T : DependencyObject
        {
            if (parent == null) return null;

            T foundChild = null;
            // Depth-first search of the visual tree: children are checked in order, and a child
            // that is not a T is searched through before its later siblings.
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);

            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);

                var typedChild = child as T;
                if (typedChild == null)
                {
                    // A hit anywhere below this child ends the whole search, so the first match in
                    // tree order wins.
                    foundChild = FindChild<T>(child, childName);
                    if (foundChild != null) break;
                }
                else if (!string.IsNullOrEmpty(childName))
                {
                    // A T whose name differs is passed over, and its own children are not
                    // searched.
                    if (child is FrameworkElement frameworkElement && frameworkElement.Name == childName)
                    {
                        foundChild = typedChild;
                        break;
                    }
                }
                else
                {
                    // With no name given, the first T found is returned.
                    foundChild = typedChild;
                    break;
                }
            }

            // Null when there is no match or the tree under the parent has not been built yet.
            return foundChild;
        }

        private void MenuHome_Click(object sender, RoutedEventArgs e)
        {
            CloseMenu();
            Frame.GoBack();
        }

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
