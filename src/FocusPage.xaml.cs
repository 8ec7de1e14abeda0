/*
 * Plays a fixed list of focus tracks through the app-wide shared MediaPlayer and keeps three views
 * of it in step: the control bar, a full-screen player and the system media transport controls.
 * Every way of picking a track (row tap, row button, next/previous, system buttons, auto-advance)
 * goes through PlayMusic, which records currentTrackIndex, fills the bar and asks AppMediaPlayer
 * to play. The player's events are moved onto the UI thread and then set isPlaying, the play/pause
 * icons, the slider timer and the system status. currentTrackIndex is the state most members test,
 * with -1 meaning nothing chosen. The constructor subscribes to the player and system controls and
 * OnNavigatingFrom unsubscribes, while playback carries on. A slide-in menu and a layered
 * back-button chain complete the page.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;
using Windows.Media.Playback;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Input;
using Windows.Media; // For SystemMediaTransportControls
using Windows.Storage.Streams; // For RandomAccessStreamReference
using System.Diagnostics; // For Debug.WriteLine

namespace MusicApp
{
    public sealed partial class FocusPage : Page
    {
        /// <summary>
        /// Ticks only while started: MediaOpened and OpenFullScreenPlayer start it;
        /// CloseFullScreenPlayer, an empty list in PlayNextTrack and OnNavigatingFrom stop it.
        /// </summary>
        private DispatcherTimer progressTimer;
        /// <summary>
        /// The app-wide player from AppMediaPlayer.Player; tracks are started through
        /// AppMediaPlayer.PlayTrack, while this reference is used for Play, Pause and reading
        /// PlaybackSession.
        /// </summary>
        private MediaPlayer _mediaPlayer;
        // Kept so that OnNavigatingFrom can take this page's handlers off the shared player.
        private Windows.Foundation.TypedEventHandler<MediaPlayer, object> _mediaOpenedHandler, _mediaEndedHandler, _stateChangedHandler;

        // Focus-specific tracks and playlist
        public ObservableCollection<TrackItem> FocusTracks { get; set; }
        
        /// <summary>
        /// True once PlayMusic has found a track in FocusTracks, even while paused, so it reports a
        /// chosen track rather than sound actually playing.
        /// </summary>
        public bool IsTrackPlaying { get => currentTrackIndex >= 0; }
        /// <summary>
        /// Index into FocusTracks of the chosen track; -1 before any choice or after PlayMusic gets
        /// a track not in the list. The next/previous arithmetic and every range check read it.
        /// </summary>
        private int currentTrackIndex = -1;
        /// <summary>
        /// Page-side mirror of whether the shared player is playing, set by the player events, the
        /// system buttons and OnNavigatedTo; OpenFullScreenPlayer reads it to pick its icon.
        /// </summary>
        private bool isPlaying = false;
        /// <summary>
        /// Read only by ToggleMenu; HandleBackButton checks MenuPanel's visibility instead, and
        /// OpenMenu and CloseMenu keep the two in step.
        /// </summary>
        private bool isMenuOpen = false;
        
        public FocusPage()
        {
            // Must come first, since every later step touches named XAML elements, for example
            // LoadFocusTracks setting FocusTracksControl.ItemsSource.
            this.InitializeComponent();
            
            // Initialize the singleton media player
            _mediaPlayer = AppMediaPlayer.Player;
            
            // Setup event handlers for the singleton media player
            SetupMediaPlayerEvents();
            
            // Initialize progress timer for slider updates
            InitializeProgressTimer();

            // Initialize system media controls
            InitializeSystemMedia();

            // Load focus tracks
            LoadFocusTracks();
        }

        /// <summary>
        /// Each lambda is stored in its field in the same expression that subscribes it, so
        /// OnNavigatingFrom can remove that exact delegate. Player events arrive off the UI thread,
        /// hence each handler goes through Dispatcher.RunAsync before touching elements. They react
        /// to any media the shared player opens or ends while subscribed, not only tracks started
        /// here.
        /// </summary>
        private void SetupMediaPlayerEvents()
        {
            // Subscribe to media player events
            _mediaPlayer.MediaOpened += _mediaOpenedHandler = async (s, e) => 
            {
                // Access UI elements on the UI thread
                await Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, () => 
                {
                    // Hides the spinner that PlayMusic showed just before calling
                    // AppMediaPlayer.PlayTrack.
                    LoadingIndicator.Visibility = Visibility.Collapsed;
                    isPlaying = true;
                    UpdatePlayButtonIcon(true);
                    // Restarts slider updates for the new track even when the full-screen player
                    // is closed.
                    progressTimer?.Start();
                    
                    // Update system media info
                    if (currentTrackIndex >= 0 && currentTrackIndex < FocusTracks.Count)
                    {
                        // The range check skips the update when media opens with no valid chosen
                        // track, such as currentTrackIndex still -1.
                        UpdateSystemMediaInfo(FocusTracks[currentTrackIndex]);
                    }
                });
            };
            
            // Auto-advance: PlayNextTrack wraps, so after the last of the seven tracks the first
            // plays again and the list loops while this page is subscribed.
            _mediaPlayer.MediaEnded += _mediaEndedHandler = async (s, e) => 
            {
                // Access UI elements on the UI thread
                await Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, () => 
                {
                    PlayNextTrack();
                    // Does nothing unless the full-screen view is visible.
                    UpdateFullScreenPlayer();
                });
            };
            
            _mediaPlayer.CurrentStateChanged += _stateChangedHandler = async (s, e) => 
            {
                // Access UI elements on the UI thread
                await Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, () => 
                {
                    // Every state other than Playing, including Opening, Buffering and Paused,
                    // counts as not playing.
                    isPlaying = _mediaPlayer.PlaybackSession.PlaybackState == 
                        MediaPlaybackState.Playing;
                    UpdatePlayButtonIcon(isPlaying);
                    
                    // Only update system playback status at state changes (not on timer)
                    MediaPlaybackStatus status = isPlaying ? 
                        MediaPlaybackStatus.Playing : MediaPlaybackStatus.Paused;
                    // So a buffering gap shows as Paused in the system controls; Stopped is set
                    // only by the system Stop button and at start-up.
                    UpdateSystemPlaybackStatus(status);
                });
            };
        }
        
        /// <summary>
        /// Central entry for starting a track. The index comes from the list itself, so a track
        /// that is not an element of FocusTracks is rejected before anything on screen changes.
        /// </summary>
        private void PlayMusic(TrackItem trackItem)
        {
            // Update track index
            currentTrackIndex = FocusTracks.IndexOf(trackItem);
            // Reaching this return leaves currentTrackIndex at -1, replacing any earlier choice,
            // while the bar keeps showing the old track.
            if (currentTrackIndex == -1) return;
            
            // Update UI
            ControlBarTitle.Text = trackItem.Title;
            // A null artist shows a placeholder here; the system controls receive the raw value in
            // UpdateSystemMediaInfo.
            ControlBarArtist.Text = trackItem.Artist ?? "Unknown Artist";
            // new Uri throws on a null or malformed cover path; the catch then shows the bundled
            // default cover in both the bar and the blurred background.
            try
            {
                ControlBarCover.Source = new BitmapImage(new Uri(trackItem.AlbumCoverPath));
                // The blurred background uses the same address as the bar cover so both show one
                // image.
                BlurredCoverSource.UriSource = new Uri(trackItem.AlbumCoverPath);
            }
            catch
            {
                // Fallback to default cover if there's an error
                ControlBarCover.Source = new BitmapImage(new Uri("ms-appx:///Assets/DefaultAlbum.png"));
                // This fallback uses a fixed packaged path, so both images come from the same
                // asset.
                BlurredCoverSource.UriSource = new Uri("ms-appx:///Assets/DefaultAlbum.png");
            }
            
            // The loading indicator goes up before the play request and comes down either in the
            // MediaOpened handler or, if PlayTrack throws, in the catch below.
            try
            {
                // Show loading indicator
                LoadingIndicator.Visibility = Visibility.Visible;
                
                // Use the singleton media player to play the track
                AppMediaPlayer.PlayTrack(
                    trackItem.AudioPath,
                    trackItem.Title,
                    trackItem.Artist,
                    trackItem.AlbumCoverPath
                );
                
                // Update system media controls
                UpdateSystemMediaInfo(trackItem);
            }
            catch (Exception ex)
            {
                LoadingIndicator.Visibility = Visibility.Collapsed;
                // The failure is only logged; currentTrackIndex and the bar text keep the new
                // track.
                Debug.WriteLine($"Error: {ex.Message}");
            }
        }
        
        /// <summary>
        /// Wraps forward: with 7 tracks, index 6 gives (6+1)%7 = 0, and from -1 it also gives 0, so
        /// with nothing chosen the first track plays.
        /// </summary>
        private void PlayNextTrack()
        {
            // The empty case resets the state and the bar to placeholders and never reaches the
            // modulo, which would divide by zero.
            if (FocusTracks.Count > 0)
            {
                int nextIndex = (currentTrackIndex + 1) % FocusTracks.Count;
                // PlayMusic then sets currentTrackIndex to nextIndex through IndexOf.
                PlayMusic(FocusTracks[nextIndex]);
            }
            else
            {
                // No tracks available, set playing state to false
                isPlaying = false;
                UpdatePlayButtonIcon(false);
                // Only the slider stops; the shared player itself is not paused here.
                progressTimer?.Stop();
                
                // Reset UI to default state
                ControlBarTitle.Text = "No track selected";
                ControlBarArtist.Text = "Tap a track to play";
                ControlBarCover.Source = new BitmapImage(new Uri("ms-appx:///Assets/DefaultAlbum.png"));
                // Same default asset as the error fallback in PlayMusic.
                BlurredCoverSource.UriSource = new Uri("ms-appx:///Assets/DefaultAlbum.png");
            }
        }
        
        private void PlayPreviousTrack()
        {
            // Adding Count before the modulo keeps the result non-negative: with 7 tracks, index 0
            // gives (0-1+7)%7 = 6, the last track, and from -1 it gives 5. An empty list does
            // nothing.
            if (FocusTracks.Count > 0)
            {
                // Go to previous track or wrap around to the end
                int prevIndex = (currentTrackIndex - 1 + FocusTracks.Count) % FocusTracks.Count;
                PlayMusic(FocusTracks[prevIndex]);
            }
        }

        // Initialize system media controls
        private void InitializeSystemMedia()
        {
            // Enable system media transport controls
            SystemMediaTransportControls systemMediaControls = SystemMediaTransportControls.GetForCurrentView();
            // Each flag enables one of the five buttons handled in
            // SystemMediaControls_ButtonPressed.
            systemMediaControls.IsPlayEnabled = true;
            systemMediaControls.IsPauseEnabled = true;
            systemMediaControls.IsNextEnabled = true;
            systemMediaControls.IsPreviousEnabled = true;
            systemMediaControls.IsStopEnabled = true;

            // Subscribe to button pressed event
            systemMediaControls.ButtonPressed += SystemMediaControls_ButtonPressed;
            
            // Setup system media controls with current state
            systemMediaControls.PlaybackStatus = MediaPlaybackStatus.Stopped;
            
            // Until a track plays, the system status stays at the Stopped value set just above.
            Debug.WriteLine("System media controls initialized");
        }
        
        /// <summary>
        /// ButtonPressed is raised off the UI thread, so the switch runs inside
        /// Dispatcher.RunAsync. The cases mirror the on-screen buttons but also set isPlaying, the
        /// icons and the system status directly rather than waiting for CurrentStateChanged.
        /// </summary>
        private async void SystemMediaControls_ButtonPressed(SystemMediaTransportControls sender, SystemMediaTransportControlsButtonPressedEventArgs args)
        {
            // Need to dispatch to UI thread
            await Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, () =>
            {
                // Logs every press, including buttons the switch has no case for.
                Debug.WriteLine($"System media button pressed: {args.Button}");

                switch (args.Button)
                {
                    case SystemMediaTransportControlsButton.Play:
                        // Play is ignored when already playing or before any track has been chosen
                        // (currentTrackIndex -1).
                        if (_mediaPlayer.PlaybackSession.PlaybackState != MediaPlaybackState.Playing && currentTrackIndex >= 0)
                        {
                            _mediaPlayer.Play();
                            isPlaying = true;
                            UpdatePlayButtonIcon(true);
                            UpdateSystemPlaybackStatus(MediaPlaybackStatus.Playing);
                        }
                        break;

                    case SystemMediaTransportControlsButton.Pause:
                        // Pause acts only while playing; in any other state the press changes
                        // nothing.
                        if (_mediaPlayer.PlaybackSession.PlaybackState == MediaPlaybackState.Playing)
                        {
                            _mediaPlayer.Pause();
                            isPlaying = false;
                            UpdatePlayButtonIcon(false);
                            UpdateSystemPlaybackStatus(MediaPlaybackStatus.Paused);
                        }
                        break;

                    case SystemMediaTransportControlsButton.Next:
                        // This check repeats PlayNextTrack's own guard, so on an empty list the
                        // system Next button skips the placeholder reset that the on-screen Next
                        // button would do.
                        if (FocusTracks.Count > 0)
                        {
                            PlayNextTrack();
                            UpdateFullScreenPlayer();
                        }
                        break;

                    case SystemMediaTransportControlsButton.Previous:
                        // Same guard for Previous; PlayPreviousTrack would do nothing on an empty
                        // list anyway.
                        if (FocusTracks.Count > 0)
                        {
                            PlayPreviousTrack();
                            UpdateFullScreenPlayer();
                        }
                        break;

                    case SystemMediaTransportControlsButton.Stop:
                        // Stop pauses rather than stopping the player, so the position is kept;
                        // only the reported system status, Stopped instead of Paused, differs from
                        // the Pause case.
                        _mediaPlayer.Pause();
                        isPlaying = false;
                        UpdatePlayButtonIcon(false);
                        UpdateSystemPlaybackStatus(MediaPlaybackStatus.Stopped);
                        break;
                }
            });
        }
        
        /// <summary>
        /// Looks up the controls for the current view on every call instead of keeping a reference.
        /// </summary>
        private void UpdateSystemPlaybackStatus(MediaPlaybackStatus status)
        {
            SystemMediaTransportControls systemMediaControls = SystemMediaTransportControls.GetForCurrentView();
            // Setting only the status leaves the title, artist and thumbnail as
            // UpdateSystemMediaInfo last wrote them.
            systemMediaControls.PlaybackStatus = status;
        }
        
        /// <summary>
        /// Called from PlayMusic and again from the MediaOpened handler, so the same values are
        /// written twice per track.
        /// </summary>
        private void UpdateSystemMediaInfo(TrackItem track)
        {
            // Update system media transport controls
            SystemMediaTransportControls systemMediaControls = SystemMediaTransportControls.GetForCurrentView();
            
            // Update media display
            systemMediaControls.DisplayUpdater.Type = MediaPlaybackType.Music;
            systemMediaControls.DisplayUpdater.MusicProperties.Title = track.Title;
            // Artist may be null here, unlike the bar's "Unknown Artist" placeholder.
            systemMediaControls.DisplayUpdater.MusicProperties.Artist = track.Artist;
            
            // Update album artwork if available
            try
            {
                // A null or malformed cover path makes new Uri throw, which sends control to the
                // fallback below.
                systemMediaControls.DisplayUpdater.Thumbnail = 
                    RandomAccessStreamReference.CreateFromUri(new Uri(track.AlbumCoverPath));
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"Error setting thumbnail: {ex.Message}");
                // Fallback to default album art
                try
                {
                    // Any error from this fallback is swallowed so that DisplayUpdater.Update
                    // below still runs with the title and artist.
                    systemMediaControls.DisplayUpdater.Thumbnail = 
                        RandomAccessStreamReference.CreateFromUri(new Uri("ms-appx:///Assets/DefaultAlbum.png"));
                }
                catch { }
            }
            
            // Update the display
            systemMediaControls.DisplayUpdater.Update();
        }

        private void InitializeProgressTimer()
        {
            // Initialize progress timer for UI updates only (no system media updates)
            progressTimer = new DispatcherTimer();
            // Half a second between ticks, so the slider and time text move at most twice a
            // second.
            progressTimer.Interval = TimeSpan.FromMilliseconds(500); // Update every 500ms
            // A DispatcherTimer ticks on the UI thread, so ProgressTimer_Tick can set elements
            // without Dispatcher.RunAsync.
            progressTimer.Tick += ProgressTimer_Tick;
        }
        
        /// <summary>
        /// Before the media opens NaturalDuration is zero, so the check skips the update instead of
        /// setting a slider maximum of 0.
        /// </summary>
        private void ProgressTimer_Tick(object sender, object e)
        {
            // Update progress slider and time
            if (_mediaPlayer.PlaybackSession != null && _mediaPlayer.PlaybackSession.NaturalDuration.TotalSeconds > 0)
            {
                // Both values are read once so the slider and the text show the same moment.
                var duration = _mediaPlayer.PlaybackSession.NaturalDuration;
                var position = _mediaPlayer.PlaybackSession.Position;
                
                // Update UI
                ProgressSlider.Maximum = duration.TotalSeconds;
                // Maximum is set before Value so the position is not clamped to an older, shorter
                // range.
                ProgressSlider.Value = position.TotalSeconds;
                // Below an hour 65 s shows as 1:05; from an hour on the hours come first, as in 1:00:05.
                CurrentTimeText.Text = position.ToString(position.TotalHours >= 1 ? @"h\:mm\:ss" : @"m\:ss");
                // The total uses its own hour test, so a 70-minute track shows 0:05 at the start
                // next to a total of 1:10:00.
                TotalTimeText.Text = duration.ToString(duration.TotalHours >= 1 ? @"h\:mm\:ss" : @"m\:ss");
            }
        }
        
        /// <summary>
        /// Builds a fixed list of seven tracks and hands that same collection to
        /// FocusTracksControl, so the items a user taps are the instances PlayMusic finds with
        /// IndexOf.
        /// </summary>
        private void LoadFocusTracks()
        {
            // Sample focus music tracks
            FocusTracks = new ObservableCollection<TrackItem>
            {
                new TrackItem
                {
                    // Cover and audio paths are absolute web addresses; PlayMusic and
                    // UpdateSystemMediaInfo pass them straight to new Uri, which needs an absolute
                    // form.
                    Title = "Deep Focus",
                    Artist = "Study Music",
                    AlbumCoverPath = "https://images.unsplash.com/photo-1503676260728-1c00da094a0b",
                    AudioPath = "https://ia601307.us.archive.org/26/items/CalmPills/Uplifting_Pills_-_Calm_Pill_1_-_Still_Habitat.mp3"
                },
                new TrackItem
                {
                    Title = "Concentration Flow",
                    Artist = "Brain Power",
                    AlbumCoverPath = "https://images.unsplash.com/photo-1504384308090-c894fdcc538d",
                    AudioPath = "https://ia801307.us.archive.org/26/items/CalmPills/Uplifting_Pills_-_Calm_Pill_22_-_Beauty_In_Decay.mp3"
                },
                new TrackItem
                {
                    Title = "Productive Mind",
                    Artist = "Focus Beats",
                    AlbumCoverPath = "https://images.unsplash.com/photo-1522202176988-66273c2fd55f",
                    AudioPath = "https://ia601307.us.archive.org/26/items/CalmPills/Uplifting_Pills_-_Calm_Pill_23_-_Unabridged_Rest.mp3"
                },
                new TrackItem
                {
                    Title = "Study Session",
                    Artist = "Academic Sounds",
                    AlbumCoverPath = "https://images.unsplash.com/photo-1519389950473-47ba0277781c",
                    AudioPath = "https://archive.org/download/CalmPills/Uplifting_Pills_-_Calm_Pill_14_-_Absolvo_6C9066FC-B86B-4525-A504-62E7EC98DF73.mp3"
                },
                new TrackItem
                {
                    Title = "Mindful Work",
                    Artist = "Productivity Mix",
                    AlbumCoverPath = "https://images.unsplash.com/photo-1522202176988-66273c2fd55f",
                    AudioPath = "https://archive.org/download/CalmPills/Uplifting_Pills_-_Calm_Pill_13_-_Introverted_Chords_AAA9721C-0CAE-470A-A2CE-A8E1B627463C.mp3"
                },
                new TrackItem
                {
                    Title = "Code Focus",
                    Artist = "Programming Beats",
                    AlbumCoverPath = "https://images.unsplash.com/photo-1518770660439-4636190af475",
                    AudioPath = "https://archive.org/download/CalmPills/Uplifting_Pills_-_Calm_Pill_11_-_The_Healing_Lake_8BE609A8-7115-4273-8A1A-CE5738459E7A.mp3"
                },
                new TrackItem
                {
                    Title = "Work Flow",
                    Artist = "Office Sounds",
                    AlbumCoverPath = "https://images.unsplash.com/photo-1504384308090-c894fdcc538d",
                    AudioPath = "https://archive.org/download/CalmPills/Uplifting_Pills_-_Calm_Pill_10_-_Tone_Poetry_E52E62AA-6353-44AE-BA40-2AE6AD7F1776.mp3"
                }
            };

            // Set the tracks to the list view
            FocusTracksControl.ItemsSource = FocusTracks;
        }
        
        // Control Bar and Full-screen Player Methods
        private void OpenFullScreenPlayer()
        {
            // Update the full-screen player with current track
            if (currentTrackIndex >= 0 && currentTrackIndex < FocusTracks.Count)
            {
                // Fills the same fields as UpdateFullScreenPlayer, but before the view is made
                // visible, so it opens showing the current track.
                var currentTrack = FocusTracks[currentTrackIndex];
                FullScreenAlbumArt.Source = new BitmapImage(new Uri(currentTrack.AlbumCoverPath));
                FullScreenTitle.Text = currentTrack.Title;
                FullScreenArtist.Text = currentTrack.Artist ?? "Unknown Artist";
                // Update blurred background
                FullScreenBlurredSource.UriSource = new Uri(currentTrack.AlbumCoverPath);
            }
            
            // Update play button icon
            var fullScreenIcon = this.FindChild<SymbolIcon>(FullScreenPlayButton, "FullScreenPlayIcon");
            // The icon is looked up in FullScreenPlayButton's visual tree each time; if it is not
            // found it is left as it was.
            if (fullScreenIcon != null)
            {
                // Uses the isPlaying mirror rather than querying the player.
                fullScreenIcon.Symbol = isPlaying ? Symbol.Pause : Symbol.Play;
            }
            
            // Show full-screen player
            FullScreenPlayer.Visibility = Visibility.Visible;
            
            // Start progress timer for smooth slider updates
            progressTimer?.Start();
        }
        
        /// <summary>
        /// Closing stops slider updates even though playback goes on; the next MediaOpened starts
        /// the timer again.
        /// </summary>
        private void CloseFullScreenPlayer()
        {
            // Hide full-screen player
            FullScreenPlayer.Visibility = Visibility.Collapsed;
            
            // Stop progress timer
            progressTimer?.Stop();
        }
        
        /// <summary>
        /// Called after next/previous and auto-advance; a collapsed view is left alone because
        /// OpenFullScreenPlayer refills it on opening. Icons are not touched here, since
        /// CurrentStateChanged handles them.
        /// </summary>
        private void UpdateFullScreenPlayer()
        {
            if (FullScreenPlayer.Visibility == Visibility.Visible &&
                currentTrackIndex >= 0 && currentTrackIndex < FocusTracks.Count)
            {
                var currentTrack = FocusTracks[currentTrackIndex];
                FullScreenAlbumArt.Source = new BitmapImage(new Uri(currentTrack.AlbumCoverPath));
                // Title and artist follow the same placeholder rule as the control bar.
                FullScreenTitle.Text = currentTrack.Title;
                FullScreenArtist.Text = currentTrack.Artist ?? "Unknown Artist";
                // Update blurred background
                FullScreenBlurredSource.UriSource = new Uri(currentTrack.AlbumCoverPath);
            }
        }
        
        // Event Handlers
        private void FocusTrackPlay_Click(object sender, RoutedEventArgs e)
        {
            // The row button's Tag is expected to carry its TrackItem; any other sender or tag is
            // ignored.
            var button = sender as Button;
            var track = button?.Tag as TrackItem;
            if (track != null)
            {
                PlayMusic(track);
            }
        }
        
        private void FocusTrack_Tapped(object sender, TappedRoutedEventArgs e)
        {
            var grid = sender as Grid;
            // A tap on a row's Grid plays the TrackItem it is bound to through DataContext.
            if (grid?.DataContext is TrackItem track)
            {
                // Play the tapped track
                PlayMusic(track);
            }
        }
        
        /// <summary>
        /// Only asks the player to change state; the icons and isPlaying follow when
        /// CurrentStateChanged fires. With no chosen track, a press while not playing does nothing.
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

        /// <summary>
        /// Behaves exactly like the control-bar button.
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
        /// Wrap-around and the empty-list reset live in PlayNextTrack.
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
        /// Unlike HandleBackButton, this skips the menu and full-screen checks and goes straight to
        /// the frame.
        /// </summary>
        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.Frame.CanGoBack)
            {
                this.Frame.GoBack();
            }
        }
        
        /// <summary>
        /// Runs on every arrival; this BackRequested subscription is matched by the removal in
        /// OnNavigatingFrom.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Subscribe to system back button
            var systemNavigationManager = Windows.UI.Core.SystemNavigationManager.GetForCurrentView();
            systemNavigationManager.BackRequested += OnBackRequested;
            
            // Sync UI with current playback state if returning from another page
            if (_mediaPlayer.PlaybackSession.PlaybackState == MediaPlaybackState.Playing)
            {
                // Only the playing case is synced; a paused player leaves isPlaying and the icons
                // unchanged.
                isPlaying = true;
                UpdatePlayButtonIcon(true);
                // Don't restart progressTimer - it will update when needed
            }
            
            base.OnNavigatedTo(e);
        }
        
        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            base.OnNavigatingFrom(e);

            // Stop handling the system back button once this page is left
            Windows.UI.Core.SystemNavigationManager.GetForCurrentView().BackRequested -= OnBackRequested;
            // The shared player and the system controls outlive this page, and a return builds a
            // new page: this one's handlers come off them, and its timer stops.
            _mediaPlayer.MediaOpened -= _mediaOpenedHandler;
            _mediaPlayer.MediaEnded -= _mediaEndedHandler;
            _mediaPlayer.CurrentStateChanged -= _stateChangedHandler;
            SystemMediaTransportControls.GetForCurrentView().ButtonPressed -= SystemMediaControls_ButtonPressed;
            progressTimer?.Stop();
            
            // Don't pause playback when navigating away - keep it running in background
        }
        
        /// <summary>
        /// Marks the request handled only when HandleBackButton acted, otherwise leaving the
        /// system's default back behaviour.
        /// </summary>
        private void OnBackRequested(object sender, Windows.UI.Core.BackRequestedEventArgs e)
        {
            if (HandleBackButton())
            {
                e.Handled = true;
            }
        }
        
        /// <summary>
        /// One back press undoes one layer in order: the open menu, then the full-screen player,
        /// then frame navigation. Returns false only when none of them applies.
        /// </summary>
        private bool HandleBackButton()
        {
            // If menu is open, close it first
            if (MenuPanel.Visibility == Visibility.Visible)
            {
                CloseMenu();
                return true;
            }
            
            // If full-screen player is open, close it
            if (FullScreenPlayer.Visibility == Visibility.Visible)
            {
                // Also stops the progress timer, through CloseFullScreenPlayer.
                CloseFullScreenPlayer();
                return true;
            }

            // Otherwise, go back
            if (this.Frame.CanGoBack)
            {
                this.Frame.GoBack();
                return true;
            }
            
            return false;
        }

        private void CloseFullScreenPlayer_Click(object sender, RoutedEventArgs e)
        {
            // Same path as the back button's full-screen case, timer stop included.
            CloseFullScreenPlayer();
        }
        
        // --- Menu Event Handlers ---
        private void MenuButton_Click(object sender, RoutedEventArgs e)
        {
            // The menu's direction is decided by isMenuOpen in ToggleMenu.
            ToggleMenu();
        }
        
        private void CloseMenu_Click(object sender, RoutedEventArgs e)
        {
            CloseMenu();
        }
        
        private void MenuOverlay_Tapped(object sender, TappedRoutedEventArgs e)
        {
            // A tap outside the panel lands on the overlay and closes the menu.
            CloseMenu();
        }
        
        private void ToggleMenu()
        {
            if (isMenuOpen)
                CloseMenu();
            else
                OpenMenu();
        }
        
        /// <summary>
        /// Shows the panel and the overlay together and slides the panel to X 0.
        /// </summary>
        private void OpenMenu()
        {
            MenuPanel.Visibility = Visibility.Visible;
            MenuOverlay.Visibility = Visibility.Visible;
            
            // Move the menu into view
            MenuTransform.X = 0;
            
            // Set last, after the panel is shown, so ToggleMenu's next call closes it.
            isMenuOpen = true;
        }
        
        /// <summary>
        /// Called from the close button, the overlay tap, the toggle, back handling and each menu
        /// item; collapsing the overlay with the panel stops MenuOverlay_Tapped from firing while
        /// the menu is closed.
        /// </summary>
        private void CloseMenu()
        {
            // Move the menu back off to the right
            MenuTransform.X = 280;
            
            // Hide controls
            MenuPanel.Visibility = Visibility.Collapsed;
            MenuOverlay.Visibility = Visibility.Collapsed;
            
            isMenuOpen = false;
        }
        
        /// <summary>
        /// Opens the full-screen player only after a track has been chosen, so it never shows empty
        /// fields.
        /// </summary>
        private void ControlBar_Tapped(object sender, TappedRoutedEventArgs e)
        {
            if (currentTrackIndex >= 0 && currentTrackIndex < FocusTracks.Count)
            {
                OpenFullScreenPlayer();
            }
        }
        
        // --- Utility Methods ---
        private void UpdatePlayButtonIcon(bool playing)
        {
            // Update control bar play button
            var controlBarIcon = this.FindChild<SymbolIcon>(ControlBarPlayButton, "PlayPauseIcon");
            // Both icons are found by name in their button's visual tree on every call; a missing
            // icon is skipped without error.
            if (controlBarIcon != null)
            {
                controlBarIcon.Symbol = playing ? Symbol.Pause : Symbol.Play;
            }
            
            // Update full-screen play button
            var fullScreenIcon = this.FindChild<SymbolIcon>(FullScreenPlayButton, "FullScreenPlayIcon");
            if (fullScreenIcon != null)
            {
                fullScreenIcon.Symbol = playing ? Symbol.Pause : Symbol.Play;
            }
        }
        
        /// <summary>
        /// Depth-first search of the visual tree, returning the first element of type T whose Name
        /// equals childName, or the first T at all when childName is null or empty. An element of
        /// type T with another name is skipped together with its subtree, because recursion only
        /// enters children that are not T. Returns null when nothing matches or parent is null.
        /// </summary>
        private T FindChild<T>(DependencyObject parent, string childName = null) where T : DependencyObject
        {
            if (parent == null) return null;

            T foundChild = null;
            var childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (!(child is T))
                {
                    // If the child isn't of type T, recurse deeper
                    foundChild = FindChild<T>(child, childName);
                    // A match found deeper in an earlier child ends the loop, so earlier siblings
                    // win over later ones.
                    if (foundChild != null) break;
                }
                else if (!string.IsNullOrEmpty(childName))
                {
                    // The name test is an exact, case-sensitive string comparison.
                    if (child is FrameworkElement frameworkElement && frameworkElement.Name == childName)
                    {
                        foundChild = (T)child;
                        break;
                    }
                }
                else
                {
                    foundChild = (T)child;
                    break;
                }
            }
            // Null when the loop finds no match at any depth.
            return foundChild;
        }

        /// <summary>
        /// Closes the menu, then returns to the previous page.
        /// </summary>
        private void MenuHome_Click(object sender, RoutedEventArgs e)
        {
            CloseMenu();
            this.Frame.GoBack();
        }
        
        /// <summary>
        /// Library and Settings items only close the menu.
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
