// The caller's part: hands DataService a settings service and runs one job through IDataService.
// dotnet run --project example -- SERVER_URL USERNAME PASSWORD COMMAND [ARGS]
using TortaTor.BusinessLogic.Code;
using TortaTor.BusinessLogic.Data;
using TortaTor.BusinessLogic.Interfaces;
using TortaTor.BusinessLogic.Services;
using TortaTor.BusinessLogic.Services.Exceptions;

// Four arguments are the minimum: server URL, username, password and command. Anything after the
// command is read by position (args[4], args[5]) or through Option.
if (args.Length < 4)
{
    Console.Error.WriteLine("usage: SERVER_URL USERNAME PASSWORD servers|discounts|verify-card|verify-chip|report [ARGS]");
    return 1;
}

// Settings keeps the credentials only in memory, so nothing is kept between runs.
IDataService dataService = new DataService(new Settings(args[0]));
var token = CancellationToken.None;
var login = await dataService.Login(args[1], args[2], token);
// Login reports failure as a Result with an error name instead of throwing; the name is printed
// and the exit code is 1.
if (!login.Success)
{
    Console.WriteLine(login.Error);
    return 1;
}

// Gives the argument after the first occurrence of name, or null when the name is absent or is the
// last argument. With "report 2 1 --amount 12.5" after the three connection arguments,
// Option("--amount") finds index 6 and returns args[7], "12.5".
string Option(string name) => Array.IndexOf(args, name) is var i and >= 0 && i + 1 < args.Length ? args[i + 1] : null;

// Only ApiException is handled here. A bad number in int.Parse or decimal.Parse, or a missing
// positional argument, ends the program with an unhandled exception.
try
{
    switch (args[3])
    {
        case "servers":
            dataService.GetServers().ForEach(Console.WriteLine);
            break;
        case "discounts":
            var partner = await dataService.GetPartnerInfoWithDiscounts(token);
            Console.WriteLine($"{partner.Name}, amount paid reporting: {partner.AmountPaidReporting}");
            foreach (var d in partner.Discounts)
            {
                // Each list may be null, so ?? [] prints an empty part instead of failing.
                // TimeFrom and TimeTo print empty when a discount has no restrictions.
                Console.WriteLine($"{d.Id} {d.Name}: {d.Type} {d.Value}, card types: {string.Join(", ", d.CardTypes ?? [])}, " +
                                  $"days: {string.Join(", ", d.Restrictions?.Days ?? [])}, time: {d.Restrictions?.TimeFrom}-{d.Restrictions?.TimeTo}, " +
                                  $"names: {string.Join(", ", (d.DiscountL10ns ?? []).Select(l => $"{l.LanguageCode} {l.Name}"))}");
            }
            break;
        case "verify-card":
        case "verify-chip":
            var byCard = args[3] == "verify-card";
            // When a sixth argument is given, it is parsed as the discount id, as in "verify-card
            // C1 2". When only the number is given, the overload without a discount id checks the
            // card alone.
            var verification = args.Length > 5
                                   ? await (byCard ? dataService.VerifyByCardNumber(args[4], int.Parse(args[5]), token) : dataService.VerifyByChipNumber(args[4], int.Parse(args[5]), token))
                                   : await (byCard ? dataService.VerifyByCardNumber(args[4], token) : dataService.VerifyByChipNumber(args[4], token));
            Console.WriteLine($"verification {verification.Id}: {verification.Result} {verification.Reason}, card type: {verification.CardType}, " +
                              $"valid {verification.ValidFrom} to {verification.ValidTo}, " +
                              $"eligibility errors: {string.Join(", ", (verification.EligibilityErrors ?? []).Select(e => e.Code))}");
            break;
        case "report":
            // A route is sent with the report only when --from or --to is given; the other end may
            // stay null.
            var route = Option("--from") != null || Option("--to") != null ? new PublicTransport { From = Option("--from"), To = Option("--to") } : null;
            // args[4] is the discount id and args[5] the verification id. --amount selects the
            // overload that also reports the amount paid, and the issue time comes from the local
            // clock.
            var receipt = Option("--amount") is { } amount
                              ? await dataService.ReportDiscountUsage(int.Parse(args[4]), int.Parse(args[5]), DateTime.Now, decimal.Parse(amount), route, token)
                              : await dataService.ReportDiscountUsage(int.Parse(args[4]), int.Parse(args[5]), DateTime.Now, route, token);
            Console.WriteLine($"receipt {receipt.Id}: discount {receipt.DiscountId}, verification {receipt.VerificationId}, issued on {receipt.IssuedOn:u}, " +
                              $"amount paid {receipt.AmountPaid}, route: {receipt.PublicTransport?.From} - {receipt.PublicTransport?.To}");
            break;
        default:
            Console.Error.WriteLine($"unknown command {args[3]}");
            return 1;
    }
}
catch (ApiException e)
{
    // The message is printed first, then each field error as path and message. Errors may be null.
    Console.WriteLine(e.Message);
    (e.Errors ?? []).ForEach(error => Console.WriteLine($"{error.Path}: {error.Message}"));
    return 1;
}

return 0;

/// <summary>
/// The plainest settings service: the server URL from the command line, the credentials in memory.
/// </summary>
class Settings(string serverUrl) : IApplicationSettingsService
{
    /// <summary>
    /// Null until the library saves credentials through SaveCredentials.
    /// </summary>
    private Credential _credential;

    public string GetServerUrl() => serverUrl;

    public void SaveCredentials(Credential credential) => _credential = credential;

    public Credential GetCredentials() => _credential;
}
