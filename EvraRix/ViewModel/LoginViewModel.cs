/*
 * Sign-in flow. EntrarCommand checks the two fields, fills Model's client and device fields and
 * posts them as a password grant to the "token" endpoint. On success it copies the token data into
 * Model, stores it in UserRep, publishes this view model as App.LoginStatico, applies the theme
 * and replaces the main page with the feed. All the properties below pass straight through to
 * Model, so the stored user is the same object the screen edits.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Acr.UserDialogs;
using EvraRix.Models.Models;
using EvraRix.Services;
using EvraRix.Views.MainPage;
using Xamarin.Forms;

namespace EvraRix.ViewModel
{
    /// <summary>
    /// Sign-in screen and, once signed in, the login that App keeps in LoginStatico. Every field is
    /// kept in Model, the stored user.
    /// </summary>
    public class LoginViewModel : ViewModelBase<UserDTO>
    {
        public LoginViewModel()
        {
            // An empty field shows an alert and sends nothing. Otherwise the token is asked with
            // the same form fields that RequestService.RenewToken sends.
            EntrarCommand = new Command(async () =>
            {
                if (string.IsNullOrWhiteSpace(Login) || string.IsNullOrWhiteSpace(Senha))
                {
                    UserDialogs.Instance.Alert("Informe o login e a senha", "", "OK");
                    return;
                }
                ClientId = "YOUR_CLIENT_ID";
                ClientSecret = "YOUR_CLIENT_SECRET";
                // A fresh code is made at every sign-in attempt, so each attempt sends a new
                // device code.
                DeviceCode = Guid.NewGuid().ToString();
                DeviceType = Device.RuntimePlatform;
                // Device name, type and token travel with the request and stay in Model for the
                // stored user.
                DeviceName = Environment.MachineName;
                DeviceToken = DependencyService.Get<IOpenApp>().DeviceToken();
                var keyValues = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("grant_type", "password"),
                    new KeyValuePair<string, string>("username", Login),
                    new KeyValuePair<string, string>("password", Senha),
                    new KeyValuePair<string, string>("client_id", ClientId),
                    new KeyValuePair<string, string>("client_secret", ClientSecret),
                    new KeyValuePair<string, string>("devicecode", DeviceCode),
                    new KeyValuePair<string, string>("devicetype", DeviceType),
                    new KeyValuePair<string, string>("devicename", DeviceName),
                    new KeyValuePair<string, string>("devicetoken", DeviceToken)
                };

                // The loading dialog is shown before the await and hidden inside the main-thread
                // callback, so it closes on success and failure alike.
                UserDialogs.Instance.ShowLoading("Entrando ...");
                // ContinueWith runs on a pool thread; every step that touches dialogs, Model or
                // pages is posted to the main thread below.
                await Service.CallService<KeyValuePair<string, string>[], UserDTO>("token", keyValues.ToArray(), RequestType.POST).ContinueWith((t) =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        UserDialogs.Instance.HideLoading();
                        if (t.IsFaulted || t.IsCanceled)
                        {
                            // A cancelled call has no Exception, so the alert's message is null.
                            UserDialogs.Instance.Alert(t.Exception?.InnerException?.Message, "", "OK");
                            return;
                        }
                        // The answer holds the token and the theme; the rest is already in Model.
                        // Expiry is kept in Brasília time, as RenewToken keeps it.
                        Id = Guid.NewGuid();
                        AccessToken = t.Result.AcessToken;
                        RefreshToken = t.Result.RefreshToken;
                        Theme = t.Result.Theme;
                        Model.TokenType = t.Result.TokenType;
                        Model.ExpireIn = t.Result.ExpireIn;
                        // With an ExpireIn of 3600, the expiry is now plus one hour in UTC before
                        // the conversion.
                        TokenExpiresIn = DataUtil.ConvertToBrasiliaFromUtc(DateTime.UtcNow.AddSeconds(t.Result.ExpireIn));
                        // DataLogin, unlike the expiry, holds UTC ticks.
                        Model.DataLogin = DateTime.UtcNow.Ticks;
                        App.UOW.UserRep.Insert(Model);
                        // This is set before the page change so that FeedMainPage, built next,
                        // finds a signed-in user for its logo and bar colour.
                        App.LoginStatico = this;
                        DependencyService.Get<IOpenApp>().SetTheme(Theme);
                        NavigationService.ChangeMainPage<ViewModelBase>(typeof(FeedMainPage));
                    });
                });
            });

            // A visitor goes on to the feed without signing in, so LoginStatico stays null.
            VisitanteCommand = new Command(() => NavigationService.ChangeMainPage<ViewModelBase>(typeof(FeedMainPage)));
        }

        #region Commands
        public ICommand EntrarCommand { get; set; }
        public ICommand VisitanteCommand { get; set; }
        #endregion

        #region Properties
        /// <summary>
        /// Only Login and Senha raise change notices; the other properties raise none when set.
        /// </summary>
        public string Login
        {
            get { return Model.UserName; }
            set { Model.UserName = value; NotifyPropertyChange(nameof(Login)); }
        }
        public string Senha
        {
            get { return Model.Password; }
            set { Model.Password = value; NotifyPropertyChange(nameof(Senha)); }
        }
        public Guid Id { get => Model.Id; set => Model.Id = value; }
        public string AccessToken { get => Model.AcessToken; set => Model.AcessToken = value; }
        public string RefreshToken { get => Model.RefreshToken; set => Model.RefreshToken = value; }
        public DateTime TokenExpiresIn { get => Model.TokenExpiresIn; set => Model.TokenExpiresIn = value; }
        public string ClientId { get => Model.ClientID; set => Model.ClientID = value; }
        public string ClientSecret { get => Model.ClientSecret; set => Model.ClientSecret = value; }
        public string DeviceCode { get => Model.DeviceCode; set => Model.DeviceCode = value; }
        public string DeviceToken { get => Model.DeviceToken; set => Model.DeviceToken = value; }
        public string DeviceName { get => Model.DeviceName; set => Model.DeviceName = value; }
        public string DeviceType { get => Model.DeviceType; set => Model.DeviceType = value; }
        public string Theme { get => Model.Theme; set => Model.Theme = value; }
        #endregion
    }
}
