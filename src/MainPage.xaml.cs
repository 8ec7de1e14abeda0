/*
 * Drives the app's home page. It fills the track and category lists in code and plays tracks
 * through a media player shared across pages. It keeps a bottom control bar, a full-screen player
 * view, a slide-in menu and the system media transport controls in step with playback. The
 * constructor wires everything once, in a set order: it takes the shared player, attaches this
 * page's player handlers, creates the progress timers, hooks the system media buttons and loads
 * the lists. A track starts either through PlayMusic, which hands the track to AppMediaPlayer, or
 * through PlayTrack, which sets the player's source by index into AllTracks; both record
 * currentTrackIndex, refresh the current-track flags and refill an open full-screen view. Player
 * and system-control events arrive off the UI thread, so they are passed through the Dispatcher
 * before they touch controls or isPlaying, and leaving the page takes this page's handlers off the
 * shared objects.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Windows.Data.Xml.Dom;
using Windows.Foundation;
using Windows.Media;
using Windows.Media.Core;
using Windows.Media.Playback;
using Windows.Storage.Streams;
using Windows.System;
using Windows.UI.Notifications;
using Windows.UI.Popups;
using Windows.UI.Core;

namespace MusicApp
{
    public sealed partial class MainPage : Page, INotifyPropertyChanged
    {
        /// <summary>
        /// AllTracks is the list that index-based playback walks: PlayTrack, the system Next and
        /// Previous buttons, and the end-of-track advance. HorizontalItems feeds the horizontal
        /// strip. It holds separate TrackItem objects with the same titles in the same order.
        /// </summary>
        public ObservableCollection<TrackItem> AllTracks { get; set; }
        public ObservableCollection<TrackItem> HorizontalItems { get; set; }
        public ObservableCollection<GridItem> BrowseItems { get; set; }
        public ObservableCollection<GridItem> TopLists { get; set; }
        public ObservableCollection<GridItem> NewReleases { get; set; }
        public ObservableCollection<GridItem> DiscoverItems { get; set; }

        /// <summary>
        /// True whenever currentTrackIndex holds a position rather than -1, that is, once a track
        /// has been chosen. It does not say whether audio is running right now; isPlaying tracks
        /// that. PlayMusic and PlayTrack announce changes to it through OnPropertyChanged.
        /// </summary>
        public bool IsTrackPlaying => currentTrackIndex >= 0;

        /// <summary>
        /// -1 means no track has been chosen. Usually this is a position in AllTracks. When
        /// PlayMusic falls back to HorizontalItems it holds that list's position instead, which
        /// names the same title because LoadContent builds both lists in the same order.
        /// </summary>
        private int currentTrackIndex = -1;
        /// <summary>
        /// Mirrors the player's state. The player event handlers set it, and it decides the Play or
        /// Pause icon and whether OpenFullScreenPlayer starts the full-screen timer.
        /// </summary>
        private bool isPlaying = false;
        private bool isRepeating = false;
        private List<int> shuffleOrder = new List<int>();

        /// <summary>
        /// Both timers tick every 500 ms once created. fullScreenProgressTimer feeds the
        /// full-screen slider and time labels; CloseFullScreenPlayer and OnNavigatingFrom stop it.
        /// </summary>
        private DispatcherTimer progressTimer;
        private DispatcherTimer fullScreenProgressTimer;
        private bool isMenuOpen = false;
        /// <summary>
        /// Reminder timer created by SetupTimer; each tick shows a toast.
        /// </summary>
        private DispatcherTimer _timer;
        /// <summary>
        /// The player comes from AppMediaPlayer.Player, so it outlives this page. OnNavigatingFrom
        /// detaches this page's handlers from it and does not dispose it.
        /// </summary>
        private MediaPlayer _mediaPlayer;
        // Kept so that OnNavigatingFrom can take this page's handlers off the shared player.
        private TypedEventHandler<MediaPlayer, object> _mediaOpenedHandler, _mediaEndedHandler, _stateChangedHandler;
        /// <summary>
        /// Controls for the current view, assigned in InitializeSystemMedia.
        /// UpdateSystemPlaybackStatus and UpdateSystemMediaInfo both dereference it, so it must be
        /// set before any player event is handled.
        /// </summary>
        private SystemMediaTransportControls _systemMediaControls;

        public MainPage()
        {
            this.InitializeComponent();
            // _mediaPlayer must be assigned before SetupMediaPlayerEvents subscribes to it and
            // before any system button press reaches SystemMediaControls_ButtonPressed.
            _mediaPlayer = AppMediaPlayer.Player;
            SetupTimer();
            SetupMediaPlayerEvents();
            InitializeProgressTimer();
            InitializeSystemMedia();
            // LoadContent needs InitializeComponent to have created HorizontalItemsControl and
            // DiscoverControl, whose ItemsSource it sets.
            LoadContent();
            // The collection properties raise no change notice when assigned, so DataContext is
            // set only after LoadContent has filled them. Any binding therefore reads the real
            // collections.
            DataContext = this;
        }

        private void SetupTimer()
        {
            _timer = new DispatcherTimer();
            // 200 minutes between toasts. A DispatcherTimer first ticks after one full interval,
            // so no toast appears at start-up.
            _timer.Interval = TimeSpan.FromMinutes(200);
            _timer.Tick += Timer_Tick;
            _timer.Start();
        }

        private void Timer_Tick(object sender, object e)
        {
            ShowToast("It's time to hop on OpenTracks and enjoy your personal time!");
        }

        private void ShowToast(string message)
        {
            // The ToastText01 template has a single text element, so the message goes into
            // textNodes[0].
            var template = ToastNotificationManager.GetTemplateContent(ToastTemplateType.ToastText01);
            var textNodes = template.GetElementsByTagName("text");
            textNodes[0].AppendChild(template.CreateTextNode(message));

            var toast = new ToastNotification(template);

            var notifier = ToastNotificationManager.CreateToastNotifier();
            notifier.Show(toast);
        }

        private void SetupMediaPlayerEvents()
        {
            // Each lambda is stored in its field and subscribed in the same expression, so
            // OnNavigatingFrom can remove exactly this delegate. MediaPlayer raises these events
            // off the UI thread, so each handler queues its work on the Dispatcher before touching
            // controls or fields.
            _mediaPlayer.MediaOpened += _mediaOpenedHandler = async (s, e) =>
            {
                await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
                {
                    LoadingIndicator.Visibility = Visibility.Collapsed;
                    // isPlaying is set to true on open. The state-change handler below later
                    // overwrites it from the actual playback state.
                    isPlaying = true;
                    UpdatePlayButtonIcon(true);
                    progressTimer?.Start();
                });
            };

            _mediaPlayer.MediaEnded += _mediaEndedHandler = async (s, e) =>
            {
                await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
                {
                    if (AllTracks.Count > 0)
                    {
                        // Wraps to the start. With six tracks, index 5 gives (5 + 1) % 6 = 0, and
                        // an index of -1 also gives 0.
                        int nextIndex = (currentTrackIndex + 1) % AllTracks.Count;
                        // The advance goes through PlayMusic with an AllTracks item, the same path
                        // a tap on the strip takes.
                        PlayMusic(AllTracks[nextIndex]);
                    }
                });
            };

            _mediaPlayer.CurrentStateChanged += _stateChangedHandler = async (s, e) =>
            {
                await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
                {
                    // Every state other than Playing counts as not playing, including opening,
                    // buffering and paused. The system controls then show Paused.
                    isPlaying = _mediaPlayer.PlaybackSession.PlaybackState == MediaPlaybackState.Playing;
                    UpdatePlayButtonIcon(isPlaying);
                    UpdateSystemPlaybackStatus(isPlaying ? MediaPlaybackStatus.Playing : MediaPlaybackStatus.Paused);
                });
            };
        }


        private void PlayMusic(TrackItem trackItem)
        {
            // IndexOf compares using TrackItem's equality. A track from the strip is a different
            // object from its AllTracks twin, so unless that equality treats them as equal the
            // lookup gives -1 and the fallback below runs.
            currentTrackIndex = AllTracks.IndexOf(trackItem);
            if (currentTrackIndex == -1)
            {
                // If it's from HorizontalItems, find its index there
                currentTrackIndex = HorizontalItems.IndexOf(trackItem);
                // A track found in neither list returns here with currentTrackIndex reset to -1
                // and the UI left as it was.
                if (currentTrackIndex == -1) return;
                trackItem = HorizontalItems[currentTrackIndex];
            }

            ControlBarTitle.Text = trackItem.Title;  // SET TRACK NAME
            // A null Artist shows as "Unknown Artist" here and in the full-screen view.
            ControlBarArtist.Text = trackItem.Artist ?? "Unknown Artist";  // SET ARTIST NAME

            // A cover path that is not a valid URI throws from the Uri constructor. The empty
            // catch then keeps the previous cover and background.
            try
            {
                // Load the cover art
                ControlBarCover.Source = new BitmapImage(new Uri(trackItem.AlbumCoverPath));
                BlurredCoverSource.UriSource = new Uri(trackItem.AlbumCoverPath);
            }
            catch
            {
                // Handle missing cover art gracefully
            }

            // Start playback with media controls
            try
            {
                // The indicator is shown before the call. The MediaOpened handler hides it, or the
                // catch below hides it if the call throws.
                LoadingIndicator.Visibility = Visibility.Visible;
                // Unlike PlayTrack, this path passes the title, artist and cover to
                // AppMediaPlayer. It does not set _mediaPlayer.Source or the system display
                // itself.
                AppMediaPlayer.PlayTrack(trackItem.AudioPath, trackItem.Title, trackItem.Artist, trackItem.AlbumCoverPath);
            }
            catch (Exception ex)
            {
                LoadingIndicator.Visibility = Visibility.Collapsed;
                System.Diagnostics.Debug.WriteLine($"Error: {ex.Message}");
            }

            // Update the track indicators
            UpdateCurrentTrackIndicators();

            // Notify UI about track state change
            OnPropertyChanged(nameof(IsTrackPlaying));

            // An open full-screen view is filled again, so it shows the new track too, such as the
            // next one after a track ends.
            if (FullScreenPlayer.Visibility == Visibility.Visible)
            {
                OpenFullScreenPlayer();
            }
        }

        private void InitializeProgressTimer()
        {
            progressTimer = new DispatcherTimer();
            // Half-second ticks. The timers are only created here; playback and the full-screen
            // view start them.
            progressTimer.Interval = TimeSpan.FromMilliseconds(500);
            progressTimer.Tick += ProgressTimer_Tick;

            fullScreenProgressTimer = new DispatcherTimer();
            fullScreenProgressTimer.Interval = TimeSpan.FromMilliseconds(500);
            fullScreenProgressTimer.Tick += FullScreenProgressTimer_Tick;
        }

        private void FullScreenProgressTimer_Tick(object sender, object e)
        {
            // NaturalDuration stays zero until the media has opened. The guard keeps the slider
            // from getting a zero Maximum while a track loads.
            if (_mediaPlayer.PlaybackSession != null && _mediaPlayer.PlaybackSession.NaturalDuration.TotalSeconds > 0)
            {
                TimeSpan total = _mediaPlayer.PlaybackSession.NaturalDuration;
                TimeSpan position = _mediaPlayer.PlaybackSession.Position;

                // For example, at 125 s into a 210 s track the slider gets Maximum 210 and Value
                // 125, and the labels read 2:05 and 3:30.
                ProgressSlider.Maximum = total.TotalSeconds;
                ProgressSlider.Value = position.TotalSeconds;
                // "m:ss" below an hour, "h:mm:ss" from an hour on, so a 1:02:05 position shows in full.
                CurrentTimeText.Text = position.ToString(position.TotalHours >= 1 ? @"h\:mm\:ss" : @"m\:ss");
                TotalTimeText.Text = total.ToString(total.TotalHours >= 1 ? @"h\:mm\:ss" : @"m\:ss");
            }
        }

        private void ControlBar_Tapped(object sender, TappedRoutedEventArgs e)
        {
            System.Diagnostics.Debug.WriteLine("=== CONTROL BAR TAPPED ===");

            // Marking the tap handled stops it from bubbling on to parent elements.
            e.Handled = true;

            // Check if a track is currently playing
            if (currentTrackIndex >= 0 && currentTrackIndex < AllTracks.Count)
            {
                // Track is playing - open full screen player with current track
                System.Diagnostics.Debug.WriteLine("Opening full screen player with current track...");
                OpenFullScreenPlayer();
            }
            else if (AllTracks.Count > 0)
            {
                // No track playing - play first track and open full screen
                System.Diagnostics.Debug.WriteLine("No track playing - playing first track and opening full screen...");
                // PlayTrack(0) sets currentTrackIndex before it awaits anything. The
                // OpenFullScreenPlayer call right after it therefore finds a valid track to show.
                PlayTrack(0);
                OpenFullScreenPlayer();
            }
            else
            {
                // No tracks available - still open full screen UI
                System.Diagnostics.Debug.WriteLine("No tracks available - opening empty full screen player...");
                // With an empty AllTracks the view opens with whatever title and art it already
                // held.
                OpenFullScreenPlayer();
            }
        }

        private void OpenFullScreenPlayer()
        {
            // Track details are filled only for a valid AllTracks index; otherwise the view keeps
            // its earlier contents.
            if (currentTrackIndex >= 0 && currentTrackIndex < AllTracks.Count)
            {
                var track = AllTracks[currentTrackIndex];
                // A cover path that isn't a valid URI throws here, out to the caller, because this
                // line is not inside a try.
                FullScreenAlbumArt.Source = new BitmapImage(new Uri(track.AlbumCoverPath));
                FullScreenTitle.Text = track.Title;
                FullScreenArtist.Text = track.Artist ?? "Unknown Artist";
                FullScreenBlurredSource.UriSource = new Uri(track.AlbumCoverPath);
            }

            // Find and update the play button icon
            var symbolIcon = FindChild<SymbolIcon>(FullScreenPlayButton, "FullScreenPlayIcon");
            // The icon is looked up by name anywhere under the button. If it isn't found, the icon
            // is left unchanged.
            if (symbolIcon != null)
            {
                symbolIcon.Symbol = isPlaying ? Symbol.Pause : Symbol.Play;
            }

            FullScreenPlayer.Visibility = Visibility.Visible;

            // Start progress timer if playing
            if (isPlaying)
            {
                // The timer runs only while playing. A view opened on a paused track shows the
                // values from the last tick.
                fullScreenProgressTimer?.Start();
            }
        }

        private void LoadContent()
        {
            // Six tracks in fixed order. PlayTrack, Next, Previous and the end-of-track advance
            // all index into this list.
            AllTracks = new ObservableCollection<TrackItem>
            {
                new TrackItem
                {
                    Title = "Fluxxwave (REMIX)",
                    AudioPath = "https://media.example/fluxrm.mp3",
                    AlbumCoverPath = "https://i.scdn.co/image/ab67616d0000b273aa00c31473fe4542a1ed81a2",
                    Artist = "clovis reyes, EPROVES REMIX"
                },
                new TrackItem
                {
                    Title = "WAKEUP (REMIX)",
                    AudioPath = "https://media.example/wakeup.mp3",
                    AlbumCoverPath = "https://i.scdn.co/image/ab67616d0000b273a3a0d9665cc88b29b1d69f8f",
                    Artist = "MOONDEITY, EPROVES REMIX"
                },
                new TrackItem
                {
                    Title = "Lchavasse - Lunar Abyss",
                    AudioPath = "https://media.example/lunarabyss.mp3",
                    AlbumCoverPath = "https://i.scdn.co/image/ab67616d0000b273f0d6546794cb5d0b5d41588b",
                    Artist = "Lchavasse"
                },
                new TrackItem
                {
                    Title = "Professional Griefers",
                    AudioPath= "https://cs1.mp3.pm/download/2176025/R3BFMEFueGhBZmZiS25taDRCRVZiUnlOcmhYR2FCTmMzVXRlb3o0YmFCdkNpZXEzd2kxYW5OQmtJcjVuUGdBU0V5bjRNVVorTFRyMUcxc21XMXdXV2xZN3FSUlNvcE0rRjg0R3NYTklXZ3JCN1pEaXA0OHpvMklTdzNlRUpRTWU/Deadmau5_ft._Gerard_Way_-_Professional_Griefers_(mp3.pm).mp3",
                    AlbumCoverPath = "https://i1.sndcdn.com/artworks-000036361724-ugfe9i-t500x500.jpg",
                    Artist = "deadmau5"
                },
                new TrackItem
                {
                    Title = "A Cruel Angels Thesis Eurobeat Remix",
                    AudioPath = "https://media.example/eva.mp3",
                    AlbumCoverPath = "https://i1.sndcdn.com/artworks-000567230594-q8qfvo-t1080x1080.jpg",
                    Artist = "Turbo"
                },
                new TrackItem
                {
                    Title = "Trinity",
                    AudioPath = "https://media.example/trinity.mp3",
                    AlbumCoverPath = "https://dl.marmak.net.pl/images/009%20Sound%20System/009%20Sound%20System.jpg",
                    Artist = "009 sound system"
                },
            };


            // Holds the same six titles in the same order as AllTracks, but as new objects. That
            // order keeps a HorizontalItems position usable as an AllTracks position, and the
            // separate objects are why UpdateCurrentTrackIndicators matches this list by Title.
            HorizontalItems = new ObservableCollection<TrackItem>()
            {
                new TrackItem
                {
                    Title = "Fluxxwave (REMIX)",
                    AudioPath = "https://media.example/fluxrm.mp3",
                    AlbumCoverPath = "https://i.scdn.co/image/ab67616d0000b273aa00c31473fe4542a1ed81a2",
                    Artist = "clovis reyes, EPROVES REMIX"
                },
                new TrackItem ()
                {

                    Title = "WAKEUP (REMIX)",
                    AudioPath = "https://media.example/wakeup.mp3",
                    AlbumCoverPath = "https://i.scdn.co/image/ab67616d0000b273a3a0d9665cc88b29b1d69f8f",
                    Artist = "MOONDEITY, EPROVES REMIX"
                },
                new TrackItem()
                {

                    Title = "Lchavasse - Lunar Abyss",
                    AudioPath = "https://media.example/lunarabyss.mp3",
                    AlbumCoverPath = "https://i.scdn.co/image/ab67616d0000b273f0d6546794cb5d0b5d41588b",
                    Artist = "Lchavasse"
                },
                new TrackItem ()
                {

                    Title = "Professional Griefers",
                    AudioPath= "https://cs1.mp3.pm/download/2176025/R3BFMEFueGhBZmZiS25taDRCRVZiUnlOcmhYR2FCTmMzVXRlb3o0YmFCdkNpZXEzd2kxYW5OQmtJcjVuUGdBU0V5bjRNVVorTFRyMUcxc21XMXdXV2xZN3FSUlNvcE0rRjg0R3NYTklXZ3JCN1pEaXA0OHpvMklTdzNlRUpRTWU/Deadmau5_ft._Gerard_Way_-_Professional_Griefers_(mp3.pm).mp3",
                    AlbumCoverPath = "https://i1.sndcdn.com/artworks-000036361724-ugfe9i-t500x500.jpg",
                    Artist = "deadmau5"
                },
                new TrackItem ()
                {
                    Title = "A Cruel Angels Thesis Eurobeat Remix",
                    AudioPath = "https://media.example/eva.mp3",
                    AlbumCoverPath = "https://i1.sndcdn.com/artworks-000567230594-q8qfvo-t1080x1080.jpg",
                    Artist = "Turbo"
                },
                new TrackItem ()
                {

                    Title = "Trinity",
                    AudioPath = "https://media.example/trinity.mp3",
                    AlbumCoverPath = "https://dl.marmak.net.pl/images/009%20Sound%20System/009%20Sound%20System.jpg",
                    Artist = "009 sound system"
                },
            };
            // ItemsSource is assigned in code here, so the strip is filled from this collection
            // directly.
            HorizontalItemsControl.ItemsSource = HorizontalItems;

            // Each Title must equal a case label in DiscoverItem_Tapped to reach its own page. Any
            // other title falls to the default case.
            DiscoverItems = new ObservableCollection<GridItem>
            {
                new GridItem { Title = "Chill", IconPath = "https://images.unsplash.com/photo-1559154788-600688ac4e7a?q=80&w=686&auto=format&fit=crop&ixlib=rb-4.1.0&ixid=M3wxMjA3fDB8MHxwaG90by1wYWdlfHx8fGVufDB8fHx8fA%3D%3D" },
                new GridItem { Title = "Party", IconPath = "https://images.unsplash.com/photo-1527529482837-4698179dc6ce?q=80&w=1170&auto=format&fit=crop&ixlib=rb-4.1.0&ixid=M3wxMjA3fDB8MHxwaG90by1wYWdlfHx8fGVufDB8fHx8fA%3D%3D" },
                new GridItem { Title = "Pop", IconPath = "https://images.unsplash.com/photo-1494253109108-2e30c049369b?q=80&w=1170&auto=format&fit=crop&ixlib=rb-4.1.0&ixid=M3wxMjA3fDB8MHxwaG90by1wYWdlfHx8fGVufDB8fHx8fA%3D%3D" },
                new GridItem { Title = "EDM/Dance", IconPath = "https://images.unsplash.com/photo-1500462918059-b1a0cb512f1d?q=80&w=687&auto=format&fit=crop&ixlib=rb-4.1.0&ixid=M3wxMjA3fDB8MHxwaG90by1wYWdlfHx8fGVufDB8fHx8fA%3D%3D" },
                new GridItem { Title = "Mood", IconPath = "https://images.unsplash.com/photo-1503435824048-a799a3a84bf7?q=80&w=687&auto=format&fit=crop&ixlib=rb-4.1.0&ixid=M3wxMjA3fDB8MHxwaG90by1wYWdlfHx8fGVufDB8fHx8fA%3D%3D" },
                new GridItem { Title = "Hip Hop", IconPath = "https://images.unsplash.com/photo-1508973379184-7517410fb0bc?q=80&w=1170&auto=format&fit=crop&ixlib=rb-4.1.0&ixid=M3wxMjA3fDB8MHxwaG90by1wYWdlfHx8fGVufDB8fHx8fA%3D%3D" },
                new GridItem { Title = "Focus", IconPath = "https://images.unsplash.com/photo-1453728013993-6d66e9c9123a?q=80&w=1170&auto=format&fit=crop&ixlib=rb-4.1.0&ixid=M3wxMjA3fDB8MHxwaG90by1wYWdlfHx8fGVufDB8fHx8fA%3D%3D" },
                new GridItem {Title = "ZALVIRO Specials+", IconPath = "https://images.example/specials-icon.png" }

            };
            DiscoverControl.ItemsSource = DiscoverItems;
        }

        private void InitializeMediaPlayer()
        {
            // Initialize shared media player
            _mediaPlayer = new MediaPlayer();
            _mediaPlayer.Volume = 1.0;
            _mediaPlayer.AudioCategory = MediaPlayerAudioCategory.Media;

            // Set up event handlers
            _mediaPlayer.MediaOpened += async (s, e) =>
            {
                await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
                {
                    LoadingIndicator.Visibility = Visibility.Collapsed;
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
                    if (isRepeating)
                    {
                        PlayTrack(currentTrackIndex);
                    }
                    else if (AllTracks.Count > 0)
                    {
                        int nextIndex = (currentTrackIndex + 1) % AllTracks.Count;
                        PlayTrack(nextIndex);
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

                    // Update Windows media controls
                    MediaPlaybackStatus status = isPlaying ? MediaPlaybackStatus.Playing : MediaPlaybackStatus.Paused;
                    UpdateSystemPlaybackStatus(status);
                });
            };
        }

        private void InitializeSystemMedia()
        {
            // GetForCurrentView returns the controls tied to this window's view.
            _systemMediaControls = SystemMediaTransportControls.GetForCurrentView();

            // Enable all transport controls
            _systemMediaControls.IsPlayEnabled = true;
            _systemMediaControls.IsPauseEnabled = true;
            // The system shows and reports presses only for enabled buttons, so all five are
            // switched on before ButtonPressed is subscribed.
            _systemMediaControls.IsNextEnabled = true;
            _systemMediaControls.IsPreviousEnabled = true;
            _systemMediaControls.IsStopEnabled = true;

            // Subscribe to button press events
            _systemMediaControls.ButtonPressed += SystemMediaControls_ButtonPressed;

            // Set initial state
            _systemMediaControls.PlaybackStatus = MediaPlaybackStatus.Stopped;
        }

        private async void SystemMediaControls_ButtonPressed(SystemMediaTransportControls sender, SystemMediaTransportControlsButtonPressedEventArgs args)
        {
            // ButtonPressed is raised off the UI thread. The switch runs through the Dispatcher
            // because PlayTrack and the icon updates touch controls.
            await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
            {
                switch (args.Button)
                {
                    case SystemMediaTransportControlsButton.Play:
                        if (_mediaPlayer.PlaybackSession.PlaybackState != MediaPlaybackState.Playing)
                        {
                            // Play resumes only after this page has chosen a track, that is, when
                            // currentTrackIndex is not -1.
                            if (currentTrackIndex >= 0)
                            {
                                _mediaPlayer.Play();
                            }
                        }
                        break;

                    case SystemMediaTransportControlsButton.Pause:
                        if (_mediaPlayer.PlaybackSession.PlaybackState == MediaPlaybackState.Playing)
                        {
                            _mediaPlayer.Pause();
                        }
                        break;

                    case SystemMediaTransportControlsButton.Next:
                        if (AllTracks.Count > 0)
                        {
                            // Same wrap as the end-of-track advance: index 5 of 6 goes to 0, and
                            // -1 goes to 0.
                            int nextIndex = (currentTrackIndex + 1) % AllTracks.Count;
                            PlayTrack(nextIndex);
                        }
                        break;

                    case SystemMediaTransportControlsButton.Previous:
                        if (AllTracks.Count > 0)
                        {
                            // Adding Count before the modulo keeps the result non-negative. From
                            // index 0 of 6 it gives (0 - 1 + 6) % 6 = 5, and from -1 it gives 4.
                            int previousIndex = (currentTrackIndex - 1 + AllTracks.Count) % AllTracks.Count;
                            PlayTrack(previousIndex);
                        }
                        break;

                    case SystemMediaTransportControlsButton.Stop:
                        // Stop is handled as a pause, so the source stays loaded and a later Play
                        // resumes from the same position.
                        _mediaPlayer.Pause();
                        break;
                }
            });
        }

        private void UpdateSystemPlaybackStatus(MediaPlaybackStatus status)
        {
            _systemMediaControls.PlaybackStatus = status;
        }

        private void UpdateSystemMediaInfo(TrackItem track)
        {
            // The display type is set to Music so that the MusicProperties title and artist apply.
            _systemMediaControls.DisplayUpdater.Type = MediaPlaybackType.Music;
            _systemMediaControls.DisplayUpdater.MusicProperties.Title = track.Title;
            _systemMediaControls.DisplayUpdater.MusicProperties.Artist = track.Artist;

            // Try to set thumbnail
            try
            {
                // A cover path that cannot be parsed as a URI throws from the Uri constructor, and
                // the packaged default image is used instead. If that also fails, the thumbnail
                // keeps its previous value.
                _systemMediaControls.DisplayUpdater.Thumbnail = RandomAccessStreamReference.CreateFromUri(new Uri(track.AlbumCoverPath));
            }
            catch
            {
                // Use default thumbnail if album cover not found
                try
                {
                    _systemMediaControls.DisplayUpdater.Thumbnail = RandomAccessStreamReference.CreateFromUri(new Uri("ms-appx:///Assets/DefaultAlbum.png"));
                }
                catch { }
            }

            // Nothing set on DisplayUpdater reaches the system overlay until Update is called, so
            // this call comes after every property has been filled.
            _systemMediaControls.DisplayUpdater.Update();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Handle back button for menu
            var systemNavigationManager = SystemNavigationManager.GetForCurrentView();
            // Subscribed each time the page is navigated to and removed in OnNavigatingFrom, so
            // the handler is attached once per visit.
            systemNavigationManager.BackRequested += OnBackRequested;

            base.OnNavigatedTo(e);
        }

        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            SystemNavigationManager.GetForCurrentView().BackRequested -= OnBackRequested;
            // The shared player and the system controls outlive this page, and a return builds a
            // new page: this one's handlers come off them, and its progress timers stop.
            _mediaPlayer.MediaOpened -= _mediaOpenedHandler;
            _mediaPlayer.MediaEnded -= _mediaEndedHandler;
            _mediaPlayer.CurrentStateChanged -= _stateChangedHandler;
            _systemMediaControls.ButtonPressed -= SystemMediaControls_ButtonPressed;
            progressTimer?.Stop();
            fullScreenProgressTimer?.Stop();
            base.OnNavigatingFrom(e);
        }

        private void OnBackRequested(object sender, BackRequestedEventArgs e)
        {
            if (HandleBackButton())
            {
                // When nothing here can go back, Handled stays false and the system applies its
                // default back behaviour.
                e.Handled = true;
            }
        }

        private bool HandleBackButton()
        {
            // Order matters. The menu closes first, then the full-screen view, and the frame goes
            // back only when neither is open, so one back press removes one layer.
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
            else if (this.Frame.CanGoBack)
            {
                this.Frame.GoBack();
                return true;
            }
            return false;
        }

        private void TopLists_Tapped(object sender, TappedRoutedEventArgs e)
        {
            // Navigate to Top Lists or show top lists content
            this.Frame.Navigate(typeof(AllTracksPage));
        }

        private void NewReleases_Tapped(object sender, TappedRoutedEventArgs e)
        {
            // Navigate to New Releases or show new releases content
            this.Frame.Navigate(typeof(SpotifyPage));
        }

        private async void Discover_Tapped(object sender, TappedRoutedEventArgs e)
        {
            // The address is handed to the system launcher, which opens it outside the app.
            await Launcher.LaunchUriAsync(new Uri("https://developer.example/developer.html"));
        }

        private void DiscoverItem_Tapped(object sender, TappedRoutedEventArgs e)
        {
            // sender is the tapped item's Grid, and its DataContext is the bound GridItem. Any
            // other sender or context is ignored.
            var grid = sender as Grid;
            if (grid?.DataContext is GridItem item)
            {
                // Based on the title, navigate to different pages
                switch (item.Title)
                {
                    case "Chill":
                        Frame.Navigate(typeof(ChillPage), item);
                        break;
                    case "Party":
                        Frame.Navigate(typeof(PartyPage), item);
                        break;
                    case "Pop":
                        Frame.Navigate(typeof(PopPage), item);
                        break;
                    case "EDM/Dance":
                        Frame.Navigate(typeof(EDMPage), item);
                        break;
                    case "Mood":
                        Frame.Navigate(typeof(MoodPage), item);
                        break;
                    case "Hip Hop":
                        Frame.Navigate(typeof(HipHopPage), item);
                        break;
                    case "Focus":
                        Frame.Navigate(typeof(FocusPage), item);
                        break;
                    case "ZALVIRO Specials+":
                        Frame.Navigate(typeof(ZALVIROSpecialsPage), item);
                        break;
                    default:
                        // An unmatched title navigates to a new MainPage and passes the item
                        // along.
                        Frame.Navigate(typeof(MainPage), item);
                        break;
                }
            }
        }

        private void HorizontalItem_Tapped(object sender, TappedRoutedEventArgs e)
        {
            // Works for any element whose DataContext is a TrackItem. PlayMusic then resolves that
            // item against AllTracks or HorizontalItems.
            var item = (sender as FrameworkElement)?.DataContext as TrackItem;
            if (item != null)
            {
                PlayMusic(item);
            }
        }

        private async void PlayTrack(int index)
        {
            // Out-of-range indexes are ignored, including -1 when a repeat is requested with
            // nothing chosen.
            if (index < 0 || index >= AllTracks.Count) return;

            // The method is async only for the error dialog. Everything in the try runs before the
            // first await, so currentTrackIndex and the UI are already updated when the call
            // returns to ControlBar_Tapped.
            try
            {
                // Show loading indicator
                LoadingIndicator.Visibility = Visibility.Visible;

                // Update UI elements
                currentTrackIndex = index;
                var track = AllTracks[index];
                UpdateControlBar(track);

                // Set current track indicator
                UpdateCurrentTrackIndicators();

                // Play media
                _mediaPlayer.Source = MediaSource.CreateFromUri(new Uri(track.AudioPath));
                // A URI that fails to parse throws into the catch. Load failures happen after this
                // call returns and do not reach the catch.
                _mediaPlayer.Play();

                // Update system media controls
                UpdateSystemMediaInfo(track);

                // Update UI
                UpdatePlayButtonIcon(true);
                OnPropertyChanged(nameof(IsTrackPlaying));

                // Start progress timer
                progressTimer?.Start();
                // Both timers start here whether or not the full-screen view is open.
                fullScreenProgressTimer?.Start();

                // An open full-screen view follows a system Next or Previous as well.
                if (FullScreenPlayer.Visibility == Visibility.Visible)
                {
                    OpenFullScreenPlayer();
                }
            }
            catch (Exception ex)
            {
                LoadingIndicator.Visibility = Visibility.Collapsed;

                // The dialog is awaited on the UI thread that this method runs on.
                var dialog = new MessageDialog($"Error playing track: {ex.Message}", "Playback Error");
                await dialog.ShowAsync();
            }
        }

        private void ControlBarPlayButton_Click(object sender, RoutedEventArgs e)
        {
            // The choice follows the player's live state rather than isPlaying. The icon is set at
            // once, and the state-change handler sets it again when the player reports.
            if (_mediaPlayer.PlaybackSession.PlaybackState == MediaPlaybackState.Playing)
            {
                _mediaPlayer.Pause();
                UpdatePlayButtonIcon(false);
            }
            else
            {
                _mediaPlayer.Play();
                UpdatePlayButtonIcon(true);
            }
        }

        private T FindChild<T>(DependencyObject parent, string childName) where T : DependencyObject
        {
            if (parent == null) return null;

            T foundChild = null;

            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);

                T typedChild = child as T;

                // Only non-T children are searched further down. A T child whose Name differs is
                // skipped along with its subtree, and the loop moves to the next sibling. A null
                // or empty childName accepts the first T found.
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

            // Returns null when nothing matches. The search is depth-first, in child order.
            return foundChild;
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

        private void MenuLibrary_Click(object sender, RoutedEventArgs e)
        {
            this.Frame.Navigate(typeof(AllTracksPage));
            System.Diagnostics.Debug.WriteLine("Library menu clicked");
        }

        private async void MenuLikedSongs_Click(object sender, RoutedEventArgs e)
        {
            // The menu is closed before the dialog appears, so it isn't left open behind it.
            CloseMenu();
            var dialog = new MessageDialog("Feature will be avaliable in BETA2!", "Oops!");
            await dialog.ShowAsync();
            System.Diagnostics.Debug.WriteLine("Liked Songs menu clicked");
        }

        private void About_Click(object sender, RoutedEventArgs e)
        {
            this.CloseMenu();
            this.Frame.Navigate(typeof(About));
        }

        private async void MenuSettings_Click(object sender, RoutedEventArgs e)
        {
            CloseMenu();
            var dialog = new MessageDialog("Feature will be avaliable in BETA2!", "Oops!");
            await dialog.ShowAsync();
            System.Diagnostics.Debug.WriteLine("Settings menu clicked");
        }

        private void ToggleMenu()
        {
            // isMenuOpen, not MenuPanel.Visibility, decides the direction. OpenMenu and CloseMenu
            // set the flag and the visibility together.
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
            // X back at 0 puts the panel at its laid-out position; CloseMenu shifts it to 280
            // again.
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

        private void UpdateCurrentTrackIndicators()
        {
            // Clear all current track flags
            foreach (var track in AllTracks)
            {
                // Every flag in both lists is cleared first, so afterwards at most one item in
                // each list is marked.
                track.IsCurrentTrack = false;
            }

            foreach (var track in HorizontalItems)
            {
                track.IsCurrentTrack = false;
            }

            // Set current track flag
            if (currentTrackIndex >= 0 && currentTrackIndex < AllTracks.Count)
            {
                AllTracks[currentTrackIndex].IsCurrentTrack = true;
            }

            // Also update in HorizontalItems if that's where the track is
            var currentTrack = currentTrackIndex >= 0 && currentTrackIndex < AllTracks.Count
                ? AllTracks[currentTrackIndex]
                : null;

            if (currentTrack != null)
            {
                // HorizontalItems holds separate objects, so the match is by Title. If titles were
                // duplicated, only the first match would be flagged.
                var item = HorizontalItems?.FirstOrDefault(t => t.Title == currentTrack.Title);
                if (item != null)
                {
                    item.IsCurrentTrack = true;
                }
            }
        }

        private void MediaPlayer_MediaOpened(object sender, RoutedEventArgs e)
        {
            // Hide loading indicator
            _ = Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
            {
                LoadingIndicator.Visibility = Visibility.Collapsed;
            });
        }

        private void ProgressTimer_Tick(object sender, object e)
        {
        }

        private void UpdatePlayButtonIcon(bool isPlaying)
        {
            // Takes the first SymbolIcon found anywhere under the button. Any other SymbolIcon
            // placed before the play icon would be changed instead.
            var symbolIcon = FindChild<SymbolIcon>(ControlBarPlayButton);
            if (symbolIcon != null)
            {
                // The parameter shadows the isPlaying field. Callers pass the state to show, which
                // can differ from the field at that moment.
                symbolIcon.Symbol = isPlaying ? Symbol.Pause : Symbol.Play;
            }
        }

        // Find the first descendant of type T
        private T FindChild<T>(DependencyObject parent) where T : DependencyObject
        {
            // Depth-first: a child's whole subtree is searched before its next sibling, so the
            // result is the first T in that order, or null.
            if (parent == null) return null;

            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);

                // If the child is of type T, return it
                if (child is T typedChild)
                    return typedChild;

                // Recursively search children
                var foundChild = FindChild<T>(child);
                if (foundChild != null)
                    return foundChild;
            }
            return null;
        }

        private void UpdateControlBar(TrackItem track)
        {
            ControlBarTitle.Text = track.Title;
            // Unlike PlayMusic, a null Artist is shown as empty rather than as "Unknown Artist".
            ControlBarArtist.Text = track.Artist;

            // Update album art and blurred background if available
            if (!string.IsNullOrEmpty(track.AlbumCoverPath))
            {
                // A path that cannot be parsed falls back to the packaged default image, and so
                // does an empty path.
                try
                {
                    ControlBarCover.Source = new BitmapImage(new Uri(track.AlbumCoverPath));
                    BlurredCoverSource.UriSource = new Uri(track.AlbumCoverPath);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine($"Error loading cover art: {ex.Message}");
                    // Use default images if album cover fails to load
                    SetDefaultControlBarImages();
                }
            }
            else
            {
                SetDefaultControlBarImages();
            }

            // Update play/pause button icon
            UpdatePlayButtonIcon(isPlaying);
        }

        private void SetDefaultControlBarImages()
        {
            // The small cover and the blurred background both use the same packaged image.
            ControlBarCover.Source = new BitmapImage(new Uri("ms-appx:///Assets/DefaultAlbum.png"));
            BlurredCoverSource.UriSource = new Uri("ms-appx:///Assets/DefaultAlbum.png");
        }

        private void MediaPlayer_MediaEnded(object sender, RoutedEventArgs e)
        {
            // The returned operation is discarded, not awaited, so the handler returns
            // while the UI work is still queued.
            _ = Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
            {
                // With repeat set, the same index plays again. Otherwise the next index wraps just
                // as the system Next button does.
                if (isRepeating)
                {
                    PlayTrack(currentTrackIndex);
                }
                else
                {
                    if (AllTracks.Count > 0)
                    {
                        int nextIndex = (currentTrackIndex + 1) % AllTracks.Count;
                        PlayTrack(nextIndex);
                    }
                    else
                    {
                        // This branch runs only when AllTracks is empty. The icon resets and
                        // IsTrackPlaying is announced again, while currentTrackIndex itself is
                        // left unchanged.
                        isPlaying = false;
                        UpdatePlayButtonIcon(false);
                        OnPropertyChanged(nameof(IsTrackPlaying));
                    }
                }
            });
        }

        private void MediaPlayer_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            // The lambda is async so that it can await the dialog. It reads e.ErrorMessage when
            // the queued work runs, after this handler has returned.
            _ = Dispatcher.RunAsync(CoreDispatcherPriority.Normal, async () =>
            {
                LoadingIndicator.Visibility = Visibility.Collapsed;
                isPlaying = false;
                UpdatePlayButtonIcon(false);

                var dialog = new MessageDialog($"Failed to play track: {e.ErrorMessage}", "Playback Error");
                await dialog.ShowAsync();
            });
        }

        private void FullScreenPlayButton_Click(object sender, RoutedEventArgs e)
        {
            // Play is allowed only once a track has been chosen. The control-bar icon follows
            // through the player's state-change handler rather than being set here.
            if (_mediaPlayer.PlaybackSession.PlaybackState == MediaPlaybackState.Playing)
            {
                _mediaPlayer.Pause();
            }
            else if (currentTrackIndex >= 0)
            {
                _mediaPlayer.Play();
            }
        }

        private void CloseFullScreenPlayer_Click(object sender, RoutedEventArgs e)
        {
            CloseFullScreenPlayer();
        }

        private void CloseFullScreenPlayer()
        {
            FullScreenPlayer.Visibility = Visibility.Collapsed;
            // Stopping the timer leaves the slider at its last value. OpenFullScreenPlayer starts
            // it again if a track is playing.
            fullScreenProgressTimer?.Stop();
        }

        // Required for INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // Raised on the calling thread. Each caller here runs on the UI thread, directly or
            // inside a Dispatcher callback.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void MenuLogout_Click(object sender, RoutedEventArgs e)
        {
            // LoginPage.Logout runs before the frame navigates to a new LoginPage.
            LoginPage.Logout();
            Frame.Navigate(typeof(LoginPage));
        }
    }
}
