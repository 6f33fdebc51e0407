/*
 * Runs DataService end to end against the PartnerApi server. Each test starts that server from
 * test-partner.json on a loopback port chosen by the system, and two tests need no server at all.
 * Each DataService gets its own in-memory Settings and logs in before the call under test. The
 * assertions depend on the users, cards and discounts in that data file. Verifications and
 * receipts live in lists created per started server, so tests never see each other's records.
 */
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json;
using TortaTor.BusinessLogic.Code;
using TortaTor.BusinessLogic.Data;
using TortaTor.BusinessLogic.Interfaces;
using TortaTor.BusinessLogic.Services;
using TortaTor.BusinessLogic.Services.Exceptions;
using Xunit;

namespace TortaTor.BusinessLogic.Tests;

/// <summary>
/// DataService as a caller joins it, against the stand-in server on a free loopback port.
/// </summary>
public class DataServiceTests
{
    /// <summary>
    /// Holds the credential only in this instance, so each new Settings starts with none saved.
    /// </summary>
    private class Settings(string serverUrl) : IApplicationSettingsService
    {
        private Credential _credential;

        public string GetServerUrl() => serverUrl;

        public void SaveCredentials(Credential credential) => _credential = credential;

        public Credential GetCredentials() => _credential;
    }

    /// <summary>
    /// Port 0 lets the system pick a free port. Start has already started the server, so
    /// server.Urls gives the address actually bound. The data file path is relative to the working
    /// directory.
    /// </summary>
    private static WebApplication StartServer() => PartnerApi.PartnerApiServer.Start("http://127.0.0.1:0", "test-partner.json");

    private static async Task<IDataService> LogIn(WebApplication server)
    {
        IDataService dataService = new DataService(new Settings(server.Urls.First()));
        Assert.True((await dataService.Login("user", "secret", default)).Value);
        return dataService;
    }

    [Fact]
    public async Task Login_SucceedsOrNamesTheFailure()
    {
        // await using stops and disposes the server when the test ends.
        await using var server = StartServer();
        var url = server.Urls.First();

        var dataService = new DataService(new Settings(url));
        Assert.True((await dataService.Login("user", "secret", default)).Success);
        // The same instance is used after a failed attempt. The next line expects the earlier good
        // login to still serve requests.
        Assert.Equal("LoginFailed", (await dataService.Login("user", "wrong", default)).Error);
        Assert.NotNull(await dataService.GetPartnerInfoWithDiscounts(default));
        var accented = new DataService(new Settings(url));
        // Passes only if non-ASCII credentials reach the server UTF-8 encoded, since the server
        // decodes the Basic header with UTF-8.
        Assert.True((await accented.Login("Šárka", "heslo€", default)).Success);
        Assert.NotNull(await accented.GetPartnerInfoWithDiscounts(default));
        // Nothing listens on port 1, so the connection is refused, and the expected error name is
        // NoInternetConnection.
        Assert.Equal("NoInternetConnection", (await new DataService(new Settings("http://127.0.0.1:1")).Login("user", "secret", default)).Error);
    }

    [Fact]
    public async Task GetPartnerInfoWithDiscounts_ReadsActiveDiscountsThenAnswersFromTheCache()
    {
        // Not await using, since the server is stopped and disposed by hand midway.
        var server = StartServer();
        var dataService = await LogIn(server);

        var partner = await dataService.GetPartnerInfoWithDiscounts(default);
        Assert.Equal(new long[] { 1, 2 }, partner.Discounts.Select(d => d.Id));
        var discount = partner.Discounts[0];
        Assert.Equal(DiscountType.PERCENTAGE, discount.Type);
        Assert.Equal(new[] { DayOfWeek.Monday, DayOfWeek.Friday }, discount.Restrictions.Days);
        // Times come out as hh:mm strings, the form CustomTimeRestrictionConverter produces.
        Assert.Equal(("08:30", "17:00"), (discount.Restrictions.TimeFrom, discount.Restrictions.TimeTo));
        Assert.Equal(new[] { "PART_TIME" }, discount.CardTypes);

        await server.StopAsync();
        await server.DisposeAsync();
        // With the server gone, only a cached answer can satisfy this, and it must be the very
        // same object.
        Assert.Same(partner, await dataService.GetPartnerInfoWithDiscounts(default));
    }

    [Fact]
    public async Task VerifyByCardNumber_AllowsOrNamesTheEligibilityError()
    {
        await using var server = StartServer();
        var dataService = await LogIn(server);

        var allowed = await dataService.VerifyByCardNumber("C1", 2, default);
        Assert.Equal((VerificationResult.ALLOWED, "FULL TIME", 2), (allowed.Result, allowed.CardType, allowed.DiscountId));

        // Discount 1 accepts only PART_TIME cards while C1 is FULL TIME, so the server adds
        // CARD_TYPE. Contains also tolerates an extra DAY error on days outside Monday and Friday.
        var denied = await dataService.VerifyByCardNumber("C1", 1, default);
        Assert.Equal((VerificationResult.DENIED, DenialReason.NOT_ELIGIBLE), (denied.Result, denied.Reason));
        Assert.Contains(denied.EligibilityErrors, e => e.Code == EligibilityErrorType.CARD_TYPE);
    }

    [Fact]
    public async Task VerifyByChipNumber_AndWithoutDiscountId()
    {
        await using var server = StartServer();
        var dataService = await LogIn(server);

        var byChip = await dataService.VerifyByChipNumber("H1", 2, default);
        Assert.Equal(("H1", "CHIP_NUMBER", 2, VerificationResult.ALLOWED), (byChip.ChipNumber, byChip.Mode, byChip.DiscountId, byChip.Result));

        // Here default is the CancellationToken, so this is the overload without a discount id.
        // The server then omits discountId from its answer, and the test expects 0.
        var byChipOnly = await dataService.VerifyByChipNumber("H1", default);
        Assert.Equal(("H1", 0, VerificationResult.ALLOWED), (byChipOnly.ChipNumber, byChipOnly.DiscountId, byChipOnly.Result));

        var byCardOnly = await dataService.VerifyByCardNumber("C1", default);
        Assert.Equal(("C1", "CARD_NUMBER", VerificationResult.ALLOWED), (byCardOnly.CardNumber, byCardOnly.Mode, byCardOnly.Result));
    }

    [Fact]
    public async Task ReportDiscountUsage_GivesReceiptAndWantsTheAmountWhenThePartnerReportsIt()
    {
        await using var server = StartServer();
        var dataService = await LogIn(server);
        var verification = await dataService.VerifyByCardNumber("C1", 2, default);
        var issuedOn = new DateTime(2026, 12, 13, 14, 5, 0, DateTimeKind.Utc);

        var receipt = await dataService.ReportDiscountUsage(2, verification.Id, issuedOn, 12.5m, new PublicTransport { From = "A", To = "B" }, default);
        Assert.Equal((2, verification.Id, issuedOn, 12.5, "B"),
                     (receipt.DiscountId, receipt.VerificationId, receipt.IssuedOn, receipt.AmountPaid, receipt.PublicTransport.To));

        // With five arguments the overload without an amount is chosen, and null is the route. The
        // server rejects a missing amount with one error at path amountPaid when the partner has
        // amountPaidReporting set.
        var e = await Assert.ThrowsAsync<ApiException>(() => dataService.ReportDiscountUsage(2, verification.Id, issuedOn, null, default));
        Assert.Equal("amountPaid", Assert.Single(e.Errors).Path);
    }

    [Fact]
    public async Task GetAndPost_BeforeLogin_Throw()
    {
        var dataService = new DataService(new Settings("http://127.0.0.1:1"));

        // xUnit's ThrowsAsync wants exactly ApplicationException; a derived type fails the
        // assertion.
        await Assert.ThrowsAsync<ApplicationException>(() => dataService.GetPartnerInfoWithDiscounts(default));
        await Assert.ThrowsAsync<ApplicationException>(() => dataService.VerifyByCardNumber("C1", default));
    }

    [Fact]
    public async Task VerifyByCardNumber_UnknownCard_IsNotFound()
    {
        await using var server = StartServer();
        var dataService = await LogIn(server);

        // With no matching card, the server skips the validity and eligibility checks and answers
        // CARD_NOT_FOUND.
        var verification = await dataService.VerifyByCardNumber("nope", default);
        Assert.Equal((VerificationResult.DENIED, DenialReason.CARD_NOT_FOUND), (verification.Result, verification.Reason));
    }

    [Fact]
    public void Converters_ReadNullsAndUnknownValues()
    {
        // No server is needed here. A JSON null keeps Reason null, while unknown text such as
        // "STOLEN" becomes OTHER.
        Assert.Null(JsonConvert.DeserializeObject<Verification>("{\"reason\": null}").Reason);
        Assert.Equal(DenialReason.OTHER, JsonConvert.DeserializeObject<Verification>("{\"reason\": \"STOLEN\"}").Reason);
        Assert.Null(JsonConvert.DeserializeObject<Verification>("{\"cardType\": null}").CardType);
        var restriction = JsonConvert.DeserializeObject<Restriction>("{\"days\": null, \"timeFrom\": null}");
        // Null days are read as an empty collection, not as null.
        Assert.Empty(restriction.Days);
        Assert.Null(restriction.TimeFrom);
        Assert.Equal(DiscountType.OTHER, JsonConvert.DeserializeObject<Discount>("{\"type\": \"GIFT\"}").Type);
        Assert.Equal(EligibilityErrorType.OTHER, JsonConvert.DeserializeObject<EligibilityError>("{\"code\": \"AGE\"}").Code);
    }

    [Fact]
    public void City_ComparesByNameAndRejectsNegativePopulation()
    {
        // The test expects City to drop diacritics from its name, to compare equal by name alone
        // (also to a plain string), and to reject a negative population.
        var city = new City("České Budějovice", 94000);

        Assert.Equal("Ceske Budejovice", city.NameNoDiacritics);
        Assert.True(city.Equals(new City("České Budějovice", 1)));
        Assert.True(city.Equals("České Budějovice"));
        Assert.False(city.Equals(new City("Brno", 94000)));
        Assert.Throws<ArgumentOutOfRangeException>(() => new City("Brno", -1));
    }
}
