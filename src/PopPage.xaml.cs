/*
 * Runs a page that lists a fixed set of tracks and plays them through the player taken from
 * AppMediaPlayer. It shows the playback state in a compact control bar, in an optional full-screen
 * view and in the system media transport controls. The constructor wires the player events, the
 * 500 ms progress timer and the system buttons before it loads the list. Every player or system
 * event goes through the dispatcher before it touches fields or controls. A new track is started
 * through PlayMusic, which records currentTrackIndex, and next, previous and end-of-track all
 * compute a wrapped index from it. The control-bar and full-screen buttons only call Play or
 * Pause, and the state-change handler updates isPlaying and the icons.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using Windows.Media.Playback;
using Windows.Storage.Streams;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;
using Windows.Media.Core;
using Windows.Media.SpeechSynthesis;
using Windows.UI.Core;
using Windows.Media;
using Windows.System.Display;
using Windows.Foundation.Collections;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Media.Imaging;

namespace MusicApp
{
    public sealed partial class PopPage : Page
    {
        /// <summary>
        /// Filled once by LoadPopTracks and bound to PopTracksControl. currentTrackIndex is a
        /// position in this collection, and PlayMusic ignores any track it cannot find here.
        /// </summary>
        public ObservableCollection<TrackItem> PopTracks { get; set; }
        /// <summary>
        /// Ticks on the UI thread every 500 ms to refresh the slider and time labels. It starts on
        /// MediaOpened and when the full-screen view opens. It stops when the list runs out, when
        /// the full-screen view closes, or when the page is left.
        /// </summary>
        private DispatcherTimer progressTimer;
        /// <summary>
        /// Taken from AppMediaPlayer.Player in the constructor, and this page does not dispose it.
        /// </summary>
        private MediaPlayer _mediaPlayer;
        // Kept so that OnNavigatingFrom can take this page's handlers off the shared player.
        private Windows.Foundation.TypedEventHandler<MediaPlayer, object> _mediaOpenedHandler, _mediaEndedHandler, _stateChangedHandler;
        /// <summary>
        /// -1 means no track has been chosen yet. Resume, the control-bar tap, the full-screen view
        /// and IsTrackPlaying all test for a value of 0 or more.
        /// </summary>
        private int currentTrackIndex = -1;
        /// <summary>
        /// Kept equal to whether the session is in the Playing state. OpenFullScreenPlayer reads it
        /// to pick its icon.
        /// </summary>
        private bool isPlaying = false;
        /// <summary>
        /// Lets ToggleMenu choose between OpenMenu and CloseMenu, and each of those keeps it in
        /// step.
        /// </summary>
        private bool isMenuOpen = false;

        /// <summary>
        /// True once any track has been chosen, even while paused or buffering, because it never
        /// looks at the player's state.
        /// </summary>
        public bool IsTrackPlaying => currentTrackIndex >= 0;

        public PopPage()
        {
            // Must run first, because the handlers and LoadPopTracks use named XAML elements such
            // as LoadingIndicator and PopTracksControl.
            InitializeComponent();
            _mediaPlayer = AppMediaPlayer.Player;
            SetupMediaPlayerEvents();
            InitializeProgressTimer();
            InitializeSystemMedia();
            LoadPopTracks();
        }

        private void SetupMediaPlayerEvents()
        {
            // Each handler is subscribed and stored in its field in one expression, so
            // OnNavigatingFrom can remove the same delegate. Player events may arrive off the UI
            // thread, so each handler does its work through Dispatcher.RunAsync.
            _mediaPlayer.MediaOpened += _mediaOpenedHandler = async (s, e) =>
            {
                await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
                {
                    LoadingIndicator.Visibility = Visibility.Collapsed;
                    isPlaying = true;
                    UpdatePlayButtonIcon(true);
                    // The timer starts once the media is open. Ticks before then are harmless
                    // anyway, because ProgressTimer_Tick skips a zero duration.
                    progressTimer?.Start();
                });
            };

            _mediaPlayer.MediaEnded += _mediaEndedHandler = async (s, e) =>
            {
                await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
                {
                    if (PopTracks.Count > 0)
                    {
                        // Wraps past the last track back to the first, so the list repeats. With 3
                        // tracks and index 2, (2 + 1) % 3 = 0.
                        int nextIndex = (currentTrackIndex + 1) % PopTracks.Count;
                        PlayMusic(PopTracks[nextIndex]);
                    }
                    else
                    {
                        // Reached only with an empty list: playback is marked stopped and the bar
                        // goes back to its placeholder text and default cover.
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

            _mediaPlayer.CurrentStateChanged += _stateChangedHandler = async (s, e) =>
            {
                await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
                {
                    // Only the Playing state counts, so Paused, Buffering, Opening and None all
                    // show the play icon and report Paused to the system.
                    isPlaying = _mediaPlayer.PlaybackSession.PlaybackState == MediaPlaybackState.Playing;
                    UpdatePlayButtonIcon(isPlaying);
                    UpdateSystemPlaybackStatus(isPlaying ? MediaPlaybackStatus.Playing : MediaPlaybackStatus.Paused);
                });
            };
        }

        private void PlayMusic(TrackItem trackItem)
        {
            // A track that is not in PopTracks gives -1, and the method returns before it touches
            // the UI or the player.
            currentTrackIndex = PopTracks.IndexOf(trackItem);
            
            if (currentTrackIndex == -1) return;

            ControlBarTitle.Text = trackItem.Title;
            // Artist may be null, and then a fixed placeholder is shown.
            ControlBarArtist.Text = trackItem.Artist ?? "Unknown Artist";
            
            // A malformed AlbumCoverPath makes the Uri constructor throw. The failure is
            // swallowed, so the bar keeps its earlier cover and playback still starts.
            try
            {
                ControlBarCover.Source = new BitmapImage(new Uri(trackItem.AlbumCoverPath));
                
                BlurredCoverSource.UriSource = new Uri(trackItem.AlbumCoverPath);
            }
            catch
            {
            }

            try
            {
                // The indicator is shown before the request. The MediaOpened handler hides it
                // again, or the catch below does if PlayTrack throws straight away.
                LoadingIndicator.Visibility = Visibility.Visible;
                AppMediaPlayer.PlayTrack(trackItem.AudioPath, trackItem.Title, trackItem.Artist, trackItem.AlbumCoverPath);
            }
            catch (Exception ex)
            {
                LoadingIndicator.Visibility = Visibility.Collapsed;
                Debug.WriteLine($"Error: {ex.Message}");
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
            _mediaPlayer.AudioCategory = MediaPlayerAudioCategory.Media;

            _mediaPlayer.MediaOpened += async (s, e) =>
            {
                await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
                {
                    LoadingIndicator.Visibility = Visibility.Collapsed;
                    if (currentTrackIndex >= 0 && currentTrackIndex < PopTracks.Count)
                    {
                        var track = PopTracks[currentTrackIndex];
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
                await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
                {
                    if (PopTracks.Count > 0)
                    {
                        int nextIndex = (currentTrackIndex + 1) % PopTracks.Count;
                        PlayMusic(PopTracks[nextIndex]);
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

            _mediaPlayer.CurrentStateChanged += async (s, e) =>
            {
                await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
                {
                    isPlaying = _mediaPlayer.PlaybackSession.PlaybackState == MediaPlaybackState.Playing;
                    UpdatePlayButtonIcon(isPlaying);

                    MediaPlaybackStatus status = isPlaying ? 
                        MediaPlaybackStatus.Playing : MediaPlaybackStatus.Paused;
                    UpdateSystemPlaybackStatus(status);
                });
            };
        }

        /// <summary>
        /// Enables every transport button and sets the first reported status to Stopped.
        /// ButtonPressed is the only system input this page handles, and OnNavigatingFrom removes
        /// it again.
        /// </summary>
        private void InitializeSystemMedia()
        {
            SystemMediaTransportControls systemControls = 
                SystemMediaTransportControls.GetForCurrentView();
            
            systemControls.IsPlayEnabled = true;
            systemControls.IsPauseEnabled = true;
            systemControls.IsNextEnabled = true;
            systemControls.IsPreviousEnabled = true;
            systemControls.IsStopEnabled = true;
            
            systemControls.ButtonPressed += SystemMediaControls_ButtonPressed;
            systemControls.PlaybackStatus = MediaPlaybackStatus.Stopped;
            
            Debug.WriteLine("System media controls initialized");
        }

        private async void SystemMediaControls_ButtonPressed(
            SystemMediaTransportControls sender,
            SystemMediaTransportControlsButtonPressedEventArgs args)
        {
            // ButtonPressed can be raised off the UI thread, so all handling is sent through the
            // dispatcher before it reads page fields or touches controls.
            await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
            {
                Debug.WriteLine($"System media button pressed: {args.Button}");

                switch (args.Button)
                {
                    case SystemMediaTransportControlsButton.Play:
                        // Play is ignored until a track has been chosen, because there is nothing
                        // yet to resume.
                        if (_mediaPlayer.PlaybackSession.PlaybackState != 
                            MediaPlaybackState.Playing && currentTrackIndex >= 0)
                        {
                            _mediaPlayer.Play();
                            isPlaying = true;
                            UpdatePlayButtonIcon(true);
                            UpdateSystemPlaybackStatus(MediaPlaybackStatus.Playing);
                        }
                        break;
                        
                    case SystemMediaTransportControlsButton.Pause:
                        if (_mediaPlayer.PlaybackSession.PlaybackState == 
                            MediaPlaybackState.Playing)
                        {
                            _mediaPlayer.Pause();
                            isPlaying = false;
                            UpdatePlayButtonIcon(false);
                            UpdateSystemPlaybackStatus(MediaPlaybackStatus.Paused);
                        }
                        break;
                        
                    case SystemMediaTransportControlsButton.Next:
                        if (PopTracks.Count > 0)
                        {
                            // From the initial -1 this gives (-1 + 1) % 3 = 0, so Next with
                            // nothing chosen starts the first track.
                            int nextIndex = (currentTrackIndex + 1) % PopTracks.Count;
                            PlayMusic(PopTracks[nextIndex]);
                        }
                        break;
                        
                    case SystemMediaTransportControlsButton.Previous:
                        if (PopTracks.Count > 0)
                        {
                            // Count is added before the modulo so the value never goes negative.
                            // With 3 tracks, index 0 gives (0 - 1 + 3) % 3 = 2, the last track,
                            // and the initial -1 gives (-2 + 3) % 3 = 1.
                            int prevIndex = (currentTrackIndex - 1 + PopTracks.Count) % PopTracks.Count;
                            PlayMusic(PopTracks[prevIndex]);
                        }
                        break;
                        
                    case SystemMediaTransportControlsButton.Stop:
                        // Stop only pauses, so the position is kept and a later Play continues
                        // from it, while the system is told Stopped.
                        _mediaPlayer.Pause();
                        isPlaying = false;
                        UpdatePlayButtonIcon(false);
                        UpdateSystemPlaybackStatus(MediaPlaybackStatus.Stopped);
                        break;
                }
            });
        }

        /// <summary>
        /// GetForCurrentView is called on every use, so this must run on the view's UI thread.
        /// Every caller here reaches it through the dispatcher.
        /// </summary>
        private void UpdateSystemPlaybackStatus(MediaPlaybackStatus status)
        {
            SystemMediaTransportControls systemControls = 
                SystemMediaTransportControls.GetForCurrentView();
            systemControls.PlaybackStatus = status;
        }

        private void UpdateSystemMediaInfo(TrackItem track)
        {
            SystemMediaTransportControls systemControls = 
                SystemMediaTransportControls.GetForCurrentView();
            
            systemControls.DisplayUpdater.Type = MediaPlaybackType.Music;
            systemControls.DisplayUpdater.MusicProperties.Title = track.Title;
            systemControls.DisplayUpdater.MusicProperties.Artist = track.Artist;
            
            try
            {
                systemControls.DisplayUpdater.Thumbnail = 
                    RandomAccessStreamReference.CreateFromUri(new Uri(track.AlbumCoverPath));
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"Error setting thumbnail: {ex.Message}");
                
                try
                {
                    systemControls.DisplayUpdater.Thumbnail = 
                        RandomAccessStreamReference.CreateFromUri(new Uri("ms-appx:///Assets/DefaultAlbum.png"));
                }
                catch { /* Ignore if fallback also fails */ }
            }
            
            systemControls.DisplayUpdater.Update();
        }

        /// <summary>
        /// The 500 ms interval means the position shown can trail the real position by up to half a
        /// second.
        /// </summary>
        private void InitializeProgressTimer()
        {
            progressTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(500)
            };
            progressTimer.Tick += ProgressTimer_Tick;
        }

        private void ProgressTimer_Tick(object sender, object e)
        {
            // A NaturalDuration of zero, as before the media opens, leaves the slider and labels
            // as they were.
            if (_mediaPlayer.PlaybackSession != null && 
                _mediaPlayer.PlaybackSession.NaturalDuration.TotalSeconds > 0)
            {
                var duration = _mediaPlayer.PlaybackSession.NaturalDuration;
                var position = _mediaPlayer.PlaybackSession.Position;

                // The slider works in seconds of track time. For a 210-second track at 95 seconds,
                // Maximum is 210 and Value is 95.
                ProgressSlider.Maximum = duration.TotalSeconds;
                ProgressSlider.Value = position.TotalSeconds;

                // Below an hour the format is m:ss, so 187 seconds shows as 3:07; from an hour on
                // it is h:mm:ss.
                CurrentTimeText.Text = position.ToString(position.TotalHours >= 1 ? @"h\:mm\:ss" : @"m\:ss");
                // The total chooses its format apart from the position, so a track longer than an
                // hour can show 5:10 against 1:02:00.
                TotalTimeText.Text = duration.ToString(duration.TotalHours >= 1 ? @"h\:mm\:ss" : @"m\:ss");
            }
        }

        /// <summary>
        /// Builds a new collection instead of filling the old one. The ItemsSource assignment at
        /// the end is what lets the list control see it.
        /// </summary>
        private void LoadPopTracks()
        {
            PopTracks = new ObservableCollection<TrackItem>
            {
                new TrackItem 
                {
                    Title = "Kidous - caramelldansen (NC)",
                    AudioPath = "https://audio-cdn.example/caramelldansen.mp3",
                    AlbumCoverPath = "https://i.kfs.io/album/global/68318497,0v1/fit/500x500.jpg",
                    Artist = "Caramella Girls, KidousRemix"
                },
                new TrackItem 
                {
                    Title = "MaxBrhon - CyberpunkBass",
                    AudioPath = "https://audio-cdn.example/MaxBrhonCyberpunkBass.mp3",
                    AlbumCoverPath = "https://cover-cdn.example/Assets/ncs/2.jpg",
                    Artist = "MaxBarthon"
                },
                new TrackItem 
                {
                    Title = "Battle Formula - Sudo Kyoichii",
                    AudioPath = "https://audio-cdn.example/sudo.mp3",
                    AlbumCoverPath = "https://encrypted-tbn0.gstatic.com/images?q=tbn:ANd9GcS8fjVPlx5KHzSi_In-ZukTItxFWCXGI5VPbQ&s",
                    Artist = "INITIAL D"
                }
            };

            PopTracksControl.ItemsSource = PopTracks;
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
        /// Each play button carries its TrackItem in Tag, and a missing or non-TrackItem tag is
        /// ignored.
        /// </summary>
        private void PopTrackPlay_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            var track = button?.Tag as TrackItem;
            if (track != null)
            {
                PlayMusic(track);
            }
        }

        /// <summary>
        /// A tapped row gives its track through the Grid's DataContext rather than through a Tag.
        /// </summary>
        private void PopTrack_Tapped(object sender, TappedRoutedEventArgs e)
        {
            var grid = sender as Grid;
            var track = grid?.DataContext as TrackItem;
            if (track != null)
            {
                PlayMusic(track);
            }
        }

        /// <summary>
        /// Only asks the player to pause or resume, and CurrentStateChanged then updates isPlaying
        /// and both icons. Resume is refused until a track has been chosen.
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
                Frame.GoBack();
        }

        /// <summary>
        /// The page may be shown while the shared player is already playing, so the icon is brought
        /// into step at once. BackRequested is added here and removed in OnNavigatingFrom, so only
        /// the page on screen answers the back button.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            SystemNavigationManager.GetForCurrentView()
                .BackRequested += OnBackRequested;

            if (_mediaPlayer.PlaybackSession.PlaybackState == MediaPlaybackState.Playing)
            {
                isPlaying = true;
                UpdatePlayButtonIcon(true);
            }

            base.OnNavigatedTo(e);
        }

        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            SystemNavigationManager.GetForCurrentView()
                .BackRequested -= OnBackRequested;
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
        /// Handled is set only when HandleBackButton dealt with the press. Otherwise the system's
        /// default back behaviour goes ahead.
        /// </summary>
        private void OnBackRequested(object sender, BackRequestedEventArgs e)
        {
            if (HandleBackButton())
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Closes layers from the innermost out: first the menu, then the full-screen view, then
        /// the page itself. It returns false only when none of them applies.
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
                Frame.GoBack();
                return true;
            }
            return false;
        }

        /// <summary>
        /// There is only one progress timer, so closing the view also freezes ProgressSlider and
        /// the time labels until the next MediaOpened or full-screen open.
        /// </summary>
        private void CloseFullScreenPlayer()
        {
            FullScreenPlayer.Visibility = Visibility.Collapsed;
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

        /// <summary>
        /// An X of 0 puts the panel at its laid-out position, and CloseMenu shifts it by 280 again
        /// before collapsing it.
        /// </summary>
        private void OpenMenu()
        {
            MenuPanel.Visibility = Visibility.Visible;
            MenuOverlay.Visibility = Visibility.Visible;
            
            MenuTransform.X = 0;
            
            isMenuOpen = true;
        }

        private void CloseMenu()
        {
            MenuTransform.X = 280;
            
            MenuPanel.Visibility = Visibility.Collapsed;
            MenuOverlay.Visibility = Visibility.Collapsed;
            
            isMenuOpen = false;
        }

        /// <summary>
        /// Tapping the bar does nothing until a track has been chosen.
        /// </summary>
        private void ControlBar_Tapped(object sender, TappedRoutedEventArgs e)
        {
            if (currentTrackIndex >= 0 && currentTrackIndex < PopTracks.Count)
            {
                OpenFullScreenPlayer();
            }
        }

        /// <summary>
        /// The play icon is set from isPlaying because the view can open in the middle of playback,
        /// before any new state change would update it. Opening the view restarts the progress
        /// timer.
        /// </summary>
        private void OpenFullScreenPlayer()
        {
            if (currentTrackIndex >= 0 && currentTrackIndex < PopTracks.Count)
            {
                var track = PopTracks[currentTrackIndex];
                FullScreenAlbumArt.Source = new BitmapImage(new Uri(track.AlbumCoverPath));
                FullScreenTitle.Text = track.Title;
                FullScreenArtist.Text = track.Artist ?? "Unknown Artist";
                
                FullScreenBlurredSource.UriSource = new Uri(track.AlbumCoverPath);
            }

            var playIcon = FindChild<SymbolIcon>(FullScreenPlayButton, "FullScreenPlayIcon");
            if (playIcon != null)
            {
                playIcon.Symbol = isPlaying ? Symbol.Pause : Symbol.Play;
            }

            FullScreenPlayer.Visibility = Visibility.Visible;
            
            progressTimer?.Start();
        }

        private void CloseFullScreenPlayer_Click(object sender, RoutedEventArgs e)
        {
            CloseFullScreenPlayer();
        }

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
        /// Updates both icons together so the control bar and the full-screen view always agree. A
        /// lookup that returns null, for example before the button's visual tree exists, is
        /// skipped.
        /// </summary>
        private void UpdatePlayButtonIcon(bool playing)
        {
            var playIcon = FindChild<SymbolIcon>(ControlBarPlayButton, "PlayPauseIcon");
            if (playIcon != null)
            {
                playIcon.Symbol = playing ? Symbol.Pause : Symbol.Play;
            }

            var fullScreenIcon = FindChild<SymbolIcon>(FullScreenPlayButton, "FullScreenPlayIcon");
            if (fullScreenIcon != null)
            {
                fullScreenIcon.Symbol = playing ? Symbol.Pause : Symbol.Play;
            }
        }

        /// <summary>
        /// Searches depth-first below parent, not counting parent itself. A child that is not a T
        /// is searched recursively. When childName is given, a T matches only by Name, and a T with
        /// another name is neither returned nor searched into. Returns the first match, or null.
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

        /// <summary>
        /// Home closes the menu and then returns to the previous page in the frame.
        /// </summary>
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
