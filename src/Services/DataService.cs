/*
 * Client for the partner API: it logs in, loads the partner's discounts, verifies cards or chips
 * and reports discount use. Login tests the given credentials with its own unauthenticated client.
 * On success it stores them and empties the cache. The other API calls build a client from the
 * stored credentials through the ApiService base. Partner info is held in a Cache, so after the
 * first load callers get the stored copy at once while a fresh one is fetched in the background.
 * Credentials must be stored before those calls, which otherwise throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TortaTor.BusinessLogic.Code;
using TortaTor.BusinessLogic.Data;
using TortaTor.BusinessLogic.Interfaces;
using TortaTor.BusinessLogic.Services.Abstract;
using Serilog;

namespace TortaTor.BusinessLogic.Services
{
    public class DataService : ApiService, IDataService
    {
        /// <summary>
        /// One cache per service instance. It holds only the partner info, under the key
        /// "discounts".
        /// </summary>
        private readonly Cache _cache;
        private readonly IApplicationSettingsService _applicationSettingsService;

        public DataService(IApplicationSettingsService applicationSettingsService)
        {
            _applicationSettingsService = applicationSettingsService;
            _cache = new Cache();
        }

        /// <summary>
        /// Fixed choice of two server base URLs; the one in use is read from the settings service.
        /// </summary>
        public List<string> GetServers()
        {
            return new List<string>
                   {
                       "https://server-one.example",
                       "https://server-two.example"
                   };
        }

        public async Task<Result<bool>> Login(string username, string password, CancellationToken token)
        {
            Log.Debug("Trying to login as {user} to {server}", username, _applicationSettingsService.GetServerUrl());

            if (token != CancellationToken.None && token.IsCancellationRequested)
            {
                token.ThrowIfCancellationRequested();
            }

            var httpClient = CreateHttpClient();

            // /api/partner serves as a credentials check here. Only the status code is read and
            // the body is ignored.
            var request = new HttpRequestMessage(HttpMethod.Get, "/api/partner");
            // Basic authentication encodes "username:password" as UTF-8 and then Base64, so user a
            // with password b sends "Basic YTpi".
            var authenticationBytes = Encoding.UTF8.GetBytes($"{username}:{password}");
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(authenticationBytes));

            try
            {
                var httpResponse = await httpClient.SendAsync(request, token)
                                                   .ConfigureAwait(false);

                if (token != CancellationToken.None && token.IsCancellationRequested)
                {
                    token.ThrowIfCancellationRequested();
                }

                // Credentials are saved and the cache cleared only on a success status, so a failed
                // login keeps the credentials that worked before.
                if (httpResponse.IsSuccessStatusCode)
                {
                    _applicationSettingsService.SaveCredentials(new Credential(username, password));
                    _cache.Clear();
                }

                // Any non-success status, not only an authorization failure, maps to the
                // "LoginFailed" key.
                return httpResponse.IsSuccessStatusCode
                           ? Result<bool>.OK(true)
                           : Result<bool>.Fail("LoginFailed");
            }
            catch (Exception e) when (!(e is OperationCanceledException))
            {
                // Any exception other than cancellation, including network failures, is reported
                // as "NoInternetConnection". Cancellation propagates to the caller.
                Log.Debug(e, "Login failed");
                return Result<bool>.Fail("NoInternetConnection");
            }
        }

        public Task<PartnerInfo> GetPartnerInfoWithDiscounts(CancellationToken token)
        {
            // On a cache hit this lambda runs in the background with this call's token, so
            // cancelling that token cancels only the refresh.
            return _cache.GetAndCacheNew(async () =>
                                         {
                                             var partnerInfo = await Get<PartnerInfo>("/api/partner", token)
                                                                   .ConfigureAwait(false);

                                             // Inactive discounts are dropped before caching, so
                                             // the cache and its callers only see active ones.
                                             partnerInfo.Discounts = partnerInfo.Discounts.Where(d => d.Active)
                                                                                .ToList();

                                             return partnerInfo;
                                         },
                                         "discounts");
        }

        /// <summary>
        /// Verifies a card number against one discount. The anonymous object's names become the
        /// JSON fields cardNumber and discountId.
        /// </summary>
        public Task<Verification> VerifyByCardNumber(string cardNumber, int discountId, CancellationToken token)
        {
            return Post<Verification>("/api/verifications",
                                      new
                                      {
                                          cardNumber,
                                          discountId
                                      },
                                      token);
        }

        /// <summary>
        /// Same as the card-number overload, with chipNumber in place of cardNumber.
        /// </summary>
        public Task<Verification> VerifyByChipNumber(string chipNumber, int discountId, CancellationToken token)
        {
            return Post<Verification>("/api/verifications",
                                      new
                                      {
                                          chipNumber,
                                          discountId
                                      },
                                      token);
        }

        /// <summary>
        /// Without discountId, the field is absent from the body rather than sent as zero.
        /// </summary>
        public Task<Verification> VerifyByCardNumber(string cardNumber, CancellationToken token)
        {
            return Post<Verification>("/api/verifications",
                                      new
                                      {
                                          cardNumber
                                      },
                                      token);
        }

        public Task<Verification> VerifyByChipNumber(string chipNumber, CancellationToken token)
        {
            return Post<Verification>("/api/verifications",
                                      new
                                      {
                                          chipNumber
                                      },
                                      token);
        }

        /// <summary>
        /// Reports a use together with the amount paid. issuedOn is converted to UTC and written to
        /// the second with a literal Z, so 14:30:05 local time at UTC+2 becomes …T12:30:05Z. A null
        /// publicTransport is sent as JSON null.
        /// </summary>
        public Task<Receipt> ReportDiscountUsage(
            int discountId,
            int verificationId,
            DateTime issuedOn,
            decimal amountPaid,
            PublicTransport publicTransport,
            CancellationToken token
        )
        {
            return Post<Receipt>("/api/receipts",
                                 new
                                 {
                                     discountId,
                                     verificationId,
                                     issuedOn = issuedOn.ToUniversalTime()
                                                        .ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'Z'"),
                                     amountPaid,
                                     publicTransport
                                 },
                                 token);
        }

        /// <summary>
        /// Same report without amountPaid, which is then left out of the body entirely.
        /// </summary>
        public Task<Receipt> ReportDiscountUsage(
            int discountId,
            int verificationId,
            DateTime issuedOn,
            PublicTransport publicTransport,
            CancellationToken token
        )
        {
            return Post<Receipt>("/api/receipts",
                                 new
                                 {
                                     discountId,
                                     verificationId,
                                     issuedOn = issuedOn.ToUniversalTime()
                                                        .ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'Z'"),
                                     publicTransport
                                 },
                                 token);
        }

        /// <summary>
        /// A new HttpClient is built per call, with the base address read from settings each time,
        /// so a changed server takes effect on the next request. Relative paths such as
        /// /api/partner resolve against it, and a leading slash replaces any path the base URL has.
        /// </summary>
        protected override HttpClient CreateHttpClient()
        {
            var httpClient = new HttpClient
                             {
                                 BaseAddress = new Uri(_applicationSettingsService.GetServerUrl())
                             };

            httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Accept", "application/json");

            // max-age=0 and no-cache ask caches along the way not to answer from a stored
            // response, so each call reaches the server.
            httpClient.DefaultRequestHeaders.CacheControl = new CacheControlHeaderValue
                                                            {
                                                                MaxAge = TimeSpan.Zero
                                                            };

            httpClient.DefaultRequestHeaders.Add("Cache-Control", "no-cache");

            return httpClient;
        }

        protected override HttpClient CreateAuthenticatedHttpClient()
        {
            // Credentials are read on every call, so the ones saved by the latest successful Login
            // are used.
            var credential = _applicationSettingsService.GetCredentials();

            if (credential == null)
            {
                // This is thrown before any request is built, so API calls made before credentials
                // are saved fail here.
                throw new ApplicationException("Cannot call the API without credentials");
            }

            var httpClient = CreateHttpClient();
            var authenticationBytes = Encoding.UTF8.GetBytes($"{credential.Username}:{credential.Password}");

            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(authenticationBytes));

            return httpClient;
        }
    }
}
