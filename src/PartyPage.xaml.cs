/*
 * Plays a fixed party playlist through the app-wide shared MediaPlayer and mirrors its state in
 * four places: a control bar, a full-screen overlay, a slide-in menu and the system media
 * transport controls. The constructor takes the shared player, subscribes to its opened, ended and
 * state events, creates the progress timer, registers for system media buttons and fills the list.
 * Every way of starting a track goes through PlayMusic, which sets currentTrackIndex, updates the
 * visuals and hands the track to AppMediaPlayer. Player events then come back through the
 * dispatcher to update icons, the timer and the system display. currentTrackIndex is -1 until
 * something plays, and next/previous wrapping, the play buttons and the full-screen sync all read
 * it. OnNavigatingFrom takes off every handler that the constructor and OnNavigatedTo attach.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Windows.Foundation;
using Windows.Storage.Streams;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Newtonsoft.Json;
using Windows.Storage;
using System.Net.Http.Headers;
using Windows.Media.Playback;
using MusicApp;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml.Navigation;
using Windows.UI.Xaml.Input;
using Windows.Graphics.DirectX;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Core;
using Windows.Media.Core;
using Windows.Media;
using Windows.Foundation.Collections;
using System.Diagnostics;

namespace MusicApp
{
    public sealed partial class PartyPage : Page
    {
        /// <summary>
        /// Assigned in LoadPartyTracks; it is both the list's ItemsSource and the index space that
        /// currentTrackIndex points into.
        /// </summary>
        public ObservableCollection<TrackItem> PartyTracks { get; set; }
        /// <summary>
        /// True once a track has been chosen, even when playback is paused, because it reads
        /// currentTrackIndex and not isPlaying.
        /// </summary>
        public bool IsTrackPlaying => currentTrackIndex >= 0;

        /// <summary>
        /// Started on MediaOpened and when the overlay opens; stopped when the overlay closes, when
        /// the list is empty at track end, and when the page is left.
        /// </summary>
        private DispatcherTimer progressTimer;
        /// <summary>
        /// -1 means no track chosen; PlayMusic sets it from PartyTracks.IndexOf, and the wrap
        /// arithmetic in next/previous depends on that starting value.
        /// </summary>
        private int currentTrackIndex = -1;
        /// <summary>
        /// A UI-side mirror of playback, written by the state-change handler and the system
        /// buttons; OpenFullScreenPlayer reads it to pick the overlay icon without querying the
        /// player.
        /// </summary>
        private bool isPlaying = false;
        private MediaPlayer _mediaPlayer;
        // Kept so that OnNavigatingFrom can take this page's handlers off the shared player.
        private TypedEventHandler<MediaPlayer, object> _mediaOpenedHandler, _mediaEndedHandler, _stateChangedHandler;
        /// <summary>
        /// Read only by ToggleMenu; OpenMenu and CloseMenu keep it in step with MenuPanel's
        /// visibility.
        /// </summary>
        private bool isMenuOpen = false;

        public PartyPage()
        {
            // Must run before the lines below, because LoadPartyTracks and the handlers touch
            // named XAML elements such as PartyTracksControl.
            this.InitializeComponent();
            // The player is taken before SetupMediaPlayerEvents, since that method subscribes on
            // _mediaPlayer and would fail on null.
            _mediaPlayer = AppMediaPlayer.Player;
            SetupMediaPlayerEvents();
            InitializeProgressTimer();
            InitializeSystemMedia();
            LoadPartyTracks();
        }

        private void SetupMediaPlayerEvents()
        {
            // The player comes from AppMediaPlayer.Player, so these handlers also fire for media
            // started elsewhere; each new PartyPage subscribes again, and OnNavigatingFrom takes
            // the handlers off when it is left, so only the shown page reacts.
            _mediaPlayer.MediaOpened += _mediaOpenedHandler = async (s, e) =>
            {
                // MediaPlayer events can be raised off the UI thread, so each handler marshals
                // onto the dispatcher before touching controls.
                await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
                {
                    LoadingIndicator.Visibility = Visibility.Collapsed;
                    isPlaying = true;
                    UpdatePlayButtonIcon(true);
                    // Starting the timer here makes progress update whenever media is open, even
                    // while the overlay is closed.
                    progressTimer?.Start();
                    
                    // När media har laddats, uppdatera systemkontroller
                    if (currentTrackIndex >= 0 && currentTrackIndex < PartyTracks.Count)
                    {
                        // The bounds check covers media opened elsewhere before this page chose a
                        // track, when the index is still -1.
                        var track = PartyTracks[currentTrackIndex];
                        UpdateSystemMediaInfo(track);
                    }
                });
            };

            _mediaPlayer.MediaEnded += _mediaEndedHandler = async (s, e) =>
            {
                await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
                {
                    // With one track, (0 + 1) % 1 = 0, so the single track repeats when it ends.
                    PlayNextTrack();
                    UpdateFullScreenPlayer();
                });
            };

            _mediaPlayer.CurrentStateChanged += _stateChangedHandler = async (s, e) =>
            {
                await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
                {
                    // Any state other than Playing, such as Buffering or Opening, counts as not
                    // playing, so buffering shows the Play icon and the system status Paused.
                    isPlaying = _mediaPlayer.PlaybackSession.PlaybackState == MediaPlaybackState.Playing;
                    UpdatePlayButtonIcon(isPlaying);
                    
                    // Uppdatera systemkontroller när uppspelningsstatus ändras
                    MediaPlaybackStatus status = isPlaying ? 
                        MediaPlaybackStatus.Playing : MediaPlaybackStatus.Paused;
                    UpdateSystemPlaybackStatus(status);
                });
            };
        }

        private void PlayMusic(TrackItem trackItem)
        {
            // If the item is not in the list, the index becomes -1 and the method returns, so a
            // previously current index is lost.
            currentTrackIndex = PartyTracks.IndexOf(trackItem);
            if (currentTrackIndex == -1) return;

            // Update control bar
            ControlBarTitle.Text = trackItem.Title;
            // A null artist shows as "Unknown Artist" here, while UpdateSystemMediaInfo passes the
            // null through to the system display.
            ControlBarArtist.Text = trackItem.Artist ?? "Unknown Artist";
            try
            {
                // new Uri throws on a null or non-absolute path; the catch then swaps both the
                // cover and the blurred background to the bundled default image.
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
                // The indicator is shown before the hand-off; MediaOpened hides it on success and
                // the catch below hides it if this block throws.
                LoadingIndicator.Visibility = Visibility.Visible;
                
                // Använd gemensam AppMediaPlayer istället för egen
                AppMediaPlayer.PlayTrack(
                    trackItem.AudioPath,
                    trackItem.Title,
                    trackItem.Artist,
                    trackItem.AlbumCoverPath
                );
                
                // Uppdatera systemkontroller med låtinfo
                UpdateSystemMediaInfo(trackItem);
            }
            catch (Exception ex)
            {
                // Exceptions from PlayTrack or UpdateSystemMediaInfo are only logged;
                // currentTrackIndex and the control bar still show the chosen track.
                LoadingIndicator.Visibility = Visibility.Collapsed;
                Debug.WriteLine($"Error: {ex.Message}");
            }
        }

        private void PlayNextTrack()
        {
            if (PartyTracks.Count > 0)
            {
                // Wraps forward: with 3 tracks, index 2 gives (2 + 1) % 3 = 0, and index -1 gives
                // 0, so Next with nothing chosen starts at the first track.
                int nextIndex = (currentTrackIndex + 1) % PartyTracks.Count;
                PlayMusic(PartyTracks[nextIndex]);
            }
            else
            {
                // No tracks left to play
                isPlaying = false;
                // Reached only when the list is empty; playback state and the control bar are
                // reset to the empty look.
                UpdatePlayButtonIcon(false);
                progressTimer?.Stop();
                
                // Show empty state
                ControlBarTitle.Text = "No track selected";
                ControlBarArtist.Text = "Tap a track to play";
                ControlBarCover.Source = new BitmapImage(new Uri("ms-appx:///Assets/DefaultAlbum.png"));
                BlurredCoverSource.UriSource = new Uri("ms-appx:///Assets/DefaultAlbum.png");
            }
        }

        private void PlayPreviousTrack()
        {
            if (PartyTracks.Count > 0)
            {
                // Count is added before the modulo so the result is never negative: with 3 tracks,
                // index 0 gives (0 - 1 + 3) % 3 = 2. With nothing chosen (-1), 3 tracks give 1,
                // and a single track gives (-2 + 1) % 1 = 0.
                int previousIndex = (currentTrackIndex - 1 + PartyTracks.Count) % PartyTracks.Count;
                PlayMusic(PartyTracks[previousIndex]);
            }
        }

        /// <summary>
        /// Turns on all five system buttons, hooks ButtonPressed and sets the status to Stopped
        /// until a track opens; OnNavigatingFrom takes the handler off again.
        /// </summary>
        private void InitializeSystemMedia()
        {
            // Hämta systemkontroller för media
            var systemMediaControls = SystemMediaTransportControls.GetForCurrentView();

            // Aktivera alla kontroller vi vill ha
            systemMediaControls.IsPlayEnabled = true;
            // The controls belong to the current view, so they outlive this page; the enabled
            // flags stay set after the page is left.
            systemMediaControls.IsPauseEnabled = true;
            systemMediaControls.IsNextEnabled = true;
            systemMediaControls.IsPreviousEnabled = true;
            systemMediaControls.IsStopEnabled = true;

            // Registrera för knapptryckningar
            systemMediaControls.ButtonPressed += SystemMediaControls_ButtonPressed;

            // Sätt initial status till stoppad
            systemMediaControls.PlaybackStatus = MediaPlaybackStatus.Stopped;

            Debug.WriteLine("System media controls initialized");
        }

        private async void SystemMediaControls_ButtonPressed(SystemMediaTransportControls sender,
                                            SystemMediaTransportControlsButtonPressedEventArgs args)
        {
            // The system raises ButtonPressed off the UI thread, so the whole switch runs on the
            // dispatcher.
            await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
            {
                Debug.WriteLine($"System media button pressed: {args.Button}");

                switch (args.Button)
                {
                    case SystemMediaTransportControlsButton.Play:
                        // Play is ignored when audio is already playing or no track has been
                        // chosen, since there would be nothing to resume.
                        if (_mediaPlayer.PlaybackSession.PlaybackState != MediaPlaybackState.Playing && currentTrackIndex >= 0)
                        {
                            _mediaPlayer.Play();
                            isPlaying = true;
                            UpdatePlayButtonIcon(true);
                            UpdateSystemPlaybackStatus(MediaPlaybackStatus.Playing);
                        }
                        break;

                    case SystemMediaTransportControlsButton.Pause:
                        // Pause acts only while actually playing, so a press during buffering
                        // changes nothing.
                        if (_mediaPlayer.PlaybackSession.PlaybackState == MediaPlaybackState.Playing)
                        {
                            _mediaPlayer.Pause();
                            isPlaying = false;
                            UpdatePlayButtonIcon(false);
                            UpdateSystemPlaybackStatus(MediaPlaybackStatus.Paused);
                        }
                        break;

                    case SystemMediaTransportControlsButton.Next:
                        // The Count guard means an empty list does nothing here, rather than
                        // reaching PlayNextTrack's empty-state reset.
                        if (PartyTracks.Count > 0)
                        {
                            PlayNextTrack();
                            UpdateFullScreenPlayer();
                        }
                        break;

                    case SystemMediaTransportControlsButton.Previous:
                        if (PartyTracks.Count > 0)
                        {
                            PlayPreviousTrack();
                            UpdateFullScreenPlayer();
                        }
                        break;

                    case SystemMediaTransportControlsButton.Stop:
                        // Stop pauses the player rather than closing the media, so the position is
                        // kept while the system shows Stopped.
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
            // Looked up on each call instead of cached; every caller reaches this on the UI
            // thread, through the dispatcher or a UI event.
            var systemMediaControls = SystemMediaTransportControls.GetForCurrentView();
            systemMediaControls.PlaybackStatus = status;
        }

        private void UpdateSystemMediaInfo(TrackItem track)
        {
            // Sets type, title, artist and thumbnail, then calls Update, which publishes the
            // changes to the system display.
            var systemMediaControls = SystemMediaTransportControls.GetForCurrentView();

            // Uppdatera mediainfo i systemkontrollerna
            var updater = systemMediaControls.DisplayUpdater;
            updater.Type = MediaPlaybackType.Music;
            updater.MusicProperties.Title = track.Title;
            updater.MusicProperties.Artist = track.Artist;

            // Försök ladda albumomslag för systemet
            try
            {
                // A bad cover path fails in new Uri, which lands in the catch and tries the
                // bundled default image instead.
                updater.Thumbnail = RandomAccessStreamReference.CreateFromUri(new Uri(track.AlbumCoverPath));
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"Error setting thumbnail: {ex.Message}");
                // Använd standardbild som fallback
                try
                {
                    // If even the default fails, the display updates with whatever thumbnail was
                    // there before.
                    updater.Thumbnail = RandomAccessStreamReference.CreateFromUri(new Uri("ms-appx:///Assets/DefaultAlbum.png"));
                }
                catch
                {
                    // Om allt misslyckas, fortsätt utan thumbnail
                }
            }

            // Uppdatera systemkontrollerna
            updater.Update();
        }

        private void InitializeProgressTimer()
        {
            // A DispatcherTimer ticks on the UI thread, so the Tick handler can set the slider and
            // texts directly.
            progressTimer = new DispatcherTimer();
            // Two ticks a second keeps the time labels from lagging more than half a second.
            progressTimer.Interval = TimeSpan.FromMilliseconds(500);
            progressTimer.Tick += ProgressTimer_Tick;
        }

        private void ProgressTimer_Tick(object sender, object e)
        {
            // NaturalDuration is zero until media has opened, so the guard keeps the slider from
            // getting a zero Maximum.
            if (_mediaPlayer.PlaybackSession != null && _mediaPlayer.PlaybackSession.NaturalDuration.TotalSeconds > 0)
            {
                var duration = _mediaPlayer.PlaybackSession.NaturalDuration;
                var position = _mediaPlayer.PlaybackSession.Position;

                // Maximum is set before Value so that the new position is not clamped against an
                // older, shorter duration.
                ProgressSlider.Maximum = duration.TotalSeconds;
                ProgressSlider.Value = position.TotalSeconds;

                // Hours are shown from an hour on, so a 1:05:00 track shows as 1:05:00.
                CurrentTimeText.Text = position.ToString(position.TotalHours >= 1 ? @"h\:mm\:ss" : @"m\:ss");
                // Each label picks its own format, so 45 seconds into a 1:05:00 track reads 0:45
                // of 1:05:00.
                TotalTimeText.Text = duration.ToString(duration.TotalHours >= 1 ? @"h\:mm\:ss" : @"m\:ss");
            }
        }

        private void LoadPartyTracks()
        {
            // The playlist is fixed in code and rebuilt for each page instance, so the list always
            // holds the same tracks.
            PartyTracks = new ObservableCollection<TrackItem>
            {
                new TrackItem
                {
                    Title = "Rainbow in the sky",
                    Artist = "DJ Paul",
                    AlbumCoverPath = "https://i.scdn.co/image/ab67616d0000b2738863bc11d2aa12b54f5aeb36",
                    AudioPath = "https://archive.org/download/happy-hardcore-1-9/Happy%20Hardcore%20%20%281-9%29/Happy%20Hardcore%20Vol%203/Cd%201/Various%20Artists%20-%2002%20DJ%20Paul%20Elstak%20-%20Rainbow%20In%20The%20Sky.mp3"
                }
            };
            // The item template's buttons and grids get their TrackItem from this source, as a Tag
            // or DataContext, for the tap and click handlers.
            PartyTracksControl.ItemsSource = PartyTracks;
        }

        private void OpenFullScreenPlayer()
        {
            // Without a chosen track the overlay still opens, but keeps whatever text and art it
            // held before.
            if (currentTrackIndex >= 0 && currentTrackIndex < PartyTracks.Count)
            {
                var track = PartyTracks[currentTrackIndex];
                // The cover path is parsed here without PlayMusic's fallback, so it must be an
                // absolute URI or this line throws.
                FullScreenAlbumArt.Source = new BitmapImage(new Uri(track.AlbumCoverPath));
                FullScreenTitle.Text = track.Title;
                FullScreenArtist.Text = track.Artist ?? "Unknown Artist";
                FullScreenBlurredSource.UriSource = new Uri(track.AlbumCoverPath);
            }

            // Sync play/pause icon
            var playIcon = FindChild<SymbolIcon>(FullScreenPlayButton, "FullScreenPlayIcon");
            if (playIcon != null)
            {
                playIcon.Symbol = isPlaying ? Symbol.Pause : Symbol.Play;
            }

            FullScreenPlayer.Visibility = Visibility.Visible;
            // The timer is started even when paused, so the overlay shows the current position as
            // soon as it opens.
            progressTimer?.Start();
        }

        private void CloseFullScreenPlayer()
        {
            FullScreenPlayer.Visibility = Visibility.Collapsed;
            // Stopping the timer also stops the slider and time labels until MediaOpened or a new
            // opening starts it again.
            progressTimer?.Stop();
        }

        private void UpdateFullScreenPlayer()
        {
            // Refreshes only while the overlay is visible; when it is hidden, OpenFullScreenPlayer
            // fills it in on the next open.
            if (FullScreenPlayer.Visibility == Visibility.Visible && currentTrackIndex >= 0 && currentTrackIndex < PartyTracks.Count)
            {
                var track = PartyTracks[currentTrackIndex];
                FullScreenAlbumArt.Source = new BitmapImage(new Uri(track.AlbumCoverPath));
                FullScreenTitle.Text = track.Title;
                FullScreenArtist.Text = track.Artist ?? "Unknown Artist";
                FullScreenBlurredSource.UriSource = new Uri(track.AlbumCoverPath);
            }
        }

        #region Event Handlers

        private void PartyTrackPlay_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag carries the TrackItem; any other sender or Tag is ignored.
            var button = sender as Button;
            var track = button?.Tag as TrackItem;
            if (track != null)
            {
                PlayMusic(track);
            }
        }

        private void PartyTrack_Tapped(object sender, TappedRoutedEventArgs e)
        {
            // The tapped Grid's DataContext is the list item, so a tap anywhere on the row plays
            // it.
            var grid = sender as Grid;
            var track = grid?.DataContext as TrackItem;
            if (track != null)
            {
                PlayMusic(track);
            }
        }

        private void ControlBarPlayButton_Click(object sender, RoutedEventArgs e)
        {
            // Toggles on the player's live state rather than on isPlaying; the icon change comes
            // back through CurrentStateChanged.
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
        /// Same toggle as the control bar, so both buttons stay consistent whichever is pressed.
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

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            // No Count guard here, since PlayNextTrack resets the UI itself when the list is
            // empty.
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
            // The guard avoids calling GoBack when the frame has no back stack.
            if (Frame.CanGoBack)
            {
                Frame.GoBack();
            }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            var systemNavigation = SystemNavigationManager.GetForCurrentView();
            // Added on every arrival and removed in OnNavigatingFrom, so the handler is never
            // attached twice.
            systemNavigation.BackRequested += OnBackRequested;

            // Syncs the icons with audio already playing from elsewhere; any other state leaves
            // the icons as they are.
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
            // Handled is set only when the page consumed the press, so otherwise the system's
            // default back behaviour applies.
            if (HandleBackButton())
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Layers close from the top down, so one back press closes the menu, the next closes the
        /// overlay, and only then does the frame go back.
        /// </summary>
        private bool HandleBackButton()
        {
            // Check if menu is open first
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

        private void CloseFullScreenPlayer_Click(object sender, RoutedEventArgs e)
        {
            CloseFullScreenPlayer();
        }
        /// <summary>
        /// The toggle reads isMenuOpen, so it relies on every close path going through CloseMenu.
        /// </summary>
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
            // The overlay is shown with the panel so that a tap outside the menu reaches
            // MenuOverlay_Tapped and closes it.
            MenuPanel.Visibility = Visibility.Visible;
            MenuOverlay.Visibility = Visibility.Visible;
            
            // Remove the transform from closed position
            MenuTransform.X = 0;
            
            isMenuOpen = true;
        }

        private void CloseMenu()
        {
            // The transform is reset as well as collapsed, so OpenMenu can always set X back to 0
            // from a known state.
            MenuTransform.X = 280; // Move off-screen to the right
            
            MenuPanel.Visibility = Visibility.Collapsed;
            MenuOverlay.Visibility = Visibility.Collapsed;
            
            isMenuOpen = false;
        }

        private void ControlBar_Tapped(object sender, TappedRoutedEventArgs e)
        {
            // The overlay opens only once a track has been chosen, so taps on an empty bar do
            // nothing.
            if (currentTrackIndex >= 0 && currentTrackIndex < PartyTracks.Count)
            {
                OpenFullScreenPlayer();
            }
        }

        /// <summary>
        /// Both icons are updated whether or not the overlay is visible, so it opens already in
        /// step.
        /// </summary>
        private void UpdatePlayButtonIcon(bool playing)
        {
            var playIcon = FindChild<SymbolIcon>(ControlBarPlayButton, "PlayPauseIcon");
            if (playIcon != null)
            {
                playIcon.Symbol = playing ? Symbol.Pause : Symbol.Play;
            }

            var fsPlayIcon = FindChild<SymbolIcon>(FullScreenPlayButton, "FullScreenPlayIcon");
            if (fsPlayIcon != null)
            {
                fsPlayIcon.Symbol = playing ? Symbol.Pause : Symbol.Play;
            }
        }

        /// <summary>
        /// Depth-first search that returns the first match. A child of type T with the wrong name
        /// is skipped and not searched inside; with no name, the first T found is returned.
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
                    // Recursion goes only into children that are not T; a match found deeper ends
                    // the loop, and otherwise the search moves on to the next sibling.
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
            CloseMenu();
            // Returns to the previous page on the frame's back stack, which also triggers
            // OnNavigatingFrom's cleanup.
            Frame.GoBack(); // Navigera tillbaka till startsidan
        }

        private void MenuLibrary_Click(object sender, RoutedEventArgs e)
        {
            // Library only closes the menu, and so does Settings below.
            CloseMenu();
        }

        private void MenuSettings_Click(object sender, RoutedEventArgs e)
        {
            CloseMenu();
        }

        #endregion
    }
}
