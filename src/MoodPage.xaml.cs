/*
 * Plays a fixed list of tracks through a player shared across the app (AppMediaPlayer.Player),
 * with a compact control bar, a full-screen player view and a slide-in menu. The constructor wires
 * the player events, the progress timer and the system transport controls, then fills MoodTracks.
 * Track selection, next and previous all end in PlayMusic, and currentTrackIndex is the cursor
 * every other method reads. Player and system-control events are moved onto the Dispatcher before
 * they touch controls. The control-bar and full-screen play buttons only call Play or Pause, and
 * the state-change handler then updates isPlaying and the icons.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using Windows.Media;
using System.Net.Http;
using Windows.Media.Playback;
using Windows.Storage.Streams;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Navigation;
using Windows.Media.Audio;
using Windows.Media.Effects;
using Windows.Graphics.Effects;
using BitmapImage = Windows.UI.Xaml.Media.Imaging.BitmapImage;
using Image = Windows.UI.Xaml.Controls.Image;
using Visibility = Windows.UI.Xaml.Visibility;
using System.Runtime.InteropServices.WindowsRuntime;

namespace MusicApp
{
    public sealed partial class MoodPage : Page
    {
        /// <summary>
        /// Refreshes the slider and time labels every 500 ms. It is started when media opens or the
        /// full-screen view opens, and stopped when that view closes, the list is empty at a track
        /// change, or the page is left.
        /// </summary>
        private DispatcherTimer progressTimer;
        /// <summary>
        /// The app-wide player from AppMediaPlayer. This page reads its state and calls Play or
        /// Pause on it, while starting a track goes through AppMediaPlayer.PlayTrack.
        /// </summary>
        private MediaPlayer _mediaPlayer;
        // Kept so that OnNavigatingFrom can take this page's handlers off the shared player.
        private Windows.Foundation.TypedEventHandler<MediaPlayer, object> _mediaOpenedHandler, _mediaEndedHandler, _stateChangedHandler;

        /// <summary>
        /// Compared by exact, case-sensitive equality in SetVideoBackground; only a track with this
        /// title switches the full-screen view to the video layer.
        /// </summary>
        private const string SPECIAL_TRACK_TITLE = "Midnight City";
        private const string MOOD_VIDEO_PATH = "ms-appx:///Assets/Videos/mood_canvas.mp4";
        private const string FALLBACK_VIDEO_PATH = "ms-appx:///Assets/Videos/fallback.mp4";

        public ObservableCollection<TrackItem> MoodTracks { get; set; }
        /// <summary>
        /// True once a track from MoodTracks has been chosen, whether or not audio is currently
        /// playing; pausing does not reset it.
        /// </summary>
        public bool IsTrackPlaying => currentTrackIndex >= 0;

        /// <summary>
        /// Index into MoodTracks of the selected track, or -1 when there is none. Next and previous
        /// step from it, and the guards across the page test it before indexing.
        /// </summary>
        private int currentTrackIndex = -1;
        /// <summary>
        /// Mirrors whether the player is in the Playing state. It is written by the player handlers
        /// and the system buttons, and read when the full-screen icon is set.
        /// </summary>
        private bool isPlaying = false;
        /// <summary>
        /// Read by ToggleMenu to pick a direction; only OpenMenu and CloseMenu write it.
        /// </summary>
        private bool isMenuOpen = false;

        public MoodPage()
        {
            this.InitializeComponent();
            // Takes the shared player instead of creating one, so playback started elsewhere
            // carries on and its state can be read here.
            _mediaPlayer = AppMediaPlayer.Player;
            // Must follow the assignment above, since the handlers are attached to _mediaPlayer.
            SetupMediaPlayerEvents();
            InitializeProgressTimer();
            InitializeSystemMedia();
            // Runs last; MoodTracks stays null until here, and none of the earlier steps read it.
            LoadMoodTracks();
        }

        private void SetupMediaPlayerEvents()
        {
            // Each lambda is stored in its field within the same expression, so OnNavigatingFrom
            // can remove that exact delegate. MediaPlayer raises these events off the UI thread,
            // which is why each one hops to the Dispatcher before touching any control.
            _mediaPlayer.MediaOpened += _mediaOpenedHandler = async (s, e) =>
            {
                await this.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
                {
                    // Hides the indicator that PlayMusic showed before handing the track over.
                    LoadingIndicator.Visibility = Visibility.Collapsed;
                    isPlaying = true;
                    UpdatePlayButtonIcon(true);
                    progressTimer?.Start();
                    // Checked because the selection may have changed or been cleared by the time
                    // the dispatched work runs.
                    if (currentTrackIndex >= 0 && currentTrackIndex < MoodTracks.Count)
                    {
                        UpdateSystemMediaInfo(MoodTracks[currentTrackIndex]);
                    }
                });
            };

            // At the end of a track, PlayNextTrack wraps around, so after the last track playback
            // returns to index 0.
            _mediaPlayer.MediaEnded += _mediaEndedHandler = async (s, e) =>
            {
                await this.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
                {
                    PlayNextTrack();
                    UpdateFullScreenPlayer();
                });
            };

            _mediaPlayer.CurrentStateChanged += _stateChangedHandler = async (s, e) =>
            {
                await this.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
                {
                    // State is read from the session, not the event args. Any state other than
                    // Playing, including opening or buffering, counts as paused for the icon and
                    // the system status.
                    isPlaying = _mediaPlayer.PlaybackSession.PlaybackState == MediaPlaybackState.Playing;
                    UpdatePlayButtonIcon(isPlaying);
                    MediaPlaybackStatus status = isPlaying ?
                        MediaPlaybackStatus.Playing : MediaPlaybackStatus.Paused;
                    UpdateSystemPlaybackStatus(status);
                });
            };
        }

        private void PlayMusic(TrackItem trackItem)
        {
            // IndexOf gives -1 for a track not in MoodTracks. That also resets currentTrackIndex,
            // which makes IsTrackPlaying false before the early return.
            currentTrackIndex = MoodTracks.IndexOf(trackItem);

            if (currentTrackIndex == -1) return;

            ControlBarTitle.Text = trackItem.Title;
            ControlBarArtist.Text = trackItem.Artist ?? "Unknown Artist";

            // new Uri throws on a null or malformed cover path; both cover images then fall back
            // to the packaged default.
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

            try
            {
                // Shown before the call so it is visible while the track opens. The MediaOpened
                // handler hides it, and the catch below hides it if the call throws.
                LoadingIndicator.Visibility = Visibility.Visible;

                AppMediaPlayer.PlayTrack(
                    trackItem.AudioPath,
                    trackItem.Title,
                    trackItem.Artist,
                    trackItem.AlbumCoverPath
                );

                // Published now and again on MediaOpened, so the system overlay shows the title
                // before the media has opened.
                UpdateSystemMediaInfo(trackItem);
            }
            catch (Exception ex)
            {
                LoadingIndicator.Visibility = Visibility.Collapsed;
                Debug.WriteLine($"Error: {ex.Message}");
            }
        }

        private void PlayNextTrack()
        {
            if (MoodTracks.Count > 0)
            {
                // Wraps around. With 5 tracks, index 4 gives (4+1)%5 = 0; with no track chosen
                // (-1) it gives 0, the first track.
                int nextIndex = (currentTrackIndex + 1) % MoodTracks.Count;
                PlayMusic(MoodTracks[nextIndex]);
            }
            else
            {
                // An empty list resets the control bar to a placeholder state instead of indexing
                // into nothing.
                isPlaying = false;
                UpdatePlayButtonIcon(false);
                progressTimer?.Stop();
                ControlBarTitle.Text = "No track selected";
                ControlBarArtist.Text = "Tap a track to play";
                ControlBarCover.Source = new BitmapImage(new Uri("ms-appx:///Assets/DefaultAlbum.png"));
                BlurredCoverSource.UriSource = new Uri("ms-appx:///Assets/DefaultAlbum.png");
            }
        }

        private void PlayPreviousTrack()
        {
            if (MoodTracks.Count > 0)
            {
                // Adding Count keeps the dividend non-negative, since C#'s % keeps the sign of the
                // left operand. At index 0 of 5, (0-1+5)%5 = 4, the last track; with no track
                // chosen (-1), (-1-1+5)%5 = 3.
                int prevIndex = (currentTrackIndex - 1 + MoodTracks.Count) % MoodTracks.Count;
                PlayMusic(MoodTracks[prevIndex]);
            }
        }

        /// <summary>
        /// Enables all five transport buttons and starts in Stopped. The ButtonPressed handler
        /// attached here is removed again in OnNavigatingFrom.
        /// </summary>
        private void InitializeSystemMedia()
        {
            SystemMediaTransportControls systemMediaControls = SystemMediaTransportControls.GetForCurrentView();
            systemMediaControls.IsPlayEnabled = true;
            systemMediaControls.IsPauseEnabled = true;
            systemMediaControls.IsNextEnabled = true;
            systemMediaControls.IsPreviousEnabled = true;
            systemMediaControls.IsStopEnabled = true;
            systemMediaControls.ButtonPressed += SystemMediaControls_ButtonPressed;
            systemMediaControls.PlaybackStatus = MediaPlaybackStatus.Stopped;
            Debug.WriteLine("System media controls initialized");
        }

        /// <summary>
        /// System button presses are not delivered on the UI thread, so the whole switch runs
        /// through the Dispatcher.
        /// </summary>
        private async void SystemMediaControls_ButtonPressed(SystemMediaTransportControls sender, SystemMediaTransportControlsButtonPressedEventArgs args)
        {
            await this.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
            {
                Debug.WriteLine($"System media button pressed: {args.Button}");

                switch (args.Button)
                {
                    case SystemMediaTransportControlsButton.Play:
                        if (_mediaPlayer.PlaybackSession.PlaybackState != MediaPlaybackState.Playing)
                        {
                            // Play only resumes when a track has been chosen; with none selected
                            // the press is ignored.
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
                        // Next and Previous also refresh the full-screen view;
                        // UpdateFullScreenPlayer does nothing while that view is hidden.
                        if (MoodTracks.Count > 0)
                        {
                            PlayNextTrack();
                            UpdateFullScreenPlayer();
                        }
                        break;

                    case SystemMediaTransportControlsButton.Previous:
                        if (MoodTracks.Count > 0)
                        {
                            PlayPreviousTrack();
                            UpdateFullScreenPlayer();
                        }
                        break;

                    case SystemMediaTransportControlsButton.Stop:
                        // Stop only pauses the player, so a later Play resumes from the same
                        // position, yet the system is told Stopped.
                        _mediaPlayer.Pause();
                        isPlaying = false;
                        UpdatePlayButtonIcon(false);
                        UpdateSystemPlaybackStatus(MediaPlaybackStatus.Stopped);
                        break;
                }
            });
        }

        private void UpdateSystemPlaybackStatus(MediaPlaybackStatus status)
        {
            SystemMediaTransportControls systemMediaControls = SystemMediaTransportControls.GetForCurrentView();
            systemMediaControls.PlaybackStatus = status;
        }

        private void UpdateSystemMediaInfo(TrackItem track)
        {
            // Fills the system overlay's display updater; none of these properties show until
            // Update() commits them at the end.
            SystemMediaTransportControls systemMediaControls = SystemMediaTransportControls.GetForCurrentView();
            SystemMediaTransportControlsDisplayUpdater updater = systemMediaControls.DisplayUpdater;

            updater.Type = MediaPlaybackType.Music;
            updater.MusicProperties.Title = track.Title;
            updater.MusicProperties.Artist = track.Artist;

            try
            {
                // A bad cover path falls back to the packaged default. If even that fails, the
                // thumbnail is left as it was and the title and artist are still committed.
                updater.Thumbnail = RandomAccessStreamReference.CreateFromUri(new Uri(track.AlbumCoverPath));
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"Error setting thumbnail: {ex.Message}");
                try
                {
                    updater.Thumbnail = RandomAccessStreamReference.CreateFromUri(new Uri("ms-appx:///Assets/DefaultAlbum.png"));
                }
                catch
                {
                }
            }

            updater.Update();
        }

        private void InitializeProgressTimer()
        {
            // A DispatcherTimer ticks on the UI thread, so ProgressTimer_Tick can set controls
            // without a Dispatcher hop.
            progressTimer = new DispatcherTimer();
            progressTimer.Interval = TimeSpan.FromMilliseconds(500);
            progressTimer.Tick += ProgressTimer_Tick;
        }

        private void ProgressTimer_Tick(object sender, object e)
        {
            // NaturalDuration is zero until a source has opened. Before then the tick does nothing
            // and the slider keeps its last values.
            if (_mediaPlayer.PlaybackSession != null && _mediaPlayer.PlaybackSession.NaturalDuration.TotalSeconds > 0)
            {
                TimeSpan duration = _mediaPlayer.PlaybackSession.NaturalDuration;
                TimeSpan position = _mediaPlayer.PlaybackSession.Position;

                // Maximum is set before Value because the slider clamps Value to its range. With
                // an old maximum of 100 and a position of 150 s, setting Value first would clip it
                // to 100.
                ProgressSlider.Maximum = duration.TotalSeconds;
                ProgressSlider.Value = position.TotalSeconds;
                // "m:ss" below an hour, "h:mm:ss" from an hour on, so 1:02:05 is shown in full.
                CurrentTimeText.Text = position.ToString(position.TotalHours >= 1 ? @"h\:mm\:ss" : @"m\:ss");
                TotalTimeText.Text = duration.ToString(duration.TotalHours >= 1 ? @"h\:mm\:ss" : @"m\:ss");
            }
        }

        private void LoadMoodTracks()
        {
            // The list is fixed at construction, and its order is the order next and previous step
            // through.
            MoodTracks = new ObservableCollection<TrackItem>
            {
                new TrackItem
                {
                    Title = "Have you ever been mellow",
                    Artist = "Party Animals",
                    AlbumCoverPath = "https://content.hardtunes.com/products/79747/82913/original.jpg",
                    AudioPath = "https://dn721603.ca.archive.org/0/items/happy-hardcore-1-9/Happy%20Hardcore%20%20%281-9%29/Happy%20Hardcore%20Vol%204/CD%201/01-Have%20you%20ever%20been%20mellow%20-%20Party%20Animals.mp3"
                },
                new TrackItem
                {
                    Title = "Yummy (Righteous Remix, Clean VER.)",
                    Artist = "AYESHA, itzzme",
                    AlbumCoverPath = "https://source.boomplaymusic.com/group10/M00/04/02/dcda712b6a404df1aeba99762ac3e2b9_464_464.jpg",
                    AudioPath = "https://s3.ustatik.com/audio.com.audio/transcoding/00/62/1838769470886200-1838769471002828-1838769475125247.mp3?X-Amz-Content-Sha256=UNSIGNED-PAYLOAD&X-Amz-Algorithm=AWS4-HMAC-SHA256&X-Amz-Credential=YOUR_ACCESS_KEY_ID%2F20251124%2Feu-central-1%2Fs3%2Faws4_request&X-Amz-Date=20251124T155014Z&X-Amz-SignedHeaders=host&X-Amz-Expires=518400&X-Amz-Signature=YOUR_SIGNATURE"
                },
                new TrackItem
                {
                    Title = "Space Song",
                    Artist = "BEACH HOUSE",
                    AlbumCoverPath = "https://i1.sndcdn.com/artworks-R3WbcrvgiMze-0-t500x500.jpg",
                    AudioPath = "https://ia804602.us.archive.org/19/items/y-2mate.com-beach-house-space-song/y2mate.com%20-%20Beach%20House%20%20Space%20Song.mp3"
                },
                new TrackItem
                {
                    Title = "Marry on a cross (Remix)",
                    Artist = "Ghost, Justince M",
                    AlbumCoverPath = "https://p2.bahamut.com.tw/HOME/creationCover/81/0005859881_B.JPG",
                    AudioPath = "https://cs1.mp3.pm/download/219359278/R0JaTDZSOGRGLzZxYU5DWXRkbGx1ZHBudVFvN3duQ0VzSVBoRm4rVmpVTFcrcXJ5RVpIUkl2TnBEL3RLUVR2a0J3SThHTTgyRnZEZkgxQWwrUXVmSHB2SUV2UytuOHJjNCtOZ1M4dG56UFArWFpmSkNiRXpydml1QmhzRThXY3I/Justine_s_Mic_-_MARY_ON_A_CROSS_You_go_down_just_like_Holy_Mary_by_Ghost_(mp3.pm).mp3"
                },
                new TrackItem
                {
                    Title = "Plastic Love (Night Tempo 100% Pure Remastered)",
                    Artist = "Night Tempo, Takeuchi Mariya",
                    AlbumCoverPath = "https://f4.bcbits.com/img/a3485050873_10.jpg",
                    AudioPath = "https://ia803408.us.archive.org/2/items/soundcloud-652437512/Takeuchi%20Mariya%20-%20Plastic%20Love%20%28Night%20Tempo%20100%25%20Pure%20Remastered%29-652437512.mp3"
                },
            };

            // Bound once; because this is an ObservableCollection, later adds or removes would
            // show in the list without rebinding.
            MoodTracksControl.ItemsSource = MoodTracks;
        }

        /// <summary>
        /// Swaps the full-screen view from cover art to the video layer: video at 0.9 opacity,
        /// blurred background hidden, album art and its overlay collapsed, video overlay shown. If
        /// any step throws, DisableVideoBackground restores the cover-art layout.
        /// </summary>
        private void EnableVideoBackground()
        {
            try
            {
                VideoBackground.Visibility = Visibility.Visible;
                VideoBackground.Opacity = 0.9;

                FullScreenBlurredBackground.Opacity = 0;

                AlbumArtContainer.Visibility = Visibility.Collapsed;
                VideoOverlay.Visibility = Visibility.Visible;
                AlbumArtOverlay.Visibility = Visibility.Collapsed;

                VideoBackground.Source = new Uri(MOOD_VIDEO_PATH);
                VideoBackground.Play();

                Debug.WriteLine("Video background enabled for Midnight City with 0.9 opacity");
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"Error playing video background: {ex.Message}");
                DisableVideoBackground();
            }
        }

        /// <summary>
        /// Undoes each layout change EnableVideoBackground makes and sets the blurred background
        /// back to 0.4 opacity. It runs for every other title and whenever the full-screen view
        /// closes.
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

        private void SetVideoBackground(string trackTitle)
        {
            // Called on every full-screen refresh, so moving from the special track to another
            // turns the video off again.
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
        /// Fills the view from the current track only when the index is valid, but always shows the
        /// view and starts the timer. The icon is taken from isPlaying because the view can open
        /// while playing or while paused.
        /// </summary>
        private void OpenFullScreenPlayer()
        {
            if (currentTrackIndex >= 0 && currentTrackIndex < MoodTracks.Count)
            {
                var track = MoodTracks[currentTrackIndex];
                FullScreenAlbumArt.Source = new BitmapImage(new Uri(track.AlbumCoverPath));
                FullScreenTitle.Text = track.Title;
                FullScreenArtist.Text = track.Artist ?? "Unknown Artist";
                FullScreenBlurredSource.UriSource = new Uri(track.AlbumCoverPath);
                SetVideoBackground(track.Title);
            }

            var icon = FindChild<SymbolIcon>(FullScreenPlayButton, "FullScreenPlayIcon");
            if (icon != null)
            {
                icon.Symbol = isPlaying ? Symbol.Pause : Symbol.Play;
            }

            FullScreenPlayer.Visibility = Visibility.Visible;

            progressTimer?.Start();
        }

        private void CloseFullScreenPlayer()
        {
            FullScreenPlayer.Visibility = Visibility.Collapsed;
            // Progress updates pause while only the control bar shows, and the next MediaOpened
            // starts the timer again.
            progressTimer?.Stop();
            VideoBackground.Stop();
            DisableVideoBackground();
        }

        /// <summary>
        /// Does nothing while the full-screen view is hidden, so next, previous and track end can
        /// call it unconditionally.
        /// </summary>
        private void UpdateFullScreenPlayer()
        {
            if (FullScreenPlayer.Visibility == Visibility.Visible && currentTrackIndex >= 0 && currentTrackIndex < MoodTracks.Count)
            {
                var track = MoodTracks[currentTrackIndex];
                FullScreenAlbumArt.Source = new BitmapImage(new Uri(track.AlbumCoverPath));
                FullScreenTitle.Text = track.Title;
                FullScreenArtist.Text = track.Artist ?? "Unknown Artist";
                FullScreenBlurredSource.UriSource = new Uri(track.AlbumCoverPath);
                SetVideoBackground(track.Title);
            }
        }

        private void MoodTrackPlay_Click(object sender, RoutedEventArgs e)
        {
            // Each row's button carries its TrackItem in Tag; any other sender or a missing tag is
            // ignored.
            var button = sender as Button;
            var trackItem = button?.Tag as TrackItem;

            if (trackItem != null)
            {
                PlayMusic(trackItem);
            }
        }

        private void MoodTrack_Tapped(object sender, Windows.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            // A tapped row is found through the Grid's DataContext, which is the item bound to
            // that row.
            var grid = sender as Grid;
            var trackItem = grid?.DataContext as TrackItem;

            if (trackItem != null)
            {
                PlayMusic(trackItem);
            }
        }

        private void ControlBarPlayButton_Click(object sender, RoutedEventArgs e)
        {
            // Only calls Pause or Play; isPlaying, the icons and the system status then follow
            // from the CurrentStateChanged handler. Any state other than Playing, such as paused
            // or buffering, leads to Play once a track has been chosen.
            if (_mediaPlayer.PlaybackSession.PlaybackState == MediaPlaybackState.Playing)
            {
                _mediaPlayer.Pause();
            }
            else if (currentTrackIndex >= 0)
            {
                _mediaPlayer.Play();
            }
        }

        private void FullScreenPlayButton_Click(object sender, RoutedEventArgs e)
        {
            // The same toggle as the control-bar button, so both stay in step through the
            // state-change handler.
            if (_mediaPlayer.PlaybackSession.PlaybackState == MediaPlaybackState.Playing)
            {
                _mediaPlayer.Pause();
            }
            else if (currentTrackIndex >= 0)
            {
                _mediaPlayer.Play();
            }
        }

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

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            if (Frame.CanGoBack)
            {
                Frame.GoBack();
            }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            SystemNavigationManager navigationManager = SystemNavigationManager.GetForCurrentView();
            // Subscribed on every arrival at this page and removed in OnNavigatingFrom.
            navigationManager.BackRequested += OnBackRequested;

            // Syncs the icons when the page is reached while the shared player is already playing;
            // other states are left untouched.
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

        private void OnBackRequested(object sender, BackRequestedEventArgs e)
        {
            if (HandleBackButton())
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Back closes the innermost layer first: the menu, then the full-screen player, and only
        /// then the page. It returns false when none applies, so e.Handled stays false.
        /// </summary>
        private bool HandleBackButton()
        {
            if (MenuPanel.Visibility == Visibility.Visible)
            {
                CloseMenu();
                return true;
            }

            if (FullScreenPlayer.Visibility == Visibility.Visible)
            {
                CloseFullScreenPlayer();
                return true;
            }

            if (Frame.CanGoBack)
            {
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

        private void MenuOverlay_Tapped(object sender, Windows.UI.Xaml.Input.TappedRoutedEventArgs e)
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

            // Moving the transform to 0 brings the panel into place; CloseMenu returns it to 280.
            MenuTransform.X = 0;
            isMenuOpen = true;
        }

        private void CloseMenu()
        {
            // The offset goes back to 280 before collapsing, so the next OpenMenu starts from the
            // closed position.
            MenuTransform.X = 280;
            MenuPanel.Visibility = Visibility.Collapsed;
            MenuOverlay.Visibility = Visibility.Collapsed;
            isMenuOpen = false;
        }

        private void ControlBar_Tapped(object sender, Windows.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            // Opens the full-screen view only once a track is selected, so the view always has a
            // track to show.
            if (currentTrackIndex >= 0 && currentTrackIndex < MoodTracks.Count)
            {
                OpenFullScreenPlayer();
            }
        }

        private void UpdatePlayButtonIcon(bool playing)
        {
            // Both icons sit inside the buttons' visual trees and are found by name on every call.
            // If a button's content is not in the tree yet, the search returns null and that icon
            // is skipped.
            var controlBarIcon = FindChild<SymbolIcon>(ControlBarPlayButton, "PlayPauseIcon");
            if (controlBarIcon != null)
            {
                controlBarIcon.Symbol = playing ? Symbol.Pause : Symbol.Play;
            }

            var fullScreenIcon = FindChild<SymbolIcon>(FullScreenPlayButton, "FullScreenPlayIcon");
            if (fullScreenIcon != null)
            {
                fullScreenIcon.Symbol = playing ? Symbol.Pause : Symbol.Play;
            }
        }

        /// <summary>
        /// Depth-first search of the visual tree under parent. It returns the first descendant of
        /// type T whose Name equals childName, or the first T at all when childName is null or
        /// empty, and null when nothing matches. Only children that are not T are searched inside,
        /// so a T whose name does not match is passed over along with its subtree.
        /// </summary>
        private T FindChild<T>(DependencyObject parent, string childName = null) where T : DependencyObject
        {
            if (parent == null) return null;

            T foundChild = null;
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);

            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);

                T typedChild = child as T;
                if (typedChild == null)
                {
                    foundChild = FindChild<T>(child, childName);
                    // The first match found in a subtree ends the search, so earlier siblings and
                    // their descendants win over later ones.
                    if (foundChild != null) break;
                }
                else if (!string.IsNullOrEmpty(childName))
                {
                    var frameworkElement = child as FrameworkElement;
                    if (frameworkElement != null && frameworkElement.Name == childName)
                    {
                        foundChild = typedChild;
                        break;
                    }
                }
                else
                {
                    foundChild = typedChild;
                    break;
                }
            }
            return foundChild;
        }

        private void MenuHome_Click(object sender, RoutedEventArgs e)
        {
            // Closes the menu first, so it is not left open if this page is shown again.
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
