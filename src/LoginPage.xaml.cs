/*
 * Signs users in and registers them against an accounts service, keeping a session marker in the
 * app's local settings. Each navigation to the page checks for a stored token and, if one exists,
 * moves on to MainPage after a short pause. The login button posts the email and password as JSON
 * and, on success, stores the email and user id before navigating. The register dialog validates
 * its own fields, posts to the register endpoint and, on success, copies the credentials into the
 * page's fields and runs the same login path. Static helpers let other code test or clear the
 * session through the same two settings keys.
 */
using System;
using System.Collections.Generic;
using Windows.Storage;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using System.Net.Http;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Text;

namespace MusicApp
{
    public sealed partial class LoginPage : Page
    {
        /// <summary>
        /// Both URLs are built once, when the class is first used, by plain concatenation with the
        /// "AccountsServiceUrl" resource. That resource therefore has to end with a path separator:
        /// a base ending in "/api/" yields "/api/login.js".
        /// </summary>
        private static readonly string LOGIN_URL = (string)Application.Current.Resources["AccountsServiceUrl"] + "login.js";
        private static readonly string REGISTER_URL = (string)Application.Current.Resources["AccountsServiceUrl"] + "register.js";
        /// <summary>
        /// These keys are shared by SaveLoginInfo, CheckExistingLogin, IsUserLoggedIn and Logout;
        /// the token entry alone decides whether a session exists.
        /// </summary>
        private const string USER_TOKEN_KEY = "UserToken";
        private const string USER_EMAIL_KEY = "UserEmail";

        /// <summary>
        /// Newtonsoft fills these properties by matching JSON field names, so the lowercase names
        /// follow the service's reply rather than C# style.
        /// </summary>
        private class LoginResponse
        {
            public bool success { get; set; }
            public string error { get; set; }
            public User user { get; set; }
        }

        private class User
        {
            public string id { get; set; }
            public string email { get; set; }
        }

        private class RegisterResponse
        {
            public bool success { get; set; }
            public string error { get; set; }
        }

        /// <summary>
        /// Read only from non-success HTTP replies, for both login and registration; a body without
        /// an "error" field falls back to a fixed message.
        /// </summary>
        private class ErrorResponse
        {
            public string error { get; set; }
        }

        public LoginPage()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Runs on every navigation to the page, including coming back to it, so a stored token
        /// sends the user on each time.
        /// </summary>
        protected override void OnNavigatedTo(Windows.UI.Xaml.Navigation.NavigationEventArgs e)
        {
            CheckExistingLogin();
        }

        private async void CheckExistingLogin()
        {
            var localSettings = ApplicationData.Current.LocalSettings;
            // The "as string" cast yields null both when the key is absent and when the stored
            // value is not a string, and both cases then count as no session.
            string userToken = localSettings.Values[USER_TOKEN_KEY] as string;

            if (!string.IsNullOrEmpty(userToken))
            {
                // MainPage is opened only after a 500 ms pause, so the login page is visible
                // briefly before moving on.
                await Task.Delay(500);
                Frame.Navigate(typeof(MainPage));
            }
        }

        private async void LoginButton_Click(object sender, RoutedEventArgs e)
        {
            await AttemptLogin();
        }

        private async void RegisterButton_Click(object sender, RoutedEventArgs e)
        {
            await ShowRegisterDialog();
        }

        private async Task AttemptLogin()
        {
            // Only the email is trimmed; the password is sent exactly as typed, spaces included.
            string email = EmailTextBox.Text.Trim();
            string password = PasswordBox.Password;

            if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password))
            {
                ShowError("Please enter both email and password.");
                return;
            }

            if (!IsValidEmail(email))
            {
                ShowError("Please enter a valid email address.");
                return;
            }

            try
            {
                // Disabling the button stops a second request starting while one is pending. The
                // finally block undoes both changes on every path, including early failures.
                LoadingOverlay.Visibility = Visibility.Visible;
                LoginButton.IsEnabled = false;

                using (var httpClient = new HttpClient())
                {
                    var loginData = new
                    {
                        email = email,
                        password = password
                    };

                    var jsonContent = JsonConvert.SerializeObject(loginData);
                    var content = new StringContent(jsonContent, Encoding.UTF8, "application/json");
                    
                    var response = await httpClient.PostAsync(LOGIN_URL, content);
                    var responseContent = await response.Content.ReadAsStringAsync();

                    // Non-2xx replies are parsed as ErrorResponse instead. A body that is not JSON
                    // makes DeserializeObject throw, which lands in the catch below.
                    if (response.IsSuccessStatusCode)
                    {
                        var result = JsonConvert.DeserializeObject<LoginResponse>(responseContent);
                        if (result.success)
                        {
                            // The id may be missing from the reply; SaveLoginInfo then stores a
                            // random GUID so a token still exists.
                            SaveLoginInfo(email, result.user?.id);
                            Frame.Navigate(typeof(MainPage));
                        }
                        else
                        {
                            ShowError(result.error ?? "Login failed. Please try again.");
                        }
                    }
                    else
                    {
                        var error = JsonConvert.DeserializeObject<ErrorResponse>(responseContent);
                        ShowError(error?.error ?? "Login failed. Please check your credentials.");
                    }
                }
            }
            catch (Exception ex)
            {
                // Every exception in the try, including JSON parse errors, is shown under the
                // "Network error" prefix.
                ShowError($"Network error: {ex.Message}");
            }
            finally
            {
                LoadingOverlay.Visibility = Visibility.Collapsed;
                LoginButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// The dialog is built entirely in code, with field values captured by the click handler
        /// below. Closing it by any means other than a successful Sign Up returns with no side
        /// effects.
        /// </summary>
        private async Task ShowRegisterDialog()
        {
            var registerDialog = new ContentDialog
            {
                Title = "Create Account",
                PrimaryButtonText = "Sign Up",
                SecondaryButtonText = "Cancel",
                Background = new SolidColorBrush(Color.FromArgb(255, 40, 40, 40)),
                Foreground = new SolidColorBrush(Colors.White)
            };

            var stackPanel = new StackPanel { Margin = new Thickness(0, 20, 0, 0) };

            var emailBox = new TextBox
            {
                PlaceholderText = "Enter your email",
                Background = new SolidColorBrush(Color.FromArgb(255, 64, 64, 64)),
                Foreground = new SolidColorBrush(Colors.White),
                BorderBrush = new SolidColorBrush(Color.FromArgb(255, 85, 85, 85)),
                Margin = new Thickness(0, 0, 0, 15)
            };

            var passwordBox = new PasswordBox
            {
                PlaceholderText = "Create a password",
                Background = new SolidColorBrush(Color.FromArgb(255, 64, 64, 64)),
                Foreground = new SolidColorBrush(Colors.White),
                BorderBrush = new SolidColorBrush(Color.FromArgb(255, 85, 85, 85)),
                Margin = new Thickness(0, 0, 0, 15)
            };

            var confirmPasswordBox = new PasswordBox
            {
                PlaceholderText = "Confirm your password",
                Background = new SolidColorBrush(Color.FromArgb(255, 64, 64, 64)),
                Foreground = new SolidColorBrush(Colors.White),
                BorderBrush = new SolidColorBrush(Color.FromArgb(255, 85, 85, 85)),
                Margin = new Thickness(0, 0, 0, 15)
            };

            var errorText = new TextBlock
            {
                Foreground = new SolidColorBrush(Color.FromArgb(255, 226, 33, 52)),
                FontSize = 14,
                TextWrapping = TextWrapping.Wrap,
                Visibility = Visibility.Collapsed,
                Margin = new Thickness(0, 0, 0, 15)
            };

            stackPanel.Children.Add(new TextBlock { Text = "Email", Foreground = new SolidColorBrush(Colors.White), Margin = new Thickness(0, 0, 0, 5) });
            stackPanel.Children.Add(emailBox);
            stackPanel.Children.Add(new TextBlock { Text = "Password", Foreground = new SolidColorBrush(Colors.White), Margin = new Thickness(0, 0, 0, 5) });
            stackPanel.Children.Add(passwordBox);
            stackPanel.Children.Add(new TextBlock { Text = "Confirm Password", Foreground = new SolidColorBrush(Colors.White), Margin = new Thickness(0, 0, 0, 5) });
            stackPanel.Children.Add(confirmPasswordBox);
            stackPanel.Children.Add(errorText);

            registerDialog.Content = stackPanel;

            // Setting args.Cancel keeps the dialog open so errorText can be read. Checks run in
            // order (empty fields, email format, match, length), and the first failure wins. An
            // empty confirm box is caught by the mismatch check.
            registerDialog.PrimaryButtonClick += async (s, args) =>
            {
                string email = emailBox.Text.Trim();
                string password = passwordBox.Password;
                string confirmPassword = confirmPasswordBox.Password;

                if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password))
                {
                    errorText.Text = "Please fill in all fields.";
                    errorText.Visibility = Visibility.Visible;
                    args.Cancel = true;
                    return;
                }

                if (!IsValidEmail(email))
                {
                    errorText.Text = "Please enter a valid email address.";
                    errorText.Visibility = Visibility.Visible;
                    args.Cancel = true;
                    return;
                }

                if (password != confirmPassword)
                {
                    errorText.Text = "Passwords do not match.";
                    errorText.Visibility = Visibility.Visible;
                    args.Cancel = true;
                    return;
                }

                // The length counts UTF-16 characters: "abcde" is rejected and "abcdef" is
                // accepted.
                if (password.Length < 6)
                {
                    errorText.Text = "Password must be at least 6 characters long.";
                    errorText.Visibility = Visibility.Visible;
                    args.Cancel = true;
                    return;
                }

                // The deferral holds the dialog open while the service is awaited, so a Cancel set
                // after the reply still keeps it open with the error shown.
                var deferral = args.GetDeferral();
                try
                {
                    using (var httpClient = new HttpClient())
                    {
                        var registerData = new
                        {
                            email = email,
                            password = password
                        };

                        var jsonContent = JsonConvert.SerializeObject(registerData);
                        var content = new StringContent(jsonContent, Encoding.UTF8, "application/json");
                        
                        var response = await httpClient.PostAsync(REGISTER_URL, content);
                        var responseContent = await response.Content.ReadAsStringAsync();

                        if (response.IsSuccessStatusCode)
                        {
                            var result = JsonConvert.DeserializeObject<RegisterResponse>(responseContent);
                            if (result.success)
                            {
                                // On success the credentials are copied into the page's own boxes
                                // because AttemptLogin reads them from there.
                                EmailTextBox.Text = email;
                                PasswordBox.Password = password;
                                // AttemptLogin catches its own exceptions and leaves Cancel unset,
                                // so the dialog closes and any login error appears on the page
                                // rather than in the dialog.
                                await AttemptLogin();
                            }
                            else
                            {
                                errorText.Text = result.error ?? "Registration failed. Please try again.";
                                errorText.Visibility = Visibility.Visible;
                                args.Cancel = true;
                            }
                        }
                        else
                        {
                            var error = JsonConvert.DeserializeObject<ErrorResponse>(responseContent);
                            errorText.Text = error?.error ?? "Registration failed. Please try again.";
                            errorText.Visibility = Visibility.Visible;
                            args.Cancel = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    errorText.Text = $"Network error: {ex.Message}";
                    errorText.Visibility = Visibility.Visible;
                    args.Cancel = true;
                }
                finally
                {
                    // Completing the deferral on every path releases the dialog; until then it
                    // stays open and ignores the outcome.
                    deferral.Complete();
                }
            };

            // Awaits until the dialog closes; the button result is not used because the handler
            // already did the work.
            await registerDialog.ShowAsync();
        }

        /// <summary>
        /// The token is the server's user id, or a fresh GUID when none came back, so a successful
        /// login always leaves a non-empty token.
        /// </summary>
        private void SaveLoginInfo(string email, string userId)
        {
            var localSettings = ApplicationData.Current.LocalSettings;
            localSettings.Values[USER_EMAIL_KEY] = email;
            localSettings.Values[USER_TOKEN_KEY] = userId ?? Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Only the key's presence is tested here. CheckExistingLogin also requires a non-empty
        /// string, so an empty stored value counts as logged in here but not there.
        /// </summary>
        public static bool IsUserLoggedIn()
        {
            var localSettings = ApplicationData.Current.LocalSettings;
            return localSettings.Values.ContainsKey(USER_TOKEN_KEY);
        }

        /// <summary>
        /// Removes both entries so IsUserLoggedIn and CheckExistingLogin both see no session
        /// afterwards.
        /// </summary>
        public static void Logout()
        {
            var localSettings = ApplicationData.Current.LocalSettings;
            localSettings.Values.Remove(USER_TOKEN_KEY);
            localSettings.Values.Remove(USER_EMAIL_KEY);
        }

        private bool IsValidEmail(string email)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(email)) return false;
                
                string[] parts = email.Split('@');
                if (parts.Length != 2) return false;
                
                if (string.IsNullOrWhiteSpace(parts[0]) || string.IsNullOrWhiteSpace(parts[1])) return false;
                
                if (!parts[1].Contains(".")) return false;
                
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Nothing in this class collapses ErrorBorder again, so a message stays visible until a
        /// later one replaces its text.
        /// </summary>
        private void ShowError(string message)
        {
            ErrorText.Text = message;
            ErrorBorder.Visibility = Visibility.Visible;
        }
    }
}
