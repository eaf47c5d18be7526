/*
 * Sends HTTP calls to the web API and keeps the logged-in user's access token current. When a user
 * is logged in and the stored expiry has passed, CallService first runs RenewToken, which posts
 * the refresh token to the token endpoint and writes the new tokens into App.LoginStatico. It then
 * issues the request through RequestAsync, which creates a new HttpClient for each call, adds the
 * bearer token, encodes the body and turns any failure into one generic exception.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using EvraRix.Business;
using EvraRix.Models.Models;
using EvraRix.Models.Service;
using Xamarin.Forms;

namespace EvraRix.Services
{
    public class RequestService
    {
        private const string BaseURL = "https://app.mobile-school.example";

        /// <summary>
        /// The fixed base address, unless the EVRARIX_API_URL environment variable names another.
        /// </summary>
        public static string BaseAddress => Environment.GetEnvironmentVariable("EVRARIX_API_URL") ?? BaseURL;

        /// <summary>
        /// Resolved once from the DependencyService. The current time and the stored expiry both
        /// pass through its ConvertToBrasiliaFromUtc, so TokenIsValid compares like with like.
        /// </summary>
        private IDataUtil DataUtil;

        public RequestService()
        {
            DataUtil = DependencyService.Get<IDataUtil>();
        }

        /// <summary>
        /// Método para fazer chamadas dos serviços de requisição em API
        /// </summary>
        /// <param name="URL">Endpoint do serviço que será consumido</param>
        /// <param name="sender">Entidade processador pelo serviço</param>
        /// <param name="requestType">Indica como será o método da requisição</param>
        public async Task<TResult> CallService<T, TResult>(string URL, T sender, RequestType requestType)
        {
            // Renewal runs only for a logged-in user. With no LoginStatico, the request goes out
            // without renewal and without an Authorization header.
            if (App.LoginStatico != null && !TokenIsValid())
            {
                TResult returnValue = default(TResult);
                // The async continuation yields a Task<Task>, and Unwrap makes the await wait for
                // the inner request, so returnValue is set before it is returned. A failed or
                // cancelled renewal becomes a new exception with a fixed message.
                await RenewToken().ContinueWith(async t =>
                {
                    if (t.IsFaulted || t.IsCanceled)
                        throw new Exception("Erro ao renovar o token de acesso");
                    else
                        returnValue = await RequestAsync<T, TResult>(URL, sender, requestType).ConfigureAwait(false);
                }).Unwrap();
                return returnValue;
            }
            else
                return await RequestAsync<T, TResult>(URL, sender, requestType).ConfigureAwait(false);
        }

        private async Task RenewToken()
        {
            // RequestAsync form-encodes KeyValuePair arrays, so this goes out as a form body.
            // Every value comes from App.LoginStatico, which must be set.
            var keyValues = new List<KeyValuePair<String, String>>
            {
                new KeyValuePair<string, string>("grant_type", "refresh_token"),
                new KeyValuePair<string, string>("client_id", "YOUR_CLIENT_ID"),
                new KeyValuePair<string, string>("client_secret", "YOUR_CLIENT_SECRET"),
                new KeyValuePair<string, string>("devicecode", App.LoginStatico.DeviceCode),
                new KeyValuePair<string, string>("devicetype", App.LoginStatico.DeviceType),
                new KeyValuePair<string, string>("devicename", App.LoginStatico.DeviceName),
                new KeyValuePair<string, string>("devicetoken", App.LoginStatico.DeviceToken),
                new KeyValuePair<string, string>("refresh_token", App.LoginStatico.RefreshToken)
            };

            await RequestAsync<KeyValuePair<string, string>[], UserDTO>("token",
                                                                    keyValues.ToArray(),
                                                                    RequestType.POST)
                                        .ContinueWith(t =>
                                        {
                                            if (t.IsFaulted || t.IsCanceled)
                                                throw new Exception("Falha ao renovar o token de acesso");
                                            else
                                            {
                                                // Expiry is now plus ExpireIn seconds. For example,
                                                // ExpireIn 3600 keeps the token valid for one hour
                                                // from this moment.
                                                App.LoginStatico.TokenExpiresIn = DataUtil.ConvertToBrasiliaFromUtc(DateTime.UtcNow.AddSeconds(t.Result.ExpireIn));
                                                App.LoginStatico.AccessToken = t.Result.AcessToken;
                                                App.LoginStatico.RefreshToken = t.Result.RefreshToken;
                                                App.LoginStatico.Model.TokenType = t.Result.TokenType;
                                                App.LoginStatico.Model.AcessToken = t.Result.AcessToken;
                                                App.LoginStatico.Model.RefreshToken = t.Result.RefreshToken;
                                                App.LoginStatico.Model.ExpireIn = t.Result.ExpireIn;
                                                App.LoginStatico.Model.TokenExpiresIn = DataUtil.ConvertToBrasiliaFromUtc(DateTime.UtcNow.AddSeconds(t.Result.ExpireIn));
                                                // The new token values go both into LoginStatico and
                                                // into its Model, and the Model is then passed to
                                                // the user repository.
                                                App.UOW.UserRep.Update(App.LoginStatico.Model);
                                            }
                                        });
        }

        private async Task<TResult> RequestAsync<T, TResult>(string URL, T Sender, RequestType requestType = RequestType.GET, String contentType = "application/json")
        {
            var returnValue = default(TResult);
            try
            {
                using (var client = new HttpClient())
                {
                    HttpResponseMessage response = null;
                    client.BaseAddress = new Uri(BaseAddress);
                    // Uri gives a host-only address a trailing slash, so a relative endpoint such
                    // as "token" is appended directly after it.
                    URL = $"{client.BaseAddress}{URL}";

                    // The bearer header is added whenever a user is logged in, and that includes
                    // the renewal request itself.
                    if (App.LoginStatico != null)
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", App.LoginStatico.AccessToken);

                    if (requestType == RequestType.GET)
                        response = await client.GetAsync(URL).ConfigureAwait(false);
                    else
                    {
                        var jsonContent = JsonHelper<T>.ObjectToJson(Sender);
                        HttpContent httpContent = null;
                        // Key-value pair arrays are sent form-urlencoded. Any other body is sent
                        // as JSON text with the given content type.
                        if (Sender is KeyValuePair<String, String>[])
                            httpContent = new FormUrlEncodedContent(Sender as KeyValuePair<String, String>[]);
                        else
                            httpContent = new StringContent(jsonContent, Encoding.UTF8, contentType);

                        response = await client.PostAsync(URL, httpContent).ConfigureAwait(false);
                    }

                    if (response.IsSuccessStatusCode)
                        returnValue = JsonHelper<TResult>.JsonToObject(await response.Content.ReadAsStringAsync());
                    else
                    {
                        // The catch below catches these status-specific exceptions, so callers get
                        // its fixed message and not these ones.
                        switch (response.StatusCode)
                        {
                            case System.Net.HttpStatusCode.RequestTimeout:
                                throw new Exception("Tempo limite atingido");
                            case System.Net.HttpStatusCode.BadRequest:
                                throw new Exception("Serviço não encontrado");
                            case System.Net.HttpStatusCode.InternalServerError:
                                throw new Exception("Serviço indisponível no momento");
                            default:
                                throw new Exception("Falha no acesso!");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Each exception from the try block is reported to App Center and replaced by one
                // generic exception, so its original type and message do not reach the caller.
                Crashes.TrackError(ex);
                throw new Exception("Ocorreu um erro ao acessar o serviço da web");
            }
            return returnValue;
        }

        private bool TokenIsValid()
        {
            // Returns true while the converted current time is before the stored expiry; equal
            // times count as expired.
            return DataUtil.ConvertToBrasiliaFromUtc(DateTime.UtcNow) < App.LoginStatico.TokenExpiresIn;
        }        
    }
}
