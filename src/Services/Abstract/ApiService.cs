/*
 * Base class for services that call a JSON HTTP API. Subclasses supply the HttpClient instances,
 * and Get and Post both go through one private method. That method builds the request, sends it
 * with an authenticated client, and turns the reply into a typed result or an ApiException.
 * Cancellation is checked before the request is built, before it is sent, and again after the body
 * is read. On a failure status no value is returned; the error body is parsed and thrown instead.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TortaTor.BusinessLogic.Services.Exceptions;
using TortaTor.BusinessLogic.Services.Responses;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Serilog;

namespace TortaTor.BusinessLogic.Services.Abstract
{
    public abstract class ApiService
    {
        /// <summary>
        /// The plain client is for calls that set their own credentials. Every Get and Post uses
        /// the authenticated variant.
        /// </summary>
        protected abstract HttpClient CreateHttpClient();
        protected abstract HttpClient CreateAuthenticatedHttpClient();

        protected Task<T> Get<T>(string url, CancellationToken token) => GetResponse<T>(url, HttpMethod.Get, null, token);

        protected Task<T> Post<T>(string url, object parameters, CancellationToken token) => GetResponse<T>(url, HttpMethod.Post, parameters, token);

        private async Task<T> GetResponse<T>(string url, HttpMethod method, object parameters, CancellationToken token)
        {
            Log.Debug("{method} call {url} with {@parameters}", method, url, parameters);

            if (token != CancellationToken.None && token.IsCancellationRequested)
            {
                token.ThrowIfCancellationRequested();
            }

            // A new authenticated client is requested on each call, so a change of stored
            // credentials applies to the next request. If the subclass throws for missing
            // credentials, nothing is sent.
            var httpClient = CreateAuthenticatedHttpClient();

            HttpRequestMessage request;
            if (method == HttpMethod.Get)
            {
                request = new HttpRequestMessage(HttpMethod.Get, url);
            }
            else if (method == HttpMethod.Post)
            {
                // The body is serialized with camel-case names, so a property named DiscountId
                // goes out as discountId.
                request = new HttpRequestMessage(HttpMethod.Post, url)
                          {
                              Content = new StringContent(JsonConvert.SerializeObject(parameters,
                                                                                      new JsonSerializerSettings
                                                                                      {
                                                                                          ContractResolver = new CamelCasePropertyNamesContractResolver()
                                                                                      }),
                                                          Encoding.UTF8,
                                                          "application/json")
                          };
            }
            else
            {
                Log.Error("Trying to use invalid method {method} when calling {url} with {@parameters}", method, url, parameters);
                throw new ApplicationException($"Method {method} not supported");
            }

            if (token != CancellationToken.None && token.IsCancellationRequested)
            {
                token.ThrowIfCancellationRequested();
            }

            var httpResponse = await httpClient.SendAsync(request, token)
                                               .ConfigureAwait(false);

            var responseString = await httpResponse.Content.ReadAsStringAsync()
                                                   .ConfigureAwait(false);

            if (token != CancellationToken.None && token.IsCancellationRequested)
            {
                token.ThrowIfCancellationRequested();
            }

            if (!httpResponse.IsSuccessStatusCode)
            {
                // The error body is expected in ErrorResponse shape; its Message and Errors end up
                // on the thrown ApiException.
                var errorResponse = JsonConvert.DeserializeObject<ErrorResponse>(responseString);

                Log.Information("Calling {url} with {@parameters} failed with {@errors}", url, parameters, errorResponse);

                throw new ApiException(errorResponse, null);
            }

            // A success body is deserialized with default settings, not the camel-case settings
            // used for sending.
            return JsonConvert.DeserializeObject<T>(responseString);
        }
    }
}
