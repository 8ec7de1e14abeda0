/*
 * Shows a fixed list of tracks and plays them through the app-wide AppMediaPlayer, with a bottom
 * control bar, a full-screen view and a slide-in menu. The constructor takes the shared player,
 * hooks MediaOpened, MediaEnded and CurrentStateChanged, builds a 500 ms progress timer and fills
 * the list. A tap or play button goes to PlayMusic, which records currentTrackIndex, updates the
 * bar and asks AppMediaPlayer.PlayTrack to start. MediaOpened then hides the spinner and starts
 * the timer, and MediaEnded moves to the next index, wrapping to 0. currentTrackIndex, isPlaying
 * and the visibility of FullScreenPlayer and MenuPanel are the state that Back handling and the
 * play buttons read.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using Windows.Media.Playback;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Navigation;
using Windows.Foundation;

namespace MusicApp
{
    public sealed partial class ZALVIROSpecialsPage : Page
    {
        /// <summary>
        /// Polls the playback session every 500 ms to move the full-screen slider and time texts;
        /// MediaOpened and OpenFullScreenPlayer start it, while CloseFullScreenPlayer, MediaEnded's
        /// empty-list branch and OnNavigatingFrom stop it.
        /// </summary>
        private DispatcherTimer progressTimer;
        /// <summary>
        /// Taken from AppMediaPlayer.Player in the constructor; the play buttons and the progress
        /// timer read and drive it directly, while starting a track goes through
        /// AppMediaPlayer.PlayTrack.
        /// </summary>
        private MediaPlayer _mediaPlayer;
        // Kept so that OnNavigatingFrom can take this page's handlers off the shared player.
        private TypedEventHandler<MediaPlayer, object> _mediaOpenedHandler, _mediaEndedHandler, _stateChangedHandler;
        /// <summary>
        /// Index into ZALVIROTracks of the track last passed to PlayMusic; -1 means nothing has been
        /// chosen yet, and the play buttons and control bar tap check for this.
        /// </summary>
        private int currentTrackIndex = -1;
        /// <summary>
        /// Mirrors whether the session is in the Playing state; MediaOpened, CurrentStateChanged
        /// and OnNavigatedTo set it, and OpenFullScreenPlayer reads it to pick the full-screen
        /// icon.
        /// </summary>
        private bool isPlaying = false;
        /// <summary>
        /// ToggleMenu reads this flag, while HandleBackButton checks MenuPanel.Visibility instead;
        /// OpenMenu and CloseMenu set both together so the two agree.
        /// </summary>
        private bool isMenuOpen = false;

        /// <summary>
        /// Built in LoadZALVIROTracks; its order sets each track's currentTrackIndex and the order
        /// in which MediaEnded moves through the list.
        /// </summary>
        public ObservableCollection<TrackItem> ZALVIROTracks { get; set; }

        /// <summary>
        /// Becomes true once PlayMusic has found a track and stays true after playback pauses or
        /// ends; only a PlayMusic call with a track not in the list sets the index back to -1.
        /// </summary>
        public bool IsTrackPlaying => currentTrackIndex >= 0;

        public ZALVIROSpecialsPage()
        {
            this.InitializeComponent();

            // Initialize the shared media player
            _mediaPlayer = AppMediaPlayer.Player;
            // The player is shared and may already be playing when this page is built, so its
            // events can reach these handlers while currentTrackIndex is still -1.
            SetupMediaPlayerEvents();

            InitializeProgressTimer();
            // Also sets ItemsSource on ZALVIROTracksControl, so it must follow
            // InitializeComponent, which creates that control.
            LoadZALVIROTracks();
        }

        private void SetupMediaPlayerEvents()
        {
            // MediaPlayer raises its events off the UI thread, so each handler posts its work
            // through Dispatcher.RunAsync before touching controls or fields.
            _mediaPlayer.MediaOpened += _mediaOpenedHandler = async (s, e) =>
            {
                await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
                {
                    LoadingIndicator.Visibility = Visibility.Collapsed;
                    isPlaying = true;
                    UpdatePlayButtonIcon(true);
                    // Starts the timer even with the full-screen view closed; ticks then update
                    // the hidden slider and texts.
                    progressTimer?.Start();
                });
            };

            _mediaPlayer.MediaEnded += _mediaEndedHandler = async (s, e) =>
            {
                await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
                {
                    // The list is fixed in LoadZALVIROTracks, so this branch only matters if the
                    // collection is emptied; it resets the bar to its XAML defaults.
                    if (ZALVIROTracks.Count > 0)
                    {
                        // Play next track
                        int nextIndex = (currentTrackIndex + 1) % ZALVIROTracks.Count;
                        // Example: with the 17 tracks and currentTrackIndex 16, nextIndex is (16 +
                        // 1) % 17 = 0, so playback loops to the first track, and PlayMusic stores
                        // 0 as the new index.
                        PlayMusic(ZALVIROTracks[nextIndex]);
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
                });
            };

            _mediaPlayer.CurrentStateChanged += _stateChangedHandler = async (s, e) =>
            {
                await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
                {
                    // The state is read from the session rather than the event args, so Opening,
                    // Buffering and Paused all give isPlaying false and the Play icon.
                    isPlaying = _mediaPlayer.PlaybackSession.PlaybackState == MediaPlaybackState.Playing;
                    UpdatePlayButtonIcon(isPlaying);
                });
            };
        }

        private void InitializeProgressTimer()
        {
            progressTimer = new DispatcherTimer();
            // 500 ms keeps the shown position at most about half a second behind playback.
            progressTimer.Interval = TimeSpan.FromMilliseconds(500);
            progressTimer.Tick += ProgressTimer_Tick;
        }

        private void ProgressTimer_Tick(object sender, object e)
        {
            // NaturalDuration is zero until the media has opened, so while loading this guard
            // leaves the slider and texts as they were instead of setting Maximum to 0.
            if (_mediaPlayer.PlaybackSession != null && _mediaPlayer.PlaybackSession.NaturalDuration.TotalSeconds > 0)
            {
                var duration = _mediaPlayer.PlaybackSession.NaturalDuration;
                var position = _mediaPlayer.PlaybackSession.Position;

                // Update full-screen player slider
                ProgressSlider.Maximum = duration.TotalSeconds;
                // Value is set after Maximum so the slider doesn't clamp it against the previous
                // track's shorter duration.
                ProgressSlider.Value = position.TotalSeconds;
                
                // Update time texts
                CurrentTimeText.Text = position.ToString(position.TotalHours >= 1 ? @"h\:mm\:ss" : @"m\:ss");
                // Example: a 245 s position shows as 4:05, while a 3725 s duration reaches one
                // hour and shows as 1:02:05.
                TotalTimeText.Text = duration.ToString(duration.TotalHours >= 1 ? @"h\:mm\:ss" : @"m\:ss");
            }
        }
        
        private void LoadZALVIROTracks()
        {
            // Each AlbumCoverPath must be an absolute URI string, since PlayMusic and
            // OpenFullScreenPlayer pass it to new Uri.
            ZALVIROTracks = new ObservableCollection<TrackItem>
            {
                new TrackItem { Title = "Preserved Vampire Remix", AudioPath = "https://media.example/pvam.mp3", AlbumCoverPath ="https://i.scdn.co/image/ab67616d0000b273e80de678e0ba563669cff84f", Artist="Dimention Movie"},
                new TrackItem { Title = "No Life Queen - DJ Command Remix", AudioPath = "https://media.example/nlq.mp3", AlbumCoverPath = "https://i.scdn.co/image/ab67616d0000b273a969ac528b24a3064f609270", Artist="DJ COMMAND"},     
                new TrackItem { Title = "Still I love you (NC)", AudioPath = "https://media.example/stilliloveyou.mp3", AlbumCoverPath ="https://static.wikia.nocookie.net/school-days/images/d/dc/Cover.jpg/revision/latest?cb=20200511110231",  Artist="JPREMIXI" },
                new TrackItem { Title = "イノセント・ブルー (NC)", AudioPath = "https://media.example/pureblue.mp3", AlbumCoverPath = "https://static.wikia.nocookie.net/school-days/images/d/dc/Cover.jpg/revision/latest?cb=20200511110231", Artist="JP REMIXI"},
                new TrackItem { Title = "紅蓮華 EUROBEAT Remix", AudioPath = "https://media.example/gurenge.mp3", AlbumCoverPath = "https://i1.sndcdn.com/artworks-000587244338-vn5orc-t500x500.jpg", Artist="Turbo"},     
                new TrackItem { Title = "Onegai Muscle Eurobeat Remix", AudioPath = "https://media.example/onegaimuscle.mp3", AlbumCoverPath = "https://i1.sndcdn.com/artworks-000587937692-ya2zt6-t500x500.jpg", Artist="Turbo"},
                new TrackItem { Title = "Get the future - Maiko", AudioPath = "https://media.example/getthefuture.mp3", AlbumCoverPath = "https://i.discogs.com/fFGJBrZI_jyGAdrprDaThtBt0gjecrn2Tgt9RtHiFME/rs:fit/g:sm/q:90/h:400/w:397/czM6Ly9kaXNjb2dz/LWRhdGFiYXNlLWlt/YWdlcy9SLTE0MTUw/MjEzLTE1Njg3NjMw/NDMtNDczMC5qcGVn.jpeg", Artist="Maiko"},
                new TrackItem { Title = "savior of the sky - odyssey", AudioPath = "https://media.example/sots.mp3", AlbumCoverPath = "https://i.scdn.co/image/ab67616d0000b273a26d6981fe9eb597edf6f64c", Artist="Odyseey"},
                new TrackItem { Title = "センヲコエテ - Koshida", AudioPath = "https://media.example/swt.mp3", AlbumCoverPath = "https://i.scdn.co/image/ab67616d00001e02ab93efa710bfff5df4275614", Artist="Koshida"},
                new TrackItem { Title = "夜乃風車 - crazy beats", AudioPath = "https://media.example/fc.mp3", AlbumCoverPath = "https://i.scdn.co/image/ab67616d0000b273a26d6981fe9eb597edf6f64c", Artist="Crazy beats"},
                new TrackItem { Title = "SPEEDY NIGHT - 越田Rute隆人", AudioPath = "https://media.example/sn.mp3", AlbumCoverPath = "https://i.ytimg.com/vi/rEu9sTM9xMQ/maxresdefault.jpg", Artist="越田Rute隆人"},
                new TrackItem { Title = "Lia - All Around", AudioPath = "https://media.example/allaround.mp3", AlbumCoverPath = "https://static.wikia.nocookie.net/eurobeat/images/6/63/EYCA-12185-6_Cover.jpg/revision/latest/scale-to-width/360?cb=20220314234118", Artist="Lia"},
                new TrackItem { Title = "Nutty - Secret Love", AudioPath = "https://media.example/secretlove.mp3", AlbumCoverPath = "https://static.wikia.nocookie.net/eurobeat/images/4/4c/Initial_D_Vocal_Battle_Special_feat_Takahashi_Bros_Red_Suns.jpg/revision/latest?cb=20210515170210", Artist="Nutty"},
                new TrackItem { Title = "IMPACT BLUE - D_remix", AudioPath = "https://media.example/impactblue.mp3", AlbumCoverPath = "https://static.wikia.nocookie.net/eurobeat/images/f/f0/Mako_%26_Sayuki.png/revision/latest?cb=20240913102823", Artist="MAKO&SAYUKI"},
                new TrackItem { Title = "Rage Your Dream - Miku VER.", AudioPath = "https://media.example/RYD.mp3", AlbumCoverPath = "https://i1.sndcdn.com/artworks-000080513631-qri2uk-t500x500.jpg", Artist="Hatsune Miku"},
                new TrackItem { Title = "Feel the fire - Ace Warrior", AudioPath = "https://media.example/feelthefire.mp3", AlbumCoverPath = "https://static.wikia.nocookie.net/eurobeat/images/6/63/EYCA-12185-6_Cover.jpg/revision/latest/scale-to-width/360?cb=20220314234118", Artist="Ace Warrior"},
                new TrackItem { Title = "Eat Me - Desire", AudioPath = "https://media.example/desireeatme.mp3", AlbumCoverPath = "https://static.wikia.nocookie.net/eurobeat/images/6/63/EYCA-12185-6_Cover.jpg/revision/latest/scale-to-width/360?cb=20220314234118", Artist="Desire"}
            };

            // Set in code rather than by binding; this class never replaces the collection
            // afterwards, so any change to it still reaches the control through
            // ObservableCollection notifications.
            ZALVIROTracksControl.ItemsSource = ZALVIROTracks;
        }

        /// <summary>
        /// Starts a track from this page's list; tracks not found in ZALVIROTracks are ignored, and
        /// currentTrackIndex is then -1, so the next MediaEnded starts from index 0.
        /// </summary>
        private void PlayMusic(TrackItem trackItem)
        {
            // Find the index of this track in the collection
            currentTrackIndex = ZALVIROTracks.IndexOf(trackItem);
            // IndexOf uses reference equality here, so only the exact TrackItem instances from
            // ZALVIROTracks are found.
            if (currentTrackIndex == -1) return; // Track not found
            
            // Update control bar with track info
            ControlBarTitle.Text = trackItem.Title;
            // A null artist falls back to a placeholder here and in the full-screen view, while
            // AppMediaPlayer.PlayTrack receives the raw value.
            ControlBarArtist.Text = trackItem.Artist ?? "Unknown Artist";

            // Set album cover image
            try
            {
                // new Uri throws on a null or relative path, sending that case to the catch and
                // the default asset; a valid URI whose image fails to download doesn't throw here,
                // because BitmapImage loads it later.
                ControlBarCover.Source = new BitmapImage(new Uri(trackItem.AlbumCoverPath));
                BlurredCoverSource.UriSource = new Uri(trackItem.AlbumCoverPath);
            }
            catch
            {
                ControlBarCover.Source = new BitmapImage(new Uri("ms-appx:///Assets/DefaultAlbum.png"));
                BlurredCoverSource.UriSource = new Uri("ms-appx:///Assets/DefaultAlbum.png");
            }

            // An exception from PlayTrack only hides the spinner and logs it; the control bar
            // already shows the new title, and currentTrackIndex already points at that track.
            try
            {
                // Show loading indicator
                LoadingIndicator.Visibility = Visibility.Visible;
                
                // Play the track using AppMediaPlayer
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

        private void ZALVIROTrackPlay_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            // Expects the button's Tag to hold the row's TrackItem; any other Tag value does
            // nothing.
            TrackItem trackItem = button?.Tag as TrackItem;

            if (trackItem != null)
            {
                PlayMusic(trackItem);
            }
        }

        private void ZALVIROTrack_Tapped(object sender, TappedRoutedEventArgs e)
        {
            Grid grid = sender as Grid;
            // The row Grid's DataContext is the TrackItem that the list item was generated for, so
            // the same instance from ZALVIROTracks reaches PlayMusic's IndexOf.
            TrackItem trackItem = grid?.DataContext as TrackItem;

            if (trackItem != null)
            {
                PlayMusic(trackItem);
            }
        }

        private void ControlBarPlayButton_Click(object sender, RoutedEventArgs e)
        {
            // Pauses only in the Playing state; in any other state, such as Paused or Buffering,
            // it calls Play, but only after a track has been chosen on this page. The icon then
            // changes through CurrentStateChanged, not here.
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
            if (this.Frame.CanGoBack)
            {
                this.Frame.GoBack();
            }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // Register back button handler
            SystemNavigationManager.GetForCurrentView().BackRequested += OnBackRequested;
            
            // Restore playback state when navigating back
            if (_mediaPlayer.PlaybackSession.PlaybackState == MediaPlaybackState.Playing)
            {
                isPlaying = true;
                UpdatePlayButtonIcon(true);
            }
        }

        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            base.OnNavigatingFrom(e);
            // Removed on leaving, so a system Back on another page doesn't also run this handler.
            SystemNavigationManager.GetForCurrentView().BackRequested -= OnBackRequested;
            // The shared player outlives this page, and a return builds a new page: this one's
            // handlers come off the player, and its timer stops.
            _mediaPlayer.MediaOpened -= _mediaOpenedHandler;
            _mediaPlayer.MediaEnded -= _mediaEndedHandler;
            _mediaPlayer.CurrentStateChanged -= _stateChangedHandler;
            progressTimer?.Stop();
        }

        private void OnBackRequested(object sender, BackRequestedEventArgs e)
        {
            // Handle back button
            if (HandleBackButton())
            {
                // When HandleBackButton returns false, Handled stays false, so the system's
                // default Back behavior applies.
                e.Handled = true;
            }
        }

        /// <summary>
        /// The order sets what one Back press does: it closes the menu if open, otherwise the
        /// full-screen view, and only then leaves the page.
        /// </summary>
        private bool HandleBackButton()
        {
            // First close menu if open
            if (MenuPanel.Visibility == Visibility.Visible)
            {
                CloseMenu();
                return true;
            }

            // Close full screen player if open
            if (FullScreenPlayer.Visibility == Visibility.Visible)
            {
                CloseFullScreenPlayer();
                return true;
            }

            // Then navigate back to the grid page
            if (this.Frame.CanGoBack)
            {
                this.Frame.GoBack();
                return true;
            }

            return false;
        }

        private void CloseFullScreenPlayer()
        {
            FullScreenPlayer.Visibility = Visibility.Collapsed;
            // Closing the view stops the timer even while music plays; OpenFullScreenPlayer starts
            // it again.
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
            // Panel and overlay show together, so a tap outside the menu lands on MenuOverlay and
            // closes it through MenuOverlay_Tapped.
            MenuPanel.Visibility = Visibility.Visible;
            MenuOverlay.Visibility = Visibility.Visible;
            
            // Reset to fully visible
            MenuTransform.X = 0;
            
            isMenuOpen = true;
        }

        private void CloseMenu()
        {
            // Reset to hidden position
            MenuTransform.X = 280;
            // The offset is set outright with no animation, so the menu disappears at once and
            // shows at once when reopened.
            MenuPanel.Visibility = Visibility.Collapsed;
            MenuOverlay.Visibility = Visibility.Collapsed;
            isMenuOpen = false;
        }

        private void ControlBar_Tapped(object sender, TappedRoutedEventArgs e)
        {
            // Only open full screen if a track is currently selected
            if (currentTrackIndex >= 0 && currentTrackIndex < ZALVIROTracks.Count)
            {
                // The upper bound also covers a collection that has shrunk below the stored index.
                OpenFullScreenPlayer();
            }
        }

        private void OpenFullScreenPlayer()
        {
            // Set up the full screen player with current track info
            if (currentTrackIndex >= 0 && currentTrackIndex < ZALVIROTracks.Count)
            {
                var currentTrack = ZALVIROTracks[currentTrackIndex];

                // Set album art, track info and blurred background source
                FullScreenAlbumArt.Source = new BitmapImage(new Uri(currentTrack.AlbumCoverPath));
                FullScreenTitle.Text = currentTrack.Title;
                FullScreenArtist.Text = currentTrack.Artist ?? "Unknown Artist";
                FullScreenBlurredSource.UriSource = new Uri(currentTrack.AlbumCoverPath);
            }

            // Set play button state
            var playIcon = this.FindChild<SymbolIcon>(FullScreenPlayButton, "FullScreenPlayIcon");
            // FindChild walks the button's visual tree, which exists only after its template has
            // been applied; before that it returns null and the icon is left as it is.
            if (playIcon != null)
            {
                playIcon.Symbol = isPlaying ? Symbol.Pause : Symbol.Play;
            }

            // Show the full screen player
            FullScreenPlayer.Visibility = Visibility.Visible;
            // The view becomes visible at once, but the slider and time texts fill only on the
            // timer's first tick, up to 500 ms later.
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

        private void UpdatePlayButtonIcon(bool playing)
        {
            // Looks up both icons by name on each call rather than keeping them in fields, and
            // skips any icon not yet in the visual tree.
            var controlBarIcon = this.FindChild<SymbolIcon>(ControlBarPlayButton, "PlayPauseIcon");
            if (controlBarIcon != null)
            {
                controlBarIcon.Symbol = playing ? Symbol.Pause : Symbol.Play;
            }

            var fullScreenIcon = this.FindChild<SymbolIcon>(FullScreenPlayButton, "FullScreenPlayIcon");
            if (fullScreenIcon != null)
            {
                fullScreenIcon.Symbol = playing ? Symbol.Pause : Symbol.Play;
            }
        }

        /// <summary>
        /// Depth-first search below parent: a child of type T is returned when no name is given or
        /// its Name equals childName, and a child of any other type is searched recursively. A T
        /// whose name doesn't match is passed over without searching its own children.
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
                    // The first match from a subtree ends the loop; a null result moves on to the
                    // next sibling.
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

        private void MenuHome_Click(object sender, RoutedEventArgs e)
        {
            // GoBack raises OnNavigatingFrom, which takes this page's handlers off the player and
            // stops its timer.
            CloseMenu();
            // Navigate back to grid page
            this.Frame.GoBack();
        }

        private void MenuLibrary_Click(object sender, RoutedEventArgs e)
        {
            // Only closes the menu; this handler performs no navigation.
            CloseMenu();
        }

        private void MenuSettings_Click(object sender, RoutedEventArgs e)
        {
            // Like the Library item, this only closes the menu.
            CloseMenu();
        }
    }
}
