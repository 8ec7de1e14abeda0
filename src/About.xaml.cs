/*
 * Shows a page with a slide-in side menu and back-navigation handling. While the page is shown, a
 * system back request first closes an open menu and otherwise steps the frame back. The menu moves
 * by animating MenuTransform's X between 0 (shown) and 280 (off-screen) over 300 ms. The
 * isMenuOpen flag is shared by the toggle, open, close and slide-completion code. Each menu item
 * closes the menu; Home then navigates to MainPage, and the other two only write a debug message.
 */
using System;
using Windows.Media.Core;
using Windows.Media.Playback;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Navigation;


namespace MusicApp
{
    public sealed partial class About : Page
    {
        /// <summary>
        /// Holds the intended menu state, not the visible one: it is set as soon as a slide starts,
        /// so while the close slide runs it is false even though the panel is still visible.
        /// </summary>
        private bool isMenuOpen = false;
        public About()
        {
            this.InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            var systemNavigationManager = SystemNavigationManager.GetForCurrentView();
            // Subscribed on every visit and removed in OnNavigatedFrom, so coming back to the page
            // does not stack handlers.
            systemNavigationManager.BackRequested += OnBackRequested;
            base.OnNavigatedTo(e);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            SystemNavigationManager.GetForCurrentView().BackRequested -= OnBackRequested;
            base.OnNavigatedFrom(e);
        }

        private void OnBackRequested(object sender, BackRequestedEventArgs e)
        {
            if (HandleBackButton())
            {
                // Set only when the page acted, so a request it ignores is left to the system or
                // to other handlers.
                e.Handled = true;
            }
        }

        private bool HandleBackButton()
        {
            // This checks visibility, not isMenuOpen. During the close slide the panel is still
            // visible, so a back press then runs CloseMenu again and is used up here instead of
            // leaving the page.
            if (MenuPanel.Visibility == Visibility.Visible)
            {
                CloseMenu();
                return true;
            }
            else if (Frame.CanGoBack)
            {
                Frame.GoBack();
                return true;
            }
            else
            {
                return false;
            }
        }

        // Back button click
        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the system back path, this button ignores the menu and navigates even while
            // it is open.
            if (Frame.CanGoBack)
            {
                Frame.GoBack();
            }
        }

        private void MenuButton_Click(object sender, RoutedEventArgs e)
        {
            ToggleMenu();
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
            // The panel is made visible before the slide starts, so it can be seen moving from its
            // current X to 0.
            MenuPanel.Visibility = Visibility.Visible;

            var animation = new DoubleAnimation
            {
                To = 0,
                Duration = TimeSpan.FromMilliseconds(300),
                EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut }
            };

            Storyboard.SetTarget(animation, MenuTransform);
            Storyboard.SetTargetProperty(animation, "X");
            var storyboard = new Storyboard();
            storyboard.Children.Add(animation);
            storyboard.Begin();

            isMenuOpen = true;
        }

        private void CloseMenu()
        {
            var animation = new DoubleAnimation
            {
                To = 280,
                Duration = TimeSpan.FromMilliseconds(300),
                EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut }
            };

            Storyboard.SetTarget(animation, MenuTransform);
            Storyboard.SetTargetProperty(animation, "X");
            var storyboard = new Storyboard();
            // Collapse only after the slide finishes, so the panel stays visible while moving off
            // to X = 280, its own width, which places it fully outside the right edge. A menu
            // reopened meanwhile stays shown.
            storyboard.Completed += (s, args) =>
            {
                if (!isMenuOpen) MenuPanel.Visibility = Visibility.Collapsed;
            };
            storyboard.Children.Add(animation);
            storyboard.Begin();

            isMenuOpen = false;
        }

        private void MenuOverlay_Tapped(object sender, TappedRoutedEventArgs e)
        {
            CloseMenu(); // close menu when clicking outside
        }

        private void CloseMenu_Click(object sender, RoutedEventArgs e)
        {
            CloseMenu();
        }

        private void MenuHome_Click(object sender, RoutedEventArgs e)
        {
            CloseMenu();
            Frame.Navigate(typeof(MainPage));
        }

        private void MenuLibrary_Click(object sender, RoutedEventArgs e)
        {
            CloseMenu();
            // Closes the menu and logs a message; no navigation takes place.
            System.Diagnostics.Debug.WriteLine("Browse Music clicked");
        }

        private void MenuSettings_Click(object sender, RoutedEventArgs e)
        {
            CloseMenu();
            System.Diagnostics.Debug.WriteLine("Settings clicked");
        }
    }
}
