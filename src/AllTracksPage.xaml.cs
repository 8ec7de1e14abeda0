/*
 * Shows a fixed list of tracks built in code and plays them through a media player shared with the
 * rest of the app. Tapping a row or its button calls PlayMusic, which records the track's position
 * in the list, fills the bottom control bar and hands the track to AppMediaPlayer.PlayTrack.
 * Player events can arrive off the UI thread, so each handler marshals its work to the UI thread.
 * There the handlers hide the loading indicator, switch the play/pause icons and, when a track
 * ends, start the next one in list order. currentTrackIndex and isPlaying are the state all these
 * paths share, and a 500 ms timer copies position and duration into the slider and time labels.
 * The page also hosts a slide-in menu and a full-screen player overlay, which the system back
 * button closes before it leaves the page.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using Windows.Media.Core;
using Windows.Media.Playback;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Navigation;
using Windows.UI.Xaml.Shapes;

namespace MusicApp
{
    public sealed partial class AllTracksPage : Page
    {
        /// <summary>
        /// Assigned once, at the end of LoadAllTracks, and used as the list control's ItemsSource.
        /// A track's position in this collection is what currentTrackIndex stores and what
        /// MediaEnded steps through.
        /// </summary>
        public ObservableCollection<TrackItem> AllTracks { get; set; }
        /// <summary>
        /// Ticks on the UI thread. It runs only between a Start (MediaOpened or
        /// OpenFullScreenPlayer) and a Stop (closing the overlay, leaving the page, or the end of
        /// an empty list).
        /// </summary>
        private DispatcherTimer progressTimer;
        /// <summary>
        /// The instance from AppMediaPlayer.Player, not one this page creates. Anything attached to
        /// it has to be detached again in OnNavigatingFrom.
        /// </summary>
        private MediaPlayer _mediaPlayer;
        // Kept so that OnNavigatingFrom can take this page's handlers off the shared player.
        private Windows.Foundation.TypedEventHandler<MediaPlayer, object> _mediaOpenedHandler, _mediaEndedHandler, _stateChangedHandler;
        /// <summary>
        /// True as soon as any track has been picked on this page, including while that track is
        /// paused. It follows currentTrackIndex, not the player's playback state.
        /// </summary>
        public bool IsTrackPlaying => currentTrackIndex >= 0;

        /// <summary>
        /// -1 means no track has been picked on this page. The play buttons refuse to resume while
        /// it is -1, and the control bar tap refuses to open the full-screen player.
        /// </summary>
        private int currentTrackIndex = -1;
        /// <summary>
        /// Mirrors the player's state as last seen by the handlers and OnNavigatedTo.
        /// OpenFullScreenPlayer reads it to set its icon without asking the player.
        /// </summary>
        private bool isPlaying = false;
        /// <summary>
        /// Kept in step with the panel only by OpenMenu and CloseMenu, and read by ToggleMenu to
        /// choose between them.
        /// </summary>
        private bool isMenuOpen = false;

        public AllTracksPage()
        {
            // Must run first, because every later step touches named XAML elements such as the
            // progress controls and AllTracksControl.
            InitializeComponent();

            // The page borrows the shared player rather than owning it, so playback can outlive
            // the page.
            _mediaPlayer = AppMediaPlayer.Player;
            // The handler bodies are queued to the dispatcher, and this constructor runs on the UI
            // thread. Any queued body therefore runs only after construction ends, by which time
            // the timer and AllTracks exist.
            SetupMediaPlayerEvents();
            InitializeProgressTimer();
            // Runs last. It fills AllTracks, which the MediaEnded handler and the range checks
            // read.
            LoadAllTracks();
        }

        private void SetupMediaPlayerEvents()
        {
            // The assignment inside += stores the exact delegate instance that gets subscribed.
            // That stored instance is what lets OnNavigatingFrom remove this lambda with -=.
            _mediaPlayer.MediaOpened += _mediaOpenedHandler = async (s, e) =>
            {
                // MediaPlayer events can be raised on a background thread, and XAML elements may
                // be touched only from the UI thread. Each handler therefore does all its work
                // inside RunAsync.
                await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
                {
                    // Shown by PlayMusic just before it calls PlayTrack; once the media has
                    // opened, the indicator is no longer needed.
                    LoadingIndicator.Visibility = Visibility.Collapsed;
                    isPlaying = true;
                    UpdatePlayButtonIcon(true);
                    // Starts the slider and time updates for the new track even when the
                    // full-screen overlay is closed.
                    progressTimer?.Start();
                });
            };

            _mediaPlayer.MediaEnded += _mediaEndedHandler = async (s, e) =>
            {
                await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
                {
                    // Advances in list order and wraps around. With 3 tracks and index 2 the next
                    // index is (2 + 1) % 3 = 0. With index -1, because nothing was picked here, it
                    // is 0, the first track.
                    if (AllTracks.Count > 0)
                    {
                        int nextIndex = (currentTrackIndex + 1) % AllTracks.Count;
                        // PlayMusic looks the track up again and sets currentTrackIndex itself, so
                        // the index stays in step with what is playing.
                        PlayMusic(AllTracks[nextIndex]);
                    }
                    else
                    {
                        // Reached only when the list is empty. In that case the control bar is
                        // reset to its placeholder text and default cover, and the timer stops.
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
                    // The state is read when the queued body runs, not when the event fired. Any
                    // state other than Playing, such as Paused, Buffering or Opening, counts as
                    // not playing.
                    isPlaying = _mediaPlayer.PlaybackSession.PlaybackState == MediaPlaybackState.Playing;
                    UpdatePlayButtonIcon(isPlaying);
                });
            };
        }

        /// <summary>
        /// Only creates and wires the timer; nothing starts it here.
        /// </summary>
        private void InitializeProgressTimer()
        {
            progressTimer = new DispatcherTimer();
            // Two updates per second, so the seconds shown lag the real position by at most half a
            // second.
            progressTimer.Interval = TimeSpan.FromMilliseconds(500);
            progressTimer.Tick += ProgressTimer_Tick;
        }

        private void ProgressTimer_Tick(object sender, object e)
        {
            // NaturalDuration stays zero until the media reports a length, for example while a
            // stream is still opening. Skipping those ticks keeps the slider from getting a
            // Maximum of 0.
            if (_mediaPlayer.PlaybackSession != null && _mediaPlayer.PlaybackSession.NaturalDuration.TotalSeconds > 0)
            {
                TimeSpan duration = _mediaPlayer.PlaybackSession.NaturalDuration;
                TimeSpan position = _mediaPlayer.PlaybackSession.Position;

                // Maximum is set before Value because the slider clamps Value to Maximum. If the
                // player moves from a 60 s track to a 200 s one at 90 s, setting Value first would
                // store 60. Setting Maximum first lets the 90 s survive.
                ProgressSlider.Maximum = duration.TotalSeconds;
                ProgressSlider.Value = position.TotalSeconds;

                // Below an hour the format shows minutes and zero-padded seconds: 75 seconds reads
                // "1:15" and 5 seconds "0:05". From an hour on the hours come first, as in "1:05:30".
                CurrentTimeText.Text = position.ToString(position.TotalHours >= 1 ? @"h\:mm\:ss" : @"m\:ss");
                // Each label picks its format on its own. A position of 59:59 in a 1:02:10 track
                // therefore shows minutes only next to an hour-style total.
                TotalTimeText.Text = duration.ToString(duration.TotalHours >= 1 ? @"h\:mm\:ss" : @"m\:ss");
            }
        }

        /// <summary>
        /// Builds the whole catalogue in memory, then publishes it in one step at the end, so the
        /// list control gets the finished collection.
        /// </summary>
        private void LoadAllTracks()
        {
            ObservableCollection<TrackItem> tracks = new ObservableCollection<TrackItem>();

            // Add order is playback order. MediaEnded moves to the next entry in this sequence,
            // and the last entry leads back to this one.
            tracks.Add(new TrackItem
            {
                Title = "Professional Griefers",
                AudioPath = "https://cs1.mp3.pm/download/2176025/R3BFMEFueGhBZmZiS25taDRCRVZiUnlOcmhYR2FCTmMzVXRlb3o0YmFCdkNpZXEzd2kxYW5OQmtJcjVuUGdBU0V5bjRNVVorTFRyMUcxc21XMXdXV2xZN3FSUlNvcE0rRjg0R3NYTklXZ3JCN1pEaXA0OHpvMklTdzNlRUpRTWU/Deadmau5_ft._Gerard_Way_-_Professional_Griefers_(mp3.pm).mp3",
                AlbumCoverPath = "https://i1.sndcdn.com/artworks-000036361724-ugfe9i-t500x500.jpg",
                Artist = "deadmau5"
            });

            tracks.Add(new TrackItem
            {
                Title = "RETALIATION",
                AudioPath = "https://media-host.example/retaliation.mp3",
                AlbumCoverPath = "https://media-host.example/retaliation.png",
                Artist = "fatestchan"
            });

            tracks.Add(new TrackItem
            {
                Title = "CATATONIC",
                AudioPath = "https://ia601701.us.archive.org/11/items/stilliloveyou/CATATONIC%20-%20fatestchan.mp3",
                AlbumCoverPath = "https://media-host.example/catatonic.png",
                Artist = "fatestchan"
            });

            tracks.Add(new TrackItem
            {
                Title = "ROCKIN' Hardcore",
                AudioPath = "https://ia804506.us.archive.org/1/items/initial-d-5th-stage-soundtrack-rockin-hardcore-reupload_202107/Initial%20D%205th%20Stage%20Soundtrack%20-%20Rockin%27%20Hardcore%20%28REUPLOAD%29.mp3",
                AlbumCoverPath = "https://encrypted-tbn0.gstatic.com/images?q=tbn:ANd9GcS8fjVPlx5KHzSi_In-ZukTItxFWCXGI5VPbQ&s",
                Artist = "Fastway"
            });

            tracks.Add(new TrackItem
            {
                Title = "PROJECT III Remix",
                AudioPath = "https://ia600906.us.archive.org/29/items/penseesdeauville/Initial%20D%205th%20Stage%20Sound%20File%20-%20Project%20D%20III.mp3",
                AlbumCoverPath = "https://i.scdn.co/image/ab67616d0000b273f0d6546794cb5d0b5d41588b",
                Artist = "ARYHM Remix"
            });

            tracks.Add(new TrackItem
            {
                Title = "Galla - Miracle Rose",
                AudioPath = "https://media-host.example/miraclerose.mp3",
                AlbumCoverPath = "https://static.zerochan.net/Initial.D.full.1184790.jpg",
                Artist = "Galla, いさみんチャンネル"
            });

            tracks.Add(new TrackItem
            {
                Title = "Precious Heart - SSG",
                AudioPath = "https://media-host.example/preciousheart.mp3",
                AlbumCoverPath = "https://blogger.googleusercontent.com/img/b/R29vZ2xl/AVvXsEg6Apzv91t3j7f9FqJdrAnzXxAocDgI8E4IuWnpyPSBO7k5q837Ov2GWHxBTrhoLjU_Skp-xFGEyky2yuwNMsA_7Ht2GxjSZVg4O5D_Kp6d91LvVB_eQOn21LbnkGnJsA-5kftYf1D1uatc/w1200-h630-p-k-no-nu/street_fighter_ex3_cover.jpg",
                Artist = "Capcom, SSG"

            });

            tracks.Add(new TrackItem
            {
                Title = "DeLeo - Save Another day for me",
                AudioPath = "https://media-host.example/saveanotherdayforme.mp3",
                AlbumCoverPath = "https://i.discogs.com/fFGJBrZI_jyGAdrprDaThtBt0gjecrn2Tgt9RtHiFME/rs:fit/g:sm/q:90/h:400/w:397/czM6Ly9kaXNjb2dz/LWRhdGFiYXNlLWlt/YWdlcy9SLTE0MTUw/MjEzLTE1Njg3NjMw/NDMtNDczMC5qcGVn.jpeg",
                Artist = "Deleo"

            });

            tracks.Add(new TrackItem
            {
                Title = "Still I love you (NC)",
                AudioPath = "https://media-host.example/stilliloveyou.mp3",
                AlbumCoverPath = "https://static.wikia.nocookie.net/school-days/images/d/dc/Cover.jpg/revision/latest?cb=20200511110231",
                Artist = "JPREMIXI"

            });

            tracks.Add(new TrackItem
            {
                Title = "イノセント・ブルー (NC)",
                AudioPath = "https://media-host.example/pureblue.mp3",
                AlbumCoverPath = "https://static.wikia.nocookie.net/school-days/images/d/dc/Cover.jpg/revision/latest?cb=20200511110231",
                Artist = "JP REMIXI"

            });

            tracks.Add(new TrackItem
            {
                Title = "紅蓮華 EUROBEAT Remix",
                AudioPath = "https://media-host.example/gurenge.mp3",
                AlbumCoverPath = "https://i1.sndcdn.com/artworks-000587244338-vn5orc-t500x500.jpg",
                Artist = "Turbo"

            });

            tracks.Add(new TrackItem
            {
                Title = "Onegai Muscle Eurobeat Remix",
                AudioPath = "https://media-host.example/onegaimuscle.mp3",
                AlbumCoverPath = "https://i1.sndcdn.com/artworks-000587937692-ya2zt6-t500x500.jpg",
                Artist = "Turbo"

            });

            tracks.Add(new TrackItem
            {
                Title = "Number Two - 009 sound system",
                AudioPath = "https://media-host.example/no2.mp3",
                AlbumCoverPath = "https://dl.marmak.net.pl/images/009%20Sound%20System/009%20Sound%20System.jpg",
                Artist = "009 sound system"

            });

            tracks.Add(new TrackItem
            {
                Title = "Shine Down - 009 sound system",
                AudioPath = "https://media-host.example/shinedown.mp3",
                AlbumCoverPath = "https://dl.marmak.net.pl/images/009%20Sound%20System/009%20Sound%20System.jpg",
                Artist = "009 sound system"

            });

            tracks.Add(new TrackItem
            {
                Title = "Holy Ghost - 009 sound system",
                AudioPath = "https://media-host.example/holyghost.mp3",
                AlbumCoverPath = "https://dl.marmak.net.pl/images/009%20Sound%20System/009%20Sound%20System.jpg",
                Artist = "009 sound system"

            });

            tracks.Add(new TrackItem
            {
                Title = "Trinity - 009 sound system",
                AudioPath = "https://media-host.example/trinity.mp3",
                AlbumCoverPath = "https://dl.marmak.net.pl/images/009%20Sound%20System/009%20Sound%20System.jpg",
                Artist = "009 sound system"

            });

            tracks.Add(new TrackItem
            {
                Title = "Turbo - Il Vento D'oro Eurobeat Remix",
                AudioPath = "https://media-host.example/jojor.mp3",
                AlbumCoverPath = "https://i1.sndcdn.com/artworks-000610578931-oybc3y-t500x500.jpg",
                Artist = "Turbo"

            });

            tracks.Add(new TrackItem
            {
                Title = "Turbo - A Cruel Angels Thesis Eurobeat Remix",
                AudioPath = "https://media-host.example/eva.mp3",
                AlbumCoverPath = "https://i1.sndcdn.com/artworks-000567230594-q8qfvo-t1080x1080.jpg",
                Artist = "Turbo"

            });

            tracks.Add(new TrackItem
            {
                Title = "pugcat - 立ち上がリーヨ",
                AudioPath = "https://media-host.example/立ち上がリーヨ.mp3",
                AlbumCoverPath = "https://cdn.aniplaylist.com/thumbnails/aE93evFQvpEFc1CeKHTXdgvVrKnPLEoJdizRE2MJ.jpeg",
                Artist = "T-Pistonz, pugcat"

            });

            tracks.Add(new TrackItem
            {
                Title = "KEEP ON MOVIN - BLINKU (MIKU REMIX)",
                AudioPath = "https://media-host.example/kom.mp3",
                AlbumCoverPath = "https://content.bookoff.co.jp/goodsimages/LL/001589/0015890003LL.jpg",
                Artist = "m.o.v.e , Blinku"

            });

            tracks.Add(new TrackItem
            {
                Title = "BLAZIN BEAT - BLINKU (MIKU REMIX)",
                AudioPath = "https://media-host.example/blazinbeat.mp3",
                AlbumCoverPath = "https://content.bookoff.co.jp/goodsimages/LL/001589/0015890003LL.jpg",
                Artist = "m.o.v.e , Blinku"

            });

            tracks.Add(new TrackItem
            {
                Title = "With a spirit - 009 sound system",
                AudioPath = "https://media-host.example/wtaspirit.mp3",
                AlbumCoverPath = "https://dl.marmak.net.pl/images/009%20Sound%20System/009%20Sound%20System.jpg",
                Artist = "009 sound system"

            });

            tracks.Add(new TrackItem
            {
                Title = "SmokeDeau - Mes pensées le soir (V1)",
                AudioPath = "https://media-host.example/penseesdeauville.mp3",
                AlbumCoverPath = "https://source.boomplaymusic.com/group10/M00/06/29/ffeab3b4a91f46daa89f504b1958261d_320_320.jpg",
                Artist = "Smoking Deauville"

            });

            tracks.Add(new TrackItem
            {
                Title = "Kidous - caramelldansen (NC)",
                AudioPath = "https://media-host.example/caramelldansen.mp3",
                AlbumCoverPath = "https://i.kfs.io/album/global/68318497,0v1/fit/500x500.jpg",
                Artist = "Caramella Girls, KidousRemix"

            });

            tracks.Add(new TrackItem
            {
                Title = "DIVE INTO STREAM - BLINKU (MIKU REMIX)",
                AudioPath = "https://media-host.example/dintos.mp3",
                AlbumCoverPath = "https://content.bookoff.co.jp/goodsimages/LL/001589/0015890003LL.jpg",
                Artist = "m.o.v.e , Blinku"

            });

            tracks.Add(new TrackItem
            {
                Title = "love n Money - BLINKU (MIKU REMIX)",
                AudioPath = "https://media-host.example/lnm.mp3",
                AlbumCoverPath = "https://i.discogs.com/fFGJBrZI_jyGAdrprDaThtBt0gjecrn2Tgt9RtHiFME/rs:fit/g:sm/q:90/h:400/w:397/czM6Ly9kaXNjb2dz/LWRhdGFiYXNlLWlt/YWdlcy9SLTE0MTUw/MjEzLTE1Njg3NjMw/NDMtNDczMC5qcGVn.jpeg",
                Artist = "ZaZa , Blinku"

            });

            tracks.Add(new TrackItem
            {
                Title = "Get the future - Maiko",
                AudioPath = "https://media-host.example/getthefuture.mp3",
                AlbumCoverPath = "https://i.discogs.com/fFGJBrZI_jyGAdrprDaThtBt0gjecrn2Tgt9RtHiFME/rs:fit/g:sm/q:90/h:400/w:397/czM6Ly9kaXNjb2dz/LWRhdGFiYXNlLWlt/YWdlcy9SLTE0MTUw/MjEzLTE1Njg3NjMw/NDMtNDczMC5qcGVn.jpeg",
                Artist = "Maiko"

            });

            tracks.Add(new TrackItem
            {
                Title = "savior of the sky - odyssey",
                AudioPath = "https://media-host.example/sots.mp3",
                AlbumCoverPath = "https://i.scdn.co/image/ab67616d0000b273a26d6981fe9eb597edf6f64c",
                Artist = "Odyseey"

            });

            tracks.Add(new TrackItem
            {
                Title = "センヲコエテ - Koshida",
                AudioPath = "https://media-host.example/swt.mp3",
                AlbumCoverPath = "https://media-host.example/VOL2.jpg",
                Artist = "Koshida"
            });

            tracks.Add(new TrackItem
            {
                Title = "夜乃風車 - crazy beats",
                AudioPath = "https://media-host.example/fc.mp3",
                AlbumCoverPath = "https://i.scdn.co/image/ab67616d0000b273a26d6981fe9eb597edf6f64c",
                Artist = "Crazy beats"
            });

            tracks.Add(new TrackItem
            {
                Title = "SPEEDY NIGHT - 越田Rute隆人",
                AudioPath = "https://media-host.example/sn.mp3",
                AlbumCoverPath = "https://media-host.example/VOL2.jpg",
                Artist="越田Rute隆人"
            });

            tracks.Add(new TrackItem
            {
                Title = "JJD - Adventure",
                AudioPath = "https://media-host.example/Adventure.mp3",
                AlbumCoverPath = "https://art-host.example/Assets/ncs/3.jpg",
                Artist = "JJD"
            });

            tracks.Add(new TrackItem
            {
                Title = "Jim Yosef - Arrow",
                AudioPath = "https://media-host.example/Arrow.mp3",
                AlbumCoverPath = "https://art-host.example/Assets/ncs/1.jpg",
                Artist = "Jim Yosef"
            });

            tracks.Add(new TrackItem
            {
                Title = "Disfigure - Blank",
                AudioPath = "https://media-host.example/Blank.mp3",
                AlbumCoverPath = "https://art-host.example/Assets/ncs/2.jpg",
                Artist = "Disfigure"
            });

            tracks.Add(new TrackItem
            {
                Title = "Tobu - Candyland",
                AudioPath = "https://media-host.example/Candyland.mp3",
                AlbumCoverPath = "https://art-host.example/Assets/ncs/4.jpeg",
                Artist = "Tobu"
            });

            tracks.Add(new TrackItem
            {
                Title = "Lensko - Cetus",
                AudioPath = "https://media-host.example/Cetus.mp3",
                AlbumCoverPath = "https://art-host.example/Assets/ncs/5.jpg",
                Artist = "Lensko"
            });

            tracks.Add(new TrackItem
            {
                Title = "Lensko - Circles",
                AudioPath = "https://media-host.example/Circles%20Lensko.mp3",
                AlbumCoverPath = "https://art-host.example/Assets/ncs/5.jpg",
                Artist = "Lensko"
            });

            tracks.Add(new TrackItem
            {
                Title = "Tobu - Cloud 9",
                AudioPath = "https://media-host.example/Cloud%209.mp3",
                AlbumCoverPath = "https://art-host.example/Assets/ncs/1.jpg",
                Artist = "Tobu"
            });

            tracks.Add(new TrackItem
            {
                Title = "Elektronomia - Energy",
                AudioPath = "https://media-host.example/Energy.mp3",
                AlbumCoverPath = "https://art-host.example/Assets/ncs/5.jpg",
                Artist = "Elektronomia"
            });

            tracks.Add(new TrackItem
            {
                Title = "Distrion ft Alex - Entropy",
                AudioPath = "https://media-host.example/Entropy.mp3",
                AlbumCoverPath = "https://art-host.example/Assets/ncs/5.jpg",
                Artist = "Distrion, Alex"
            });

            tracks.Add(new TrackItem
            {
                Title = "Tobu - Good Times",
                AudioPath = "https://media-host.example/Good%20Times.mp3",
                AlbumCoverPath = "https://art-host.example/Assets/ncs/1.jpg",
                Artist = "Tobu"
            });

            tracks.Add(new TrackItem
            {
                Title = "Desmon - Hellcat",
                AudioPath = "https://media-host.example/Hellcat.mp3",
                AlbumCoverPath = "https://art-host.example/Assets/ncs/3.jpg",
                Artist = "Desmon"
            });

            tracks.Add(new TrackItem
            {
                Title = "OMFG - Hello",
                AudioPath = "https://media-host.example/Hello.mp3",
                AlbumCoverPath = "https://i1.sndcdn.com/artworks-000101331401-iecrgv-t500x500.jpg",
                Artist = "OMFG"
            });

            tracks.Add(new TrackItem
            {
                Title = "JPB - High",
                AudioPath = "https://media-host.example/High.mp3",
                AlbumCoverPath = "https://art-host.example/Assets/ncs/2.jpg",
                Artist = "JPB"
            });

            tracks.Add(new TrackItem
            {
                Title = "Tobu - Higher",
                AudioPath = "https://media-host.example/Higher%20tobu.mp3",
                AlbumCoverPath = "https://art-host.example/Assets/ncs/2.jpg",
                Artist = "Tobu"
            });

            tracks.Add(new TrackItem
            {
                Title = "Tobu - Hope",
                AudioPath = "https://media-host.example/Hope.mp3",
                AlbumCoverPath = "https://art-host.example/Assets/ncs/2.jpg",
                Artist = "Tobu"
            });

            tracks.Add(new TrackItem
            {
                Title = "Tobu - Infectious",
                AudioPath = "https://media-host.example/Infectious.mp3",
                AlbumCoverPath = "https://art-host.example/Assets/ncs/4.jpeg",
                Artist = "Tobu"
            });

            // This entry has no AlbumCoverPath. In PlayMusic, new Uri(null) throws, so the catch
            // shows the default cover. The full-screen paths reach the same default through their
            // ?? fallback.
            tracks.Add(new TrackItem
            {
                Title = "Turbo - Il Vento D'oro Eurobeat Remix",
                AudioPath = "https://media-host.example/jojor.mp3",
                Artist = "Turbo"
            });

            tracks.Add(new TrackItem
            {
                Title = "DEAF KEV - Invincible",
                AudioPath = "https://media-host.example/Invincible.mp3",
                AlbumCoverPath = "https://art-host.example/Assets/ncs/3.jpg",
                Artist = "DEAF KEV"
            });

            tracks.Add(new TrackItem
            {
                Title = "TheFatRat - Jackpot",
                AudioPath = "https://media-host.example/Jackpot.mp3",
                AlbumCoverPath = "https://art-host.example/Assets/ncs/3.jpg",
                Artist = "TheFatRat"
            });

            tracks.Add(new TrackItem
            {
                Title = "Elektronomia - Limitless",
                AudioPath = "https://media-host.example/Limitless.mp3",
                AlbumCoverPath = "https://art-host.example/Assets/ncs/5.jpg",
                Artist = "Elektronomia"
            });

            tracks.Add(new TrackItem
            {
                Title = "Jim Yusef - Link",
                AudioPath = "https://media-host.example/Link.mp3",
                AlbumCoverPath = "https://art-host.example/Assets/ncs/2.jpg",
                Artist = "Jim Yusef"
            });

            tracks.Add(new TrackItem
            {
                Title = "TheFatRat - Monody",
                AudioPath = "https://media-host.example/Monody.mp3",
                AlbumCoverPath = "https://art-host.example/Assets/ncs/2.jpg",
                Artist = "TheFatRat"
            });

            tracks.Add(new TrackItem
            {
                Title = "Different Heaven - My heart",
                AudioPath = "https://media-host.example/My%20Heart.mp3",
                AlbumCoverPath = "https://art-host.example/Assets/ncs/1.jpg",
                Artist = "Different Heaven"
            });

            tracks.Add(new TrackItem
            {
                Title = "Cartoon ft. Jeja - On & On",
                AudioPath = "https://media-host.example/On%20&%20On.mp3",
                AlbumCoverPath = "https://art-host.example/Assets/ncs/5.jpg",
                Artist = "Cartoon"
            });

            tracks.Add(new TrackItem
            {
                Title = "RetroVision - Puzzle",
                AudioPath = "https://media-host.example/Puzzle.mp3",
                AlbumCoverPath = "https://art-host.example/Assets/ncs/4.jpeg",
                Artist = "RetroVision"
            });

            tracks.Add(new TrackItem
            {
                Title = "TheFatRat - Time Lapse",
                AudioPath = "https://media-host.example/Time%20Lapse.mp3",
                AlbumCoverPath = "https://art-host.example/Assets/ncs/3.jpg",
                Artist = "TheFatRat"
            });

            tracks.Add(new TrackItem
            {
                Title = "TheFatRat - Windfall",
                AudioPath = "https://media-host.example/Windfall.mp3",
                AlbumCoverPath = "https://art-host.example/Assets/ncs/1.jpg",
                Artist = "TheFatRat"
            });

            tracks.Add(new TrackItem
            {
                Title = "TheFatRat - Xenogenesis",
                AudioPath = "https://media-host.example/Xenogenesis.mp3",
                AlbumCoverPath = "https://art-host.example/Assets/ncs/5.jpg",
                Artist = "TheFatRat"
            });

            tracks.Add(new TrackItem
            {
                Title = "fate$tchan - Betrayal LV.2",
                AudioPath = "https://media-host.example/betrayal2.mp3",
                AlbumCoverPath = "https://media-host.example/VOL2.jpg",
                Artist = "fate$tchan"
            });

            tracks.Add(new TrackItem
            {
                Title = "D Team - Speed Car",
                AudioPath = "https://media-host.example/speedcar.mp3",
                AlbumCoverPath = "https://images.steamusercontent.com/ugc/91602195880297962/30F251D981CE47D9BB590D485C5961F945E16AC2/?imw=512&&ima=fit&impolicy=Letterbox&imcolor=%23000000&letterbox=false",
                Artist = "D TEAM"
            });

            tracks.Add(new TrackItem
            {
                Title = "Lensko - Let's Go!",
                AudioPath = "https://media-host.example/Let's%20Go!.mp3",
                AlbumCoverPath = "https://art-host.example/Assets/ncs/5.jpg",
                Artist = "Lensko"
            });

            tracks.Add(new TrackItem
            {
                Title = "Different Heaven - Nekozilla",
                AudioPath = "https://media-host.example/Nekozilla.mp3",
                AlbumCoverPath = "https://art-host.example/Assets/ncs/2.jpg",
                Artist = "Different Heaven"
            });

            tracks.Add(new TrackItem
            {
                Title = "Ahrix - Nova",
                AudioPath = "https://media-host.example/Nova.mp3",
                AlbumCoverPath = "https://art-host.example/Homework%20Assets/n.jpg",
                Artist = "Ahrix"
            });

            tracks.Add(new TrackItem
            {
                Title = "LFZ - Popsicle",
                AudioPath = "https://media-host.example/Popsicle.mp3",
                AlbumCoverPath = "https://art-host.example/Assets/ncs/5.jpg",
                Artist = "LFZ"
            });

            tracks.Add(new TrackItem
            {
                Title = "Elektronomia - Sky High",
                AudioPath = "https://media-host.example/Sky%20High.mp3",
                AlbumCoverPath = "https://art-host.example/Assets/ncs/5.jpg",
                Artist = "Elektronomia"
            });

            tracks.Add(new TrackItem
            {
                Title = "Tobu - Sun burst",
                AudioPath = "https://media-host.example/Sunburst.mp3",
                AlbumCoverPath = "https://art-host.example/Homework%20Assets/t.jpg",
                Artist = "Tobu"
            });

            // This entry has no Artist. The control bar and the full-screen view show "Unknown
            // Artist", while PlayTrack receives null for the artist.
            tracks.Add(new TrackItem
            {
                Title = "Electro light - Symbolism",
                AudioPath = "https://media-host.example/Symbolism.mp3",
                AlbumCoverPath = "https://art-host.example/Assets/ncs/5.jpg"
            });

            tracks.Add(new TrackItem
            {
                Title = "Unity",
                AudioPath = "https://media-host.example/Unity.mp3",
                AlbumCoverPath = "https://art-host.example/Homework%20Assets/ft.jpg",
                Artist = "TheFatRat"
            });

            tracks.Add(new TrackItem
            {
                Title = "Fluxxwave (REMIX)",
                AudioPath = "https://media-host.example/fluxrm.mp3",
                AlbumCoverPath = "https://i.scdn.co/image/ab67616d0000b273aa00c31473fe4542a1ed81a2",
                Artist = "clovis reyes, EPROVES REMIX"

            });

            tracks.Add(new TrackItem
            {
                Title = "WAKEUP (REMIX)",
                AudioPath = "https://media-host.example/wakeup.mp3",
                AlbumCoverPath = "https://i.scdn.co/image/ab67616d0000b273a3a0d9665cc88b29b1d69f8f",
                Artist = "MOONDEITY, EPROVES REMIX"

            });

            tracks.Add(new TrackItem
            {
                Title = "fate$tchan - betrayal LV.2 ( JP REMIX )",
                AudioPath = "https://media-host.example/betrayal2o.mp3",
                AlbumCoverPath = "https://media-host.example/VOL2.jpg",
                Artist = "fate$tchan"

            });

            tracks.Add(new TrackItem
            {
                Title = "fate$tchan - betrayal LV.1",
                AudioPath = "https://media-host.example/betrayal1.mp3",
                AlbumCoverPath = "https://media-host.example/VOL1.jpg",
                Artist = "fate$tchan"

            });

            tracks.Add(new TrackItem
            {
                Title = "ORQUESTRA MALDITA_BR (EPROVES REMIX)",
                AudioPath = "https://media-host.example/br.mp3",
                AlbumCoverPath = "https://i.scdn.co/image/ab67616d0000b2735443e7ddafe075e963a6bd34",
                Artist = "EPROVES REMIX"

            });

            tracks.Add(new TrackItem
            {
                Title = "Preserved Vampire Remix",
                AudioPath = "https://media-host.example/pvam.mp3",
                AlbumCoverPath = "https://media-host.example/VOL2.jpg",
                Artist = "Dimention Movie"

            });

            tracks.Add(new TrackItem
            {
                Title = "No Life Queen - DJ Command Remix",
                AudioPath = "https://media-host.example/nlq.mp3",
                AlbumCoverPath = "https://media-host.example/VOL1.jpg",
                Artist = "DJ COMMAND"

            });

            tracks.Add(new TrackItem
            {
                Title = "MaxBrhon - CyberpunkBass",
                AudioPath = "https://media-host.example/MaxBrhonCyberpunkBass.mp3",
                AlbumCoverPath = "https://art-host.example/Assets/ncs/2.jpg",
                Artist = "MaxBarthon"

            });

            tracks.Add(new TrackItem
            {
                Title = "Battle Formula - Sudo Kyoichii",
                AudioPath = "https://media-host.example/sudo.mp3",
                AlbumCoverPath = "https://encrypted-tbn0.gstatic.com/images?q=tbn:ANd9GcS8fjVPlx5KHzSi_In-ZukTItxFWCXGI5VPbQ&s",
                Artist = "INITIAL D"

            });

            tracks.Add(new TrackItem
            {
                Title = "Maybe Tonight Remix - Mako&Sayuki",
                AudioPath = "https://media-host.example/maybetonight.mp3",
                AlbumCoverPath = "https://i1.sndcdn.com/artworks-000123477049-b0o5t1-t500x500.jpg",
                Artist = "MAKO & SAYUKI"

            });

            tracks.Add(new TrackItem
            {
                Title = "Lchavasse - Lunar Abyss",
                AudioPath = "https://media-host.example/lunarabyss.mp3",
                AlbumCoverPath = "https://i.scdn.co/image/ab67616d0000b273f0d6546794cb5d0b5d41588b",
                Artist = "Lchavasse"

            });

            tracks.Add(new TrackItem
            {
                Title = "rgLed - Win7 Error Dubstep Remix",
                AudioPath = "https://media-host.example/w7er.mp3",
                AlbumCoverPath = "https://i1.sndcdn.com/artworks-000080513631-qri2uk-t500x500.jpg",
                Artist = "rgLed"

            });

            tracks.Add(new TrackItem
            {
                Title = "rgLed - Win8 Error Dubstep Remix",
                AudioPath = "https://media-host.example/w8er.mp3",
                AlbumCoverPath = "https://i1.sndcdn.com/artworks-000080513631-qri2uk-t500x500.jpg",
                Artist = "rgLed"

            });

            tracks.Add(new TrackItem
            {
                Title = "Crowd Pleasers - SPD remix",
                AudioPath = "https://media-host.example/vol1.mp3",
                AlbumCoverPath = "https://i1.sndcdn.com/artworks-000080513631-qri2uk-t500x500.jpg",
                Artist = "SPD TEAM"

            });

            tracks.Add(new TrackItem
            {
                Title = "Sugar & Spice - DJ Rexy Remix",
                AudioPath = "https://media-host.example/sugarspice.mp3",
                AlbumCoverPath = "https://i1.sndcdn.com/artworks-000080513631-qri2uk-t500x500.jpg",
                Artist = "SPD TEAM"

            });

            tracks.Add(new TrackItem
            {
                Title = "Rainbow in the sky - SPD Remix",
                AudioPath = "https://media-host.example/rainbow.mp3",
                AlbumCoverPath = "https://i1.sndcdn.com/artworks-000080513631-qri2uk-t500x500.jpg",
                Artist = "SPD TEAM"

            });

            tracks.Add(new TrackItem
            {
                Title = "Akina Mountain - SPD Remix",
                AudioPath = "https://media-host.example/headpac.mp3",
                AlbumCoverPath = "https://i1.sndcdn.com/artworks-000080513631-qri2uk-t500x500.jpg",
                Artist = "SPD TEAM"

            });

            tracks.Add(new TrackItem
            {
                Title = "Crowd Pleasers - Vol 1",
                AudioPath = "https://media-host.example/vol1.mp3",
                AlbumCoverPath = "https://i1.sndcdn.com/artworks-000080513631-qri2uk-t500x500.jpg",
                Artist = "SPD TEAM"

            });

            tracks.Add(new TrackItem
            {
                Title = "Lia - All Around",
                AudioPath = "https://media-host.example/allaround.mp3",
                AlbumCoverPath = "https://encrypted-tbn0.gstatic.com/images?q=tbn:ANd9GcS8fjVPlx5KHzSi_In-ZukTItxFWCXGI5VPbQ&s",
                Artist = "Lia"

            });

            tracks.Add(new TrackItem
            {
                Title = "Nutty - Secret Love",
                AudioPath = "https://media-host.example/secretlove.mp3",
                AlbumCoverPath = "https://encrypted-tbn0.gstatic.com/images?q=tbn:ANd9GcS8fjVPlx5KHzSi_In-ZukTItxFWCXGI5VPbQ&s",
                Artist = "Nutty"

            });

            tracks.Add(new TrackItem
            {
                Title = "IMPACT BLUE - D_remix",
                AudioPath = "https://media-host.example/impactblue.mp3",
                AlbumCoverPath = "https://encrypted-tbn0.gstatic.com/images?q=tbn:ANd9GcS8fjVPlx5KHzSi_In-ZukTItxFWCXGI5VPbQ&s",
                Artist = "MAKO&SAYUKI"

            });

            tracks.Add(new TrackItem
            {
                Title = "Rage Your Dream - Miku VER.",
                AudioPath = "https://media-host.example/RYD.mp3",
                AlbumCoverPath = "https://i1.sndcdn.com/artworks-000080513631-qri2uk-t500x500.jpg",
                Artist = "Hatsune Miku"

            });

            tracks.Add(new TrackItem
            {
                Title = "Feel the fire - Ace Warrior",
                AudioPath = "https://media-host.example/feelthefire.mp3",
                AlbumCoverPath = "https://encrypted-tbn0.gstatic.com/images?q=tbn:ANd9GcS8fjVPlx5KHzSi_In-ZukTItxFWCXGI5VPbQ&s",
                Artist = "Ace Warrior"

            });

            tracks.Add(new TrackItem
            {
                Title = "Eat Me - Desire",
                AudioPath = "https://media-host.example/desireeatme.mp3",
                AlbumCoverPath = "https://encrypted-tbn0.gstatic.com/images?q=tbn:ANd9GcS8fjVPlx5KHzSi_In-ZukTItxFWCXGI5VPbQ&s",
                Artist = "Desire"

            });

            tracks.Add(new TrackItem
            {
                Title = "STARVING RAVEN",
                AudioPath = "https://ia800906.us.archive.org/29/items/penseesdeauville/%E3%80%90%E6%9D%B1%E6%96%B9Vocal%EF%BC%8FEurobeat%E3%80%91%20STARVING%20RAVEN%20%E3%80%8CSOUND%20HOLIC%E3%80%8D.mp3",
                AlbumCoverPath = "https://booth.pximg.net/c/620x620/29f6d1b7-bce2-4e6b-b97e-32d85c75c032/i/3530545/594babbc-f567-4c5d-a2fc-70932225b2f4_base_resized.jpg",
                Artist = "nana takahashi, jp remixi"

            });

            tracks.Add(new TrackItem
            {
                Title = "NIGHTS OF NIGHTS",
                AudioPath = "https://ia601500.us.archive.org/12/items/all-night-of-knights-cool-and-create/01.%20Night%20of%20Knights.mp3",
                AlbumCoverPath = "https://i1.sndcdn.com/artworks-eSFCJwALz1vHiUmq-YyP7Fg-t500x500.jpg",
                Artist = "Flowering Night Remix"

            });

            tracks.Add(new TrackItem
            {
                Title = "IGNITE THE POWER",
                AudioPath = "https://ia800906.us.archive.org/29/items/penseesdeauville/IGNITE%20THE%20POWER.mp3",
                AlbumCoverPath = "https://i1.sndcdn.com/artworks-000587244338-vn5orc-t500x500.jpg",
                Artist = "nana takahashi, th remix"

            });

            tracks.Add(new TrackItem
            {
                Title = "00 HEAVEN",
                AudioPath = "https://ia800906.us.archive.org/29/items/penseesdeauville/%E3%80%90%E6%9D%B1%E6%96%B9Vocal%EF%BC%8FEurobeat%E3%80%91%2000%20HEAVEN%20%E3%80%8CSOUND%20HOLIC%E3%80%8D.mp3",
                AlbumCoverPath = "https://booth.pximg.net/c/620x620/29f6d1b7-bce2-4e6b-b97e-32d85c75c032/i/3530545/594babbc-f567-4c5d-a2fc-70932225b2f4_base_resized.jpg",
                Artist = "nana takahashi, th remix"

            });

            tracks.Add(new TrackItem
            {
                Title = "FIRST STORM",
                AudioPath = "https://ia800906.us.archive.org/29/items/penseesdeauville/FIRST%20STORM%20%EF%BD%9C%20%F0%9D%90%BB%F0%9D%91%8E%F0%9D%91%A1%F0%9D%91%A0%F0%9D%91%A2%F0%9D%91%9B%F0%9D%91%92%20%F0%9D%91%80%F0%9D%91%96%F0%9D%91%98%F0%9D%91%A2%20%EF%BD%9C%20No%20Copyright%20%F0%9F%8E%B5.mp3",
                AlbumCoverPath = "https://4.bp.blogspot.com/-AWpspn7Y3s8/W5cF7ARoIOI/AAAAAAAAB94/3Ei2aP2wRpge-RDOuhvVqAifJUybiGvzwCLcBGAs/s640/433737.jpg",
                Artist = "Hatsune Miku"

            });

            tracks.Add(new TrackItem
            {
                Title = "HAZY MOON",
                AudioPath = "https://ia600906.us.archive.org/29/items/penseesdeauville/Hazy%20Moon%20-%20Hatsune%20Miku%20%28%20no%20copyright%20music%20%29.mp3",
                AlbumCoverPath = "https://4.bp.blogspot.com/-AWpspn7Y3s8/W5cF7ARoIOI/AAAAAAAAB94/3Ei2aP2wRpge-RDOuhvVqAifJUybiGvzwCLcBGAs/s640/433737.jpg",
                Artist = "Hatsune Miku"

            });

            tracks.Add(new TrackItem
            {
                Title = "Ievan Polkka (Sped up)",
                AudioPath = "https://ia800906.us.archive.org/29/items/penseesdeauville/Ievan%20Polkka%20Song%20-%20Hatsune%20Miku%20%28Copyright%20Free%20Song%29.mp3",
                AlbumCoverPath = "https://4.bp.blogspot.com/-AWpspn7Y3s8/W5cF7ARoIOI/AAAAAAAAB94/3Ei2aP2wRpge-RDOuhvVqAifJUybiGvzwCLcBGAs/s640/433737.jpg",
                Artist = "Hatsune Miku"

            });

            tracks.Add(new TrackItem
            {
                Title = "DIVE INTO STREAM",
                AudioPath = "https://ia600906.us.archive.org/29/items/penseesdeauville/dintos.mp3",
                AlbumCoverPath = "https://4.bp.blogspot.com/-AWpspn7Y3s8/W5cF7ARoIOI/AAAAAAAAB94/3Ei2aP2wRpge-RDOuhvVqAifJUybiGvzwCLcBGAs/s640/433737.jpg",
                Artist = "Hatsune Miku"

            });

            tracks.Add(new TrackItem
            {
                Title = "Nekozilla",
                AudioPath = "https://ia803109.us.archive.org/27/items/generic-nekozilla-lfz-remix-_different-heaven_-6189037-wEqcGyYvm/nekozilla-lfz-remix-_different-heaven_-6189037-wEqcGyYvm-nekozilla-lfz-remix-_different-heaven_-6189037-wEqcGyYvm.mp3",
                AlbumCoverPath = "https://art-host.example/Assets/ncs/3.jpg",
                Artist = "LFZ Remix"

            });

            // The last entry. When it ends, (index + 1) % Count is 0 and playback returns to the
            // first track.
            tracks.Add(new TrackItem
            {
                Title = "Windows",
                AudioPath = "https://ia801701.us.archive.org/11/items/stilliloveyou/K-391%20-%20Windows.mp3",
                Artist="K391",
                AlbumCoverPath = "https://art-host.example/Assets/ncs/3.jpg"
            });

            // The property is assigned only after every Add, so code that reads AllTracks sees the
            // complete list.
            AllTracks = tracks;
            // The item template's rows and buttons carry these TrackItem objects back to
            // AllTrack_Tapped and AllTrackPlay_Click.
            AllTracksControl.ItemsSource = AllTracks;
        }

        /// <summary>
        /// Every play request, from a row, a row button or MediaEnded, comes through here. It
        /// updates the control bar first, then starts the audio, and the MediaOpened event finishes
        /// the job once the media has opened.
        /// </summary>
        private void PlayMusic(TrackItem trackItem)
        {
            // The index is assigned before the check. A track not found in AllTracks leaves
            // currentTrackIndex at -1, so the play buttons stop resuming, while the control bar
            // keeps its previous text.
            currentTrackIndex = AllTracks.IndexOf(trackItem);
            if (currentTrackIndex == -1) return;

            ControlBarTitle.Text = trackItem.Title;
            // Entries with no Artist show a placeholder instead of an empty line.
            ControlBarArtist.Text = trackItem.Artist ?? "Unknown Artist";
            
            // new Uri throws for a null cover path and for a string that is not an absolute URI.
            // Either failure falls back to the bundled default image for both the cover and its
            // blurred copy.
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
                // Shown before the call so it covers the time until MediaOpened hides it. The
                // catch below hides it if the call throws.
                LoadingIndicator.Visibility = Visibility.Visible;
                // The page gets no return value from PlayTrack. It learns that the media opened
                // only through the MediaOpened handler.
                AppMediaPlayer.PlayTrack(trackItem.AudioPath, trackItem.Title, trackItem.Artist, trackItem.AlbumCoverPath);
                
                // The overlay is refreshed only while it is visible. When it is closed,
                // OpenFullScreenPlayer fills it from currentTrackIndex the next time it opens.
                if (FullScreenPlayer.Visibility == Visibility.Visible)
                {
                    // A null cover path falls back here through ??. A non-null path that is not a
                    // valid URI would still throw and end up in the catch below.
                    string coverPath = trackItem.AlbumCoverPath ?? "ms-appx:///Assets/DefaultAlbum.png";
                    FullScreenAlbumArt.Source = new BitmapImage(new Uri(coverPath));
                    FullScreenTitle.Text = trackItem.Title;
                    FullScreenArtist.Text = trackItem.Artist ?? "Unknown Artist";
                    FullScreenBlurredSource.UriSource = new Uri(coverPath);
                }
            }
            catch (Exception ex)
            {
                // On failure only the indicator is hidden and the message is logged. The control
                // bar keeps the new track's title, and currentTrackIndex keeps its new value.
                LoadingIndicator.Visibility = Visibility.Collapsed;
                Debug.WriteLine($"Error: {ex.Message}");
            }
        }

        private void AllTrackPlay_Click(object sender, RoutedEventArgs e)
        {
            // The row button carries its track in Tag. Senders that are not a Button, or buttons
            // without a TrackItem in Tag, are ignored.
            var button = sender as Button;
            var trackItem = button?.Tag as TrackItem;
            if (trackItem != null)
            {
                PlayMusic(trackItem);
            }
        }

        private void AllTrack_Tapped(object sender, TappedRoutedEventArgs e)
        {
            // The row Grid gets its track through DataContext from the item template. Any other
            // sender or data context is ignored.
            var grid = sender as Grid;
            var trackItem = grid?.DataContext as TrackItem;
            if (trackItem != null)
            {
                PlayMusic(trackItem);
            }
        }

        private void ControlBarPlayButton_Click(object sender, RoutedEventArgs e)
        {
            // This acts as a toggle driven by the player's live state rather than by isPlaying.
            // The icon change is left to the CurrentStateChanged handler.
            if (_mediaPlayer.PlaybackSession.PlaybackState == MediaPlaybackState.Playing)
            {
                _mediaPlayer.Pause();
            }
            else if (currentTrackIndex >= 0)
            {
                // Resumes only when a track was picked on this page. With index -1 nothing
                // happens, even if the shared player holds media.
                _mediaPlayer.Play();
            }
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            // Guarded so the button does nothing when there is no earlier page in the frame.
            if (Frame.CanGoBack)
            {
                Frame.GoBack();
            }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Paired with the -= in OnNavigatingFrom, so only the page currently shown answers the
            // system back button.
            SystemNavigationManager.GetForCurrentView().BackRequested += OnBackRequested;

            // If the shared player is already playing when the page appears, no state change may
            // follow to set the icon, so the icon is set here. Only the playing case is handled;
            // otherwise the icon keeps its XAML default.
            if (_mediaPlayer.PlaybackSession.PlaybackState == MediaPlaybackState.Playing)
            {
                isPlaying = true;
                UpdatePlayButtonIcon(true);
            }

            base.OnNavigatedTo(e);
        }

        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            // Runs before navigation away, including the Frame.GoBack calls on this page.
            SystemNavigationManager.GetForCurrentView().BackRequested -= OnBackRequested;
            // The shared player outlives this page, and a return builds a new page: this one's
            // handlers come off the player, and its timer stops.
            _mediaPlayer.MediaOpened -= _mediaOpenedHandler;
            _mediaPlayer.MediaEnded -= _mediaEndedHandler;
            _mediaPlayer.CurrentStateChanged -= _stateChangedHandler;
            // The timer updates this page's controls, so it is stopped along with the handlers.
            progressTimer?.Stop();
            base.OnNavigatingFrom(e);
        }

        private void OnBackRequested(object sender, BackRequestedEventArgs e)
        {
            // Setting Handled keeps the system from doing its own back action after this page has
            // already dealt with the request.
            if (HandleBackButton())
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Closes the innermost layer first: the menu, then the full-screen player, then the page
        /// itself. Each press undoes one layer, and false lets the system handle the press when
        /// there is nothing to close or go back to.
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
                // Leaving through the frame triggers OnNavigatingFrom, which detaches this page
                // from the player.
                Frame.GoBack();
                return true;
            }
            return false;
        }

        private void CloseFullScreenPlayer()
        {
            FullScreenPlayer.Visibility = Visibility.Collapsed;
            // After this the progress display stays frozen until the next MediaOpened or the next
            // time the overlay opens, even though the control bar is still on screen.
            progressTimer?.Stop();
        }

        private void MenuButton_Click(object sender, RoutedEventArgs e)
        {
            // The menu button both opens and closes the panel, depending on isMenuOpen.
            ToggleMenu();
        }

        private void CloseMenu_Click(object sender, RoutedEventArgs e)
        {
            CloseMenu();
        }

        private void MenuOverlay_Tapped(object sender, TappedRoutedEventArgs e)
        {
            // Tapping the dimmed overlay outside the panel dismisses the menu.
            CloseMenu();
        }

        private void ToggleMenu()
        {
            // Relies on isMenuOpen matching the panel's visibility, which holds because only
            // OpenMenu and CloseMenu change either one.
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
            // Puts the panel's translation back to 0, undoing the 280-unit offset that CloseMenu
            // applies.
            MenuTransform.X = 0;
            isMenuOpen = true;
        }

        private void CloseMenu()
        {
            // The offset is set before the panel is collapsed, so the panel sits at the closed
            // position the next time OpenMenu shows it.
            MenuTransform.X = 280;
            MenuPanel.Visibility = Visibility.Collapsed;
            MenuOverlay.Visibility = Visibility.Collapsed;
            isMenuOpen = false;
        }

        private void ControlBar_Tapped(object sender, TappedRoutedEventArgs e)
        {
            // The index may be -1 before any track is picked. The upper bound keeps the lookup
            // inside AllTracks.
            if (currentTrackIndex >= 0 && currentTrackIndex < AllTracks.Count)
            {
                OpenFullScreenPlayer();
            }
        }

        private void OpenFullScreenPlayer()
        {
            // When the index is out of range, the overlay still opens, showing whatever it held
            // before; only this refresh is skipped.
            if (currentTrackIndex >= 0 && currentTrackIndex < AllTracks.Count)
            {
                var track = AllTracks[currentTrackIndex];
                // A track with no cover falls back to the bundled image through ??. The Uri is
                // built once and reused for both the sharp and the blurred images.
                string coverPath = track.AlbumCoverPath ?? "ms-appx:///Assets/DefaultAlbum.png";
                FullScreenAlbumArt.Source = new BitmapImage(new Uri(coverPath));
                FullScreenTitle.Text = track.Title;
                FullScreenArtist.Text = track.Artist ?? "Unknown Artist";
                FullScreenBlurredSource.UriSource = new Uri(coverPath);
            }

            // The icon is found by name inside the button's visual tree. If it is not found, it
            // keeps its current symbol.
            var symbolIcon = FindChild<SymbolIcon>(FullScreenPlayButton, "FullScreenPlayIcon");
            if (symbolIcon != null)
            {
                // Uses the cached isPlaying rather than querying the player, so the icon shows the
                // state last seen by the handlers.
                symbolIcon.Symbol = isPlaying ? Symbol.Pause : Symbol.Play;
            }

            FullScreenPlayer.Visibility = Visibility.Visible;
            // The timer also runs while the overlay is shown, so its progress stays current even
            // if the timer was stopped earlier.
            progressTimer?.Start();
        }

        private void CloseFullScreenPlayer_Click(object sender, RoutedEventArgs e)
        {
            CloseFullScreenPlayer();
        }

        private void FullScreenPlayButton_Click(object sender, RoutedEventArgs e)
        {
            // Same toggle as ControlBarPlayButton_Click. The CurrentStateChanged handler then
            // updates both icons through UpdatePlayButtonIcon.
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
            // Both icons are looked up on every call instead of being cached. An icon that is not
            // found in its button's visual tree is simply left as it is.
            var symbolIcon = FindChild<SymbolIcon>(ControlBarPlayButton, "PlayPauseIcon");
            if (symbolIcon != null)
            {
                symbolIcon.Symbol = playing ? Symbol.Pause : Symbol.Play;
            }

            var fullScreenSymbolIcon = FindChild<SymbolIcon>(FullScreenPlayButton, "FullScreenPlayIcon");
            if (fullScreenSymbolIcon != null)
            {
                fullScreenSymbolIcon.Symbol = playing ? Symbol.Pause : Symbol.Play;
            }
        }

        /// <summary>
        /// Depth-first search of the visual tree that returns the first element of type T,
        /// optionally one whose Name equals childName. It returns null when the parent is null or
        /// nothing matches.
        /// </summary>
        private T FindChild<T>(DependencyObject parent, string childName = null) where T : DependencyObject
        {
            if (parent == null) return null;

            T foundChild = null;
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);

            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                var typedChild = child as T;

                if (typedChild == null)
                {
                    // Only children that are not T are searched below. A T whose name does not
                    // match is skipped together with everything under it, and the loop moves on to
                    // its next sibling.
                    foundChild = FindChild<T>(child, childName);
                    if (foundChild != null) break;
                }
                else if (!string.IsNullOrEmpty(childName))
                {
                    var frameworkElement = child as FrameworkElement;
                    // A T that is not a FrameworkElement has no Name, so it can never match when a
                    // name is given.
                    if (frameworkElement != null && frameworkElement.Name == childName)
                    {
                        foundChild = typedChild;
                        break;
                    }
                }
                else
                {
                    // With no name given, the first T in depth-first order wins. Which element
                    // that is depends on the order of the children.
                    foundChild = typedChild;
                    break;
                }
            }

            return foundChild;
        }

        // Menu navigation methods
        private void MenuHome_Click(object sender, RoutedEventArgs e)
        {
            // The menu is closed first, then the frame steps back a page, which runs
            // OnNavigatingFrom and detaches this page from the player.
            CloseMenu();
            Frame.GoBack();
        }

        private void MenuLibrary_Click(object sender, RoutedEventArgs e)
        {
            // Only closes the menu; the page stays where it is.
            CloseMenu();
        }

        private void MenuSettings_Click(object sender, RoutedEventArgs e)
        {
            // Only closes the menu, the same as the library entry.
            CloseMenu();
        }
    }
}
