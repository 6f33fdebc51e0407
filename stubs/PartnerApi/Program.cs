// Stand-in for the partner JSON API, which cannot be had here: it answers only what DataService
// calls, from a JSON data file, and keeps verifications and receipts in memory.
using System.Globalization;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace PartnerApi;

/// <summary>
/// Both the request body and the answer: the server fills in the rest.
/// </summary>
public record Verification(int Id, DateTime CreatedOn, string CardNumber, string ChipNumber, string Mode, int? DiscountId,
                           string Result, string Reason, string CardType, string ValidFrom, string ValidTo, JsonArray EligibilityErrors);

public record Receipt(int Id, DateTime CreatedOn, int DiscountId, int VerificationId, DateTime IssuedOn, decimal? AmountPaid,
                      JsonObject PublicTransport);

public static class PartnerApiServer
{
    public static void Main(string[] args)
    {
        Start(args.Length > 0 ? args[0] : "http://127.0.0.1:5080",
              args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "partner.json"))
            .WaitForShutdown();
    }

    /// <summary>
    /// Serves the data file at url until the returned application is stopped or disposed.
    /// </summary>
    public static WebApplication Start(string url, string dataFile)
    {
        var data = JsonNode.Parse(File.ReadAllText(dataFile));
        var partner = data["partner"];
        var discounts = partner["discounts"].AsArray();
        var verifications = new List<Verification>();
        var receipts = new List<Receipt>();

        var builder = WebApplication.CreateBuilder();
        builder.WebHost.UseUrls(url);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull);
        var app = builder.Build();

        app.Use(async (context, next) =>
        {
            var header = context.Request.Headers.Authorization.ToString();
            var pair = header.StartsWith("Basic ") ? Encoding.UTF8.GetString(Convert.FromBase64String(header[6..])) : null;
            if (data["users"].AsArray().Any(u => $"{u["username"]}:{u["password"]}" == pair))
            {
                await next();
                return;
            }

            context.Response.StatusCode = 401;
            await context.Response.WriteAsJsonAsync(new { message = "Wrong username or password" });
        });

        app.MapGet("/api/partner", () => partner);

        app.MapPost("/api/verifications", (Verification request) =>
        {
            var byChip = request.CardNumber == null;
            var number = byChip ? request.ChipNumber : request.CardNumber;
            if (string.IsNullOrEmpty(number))
            {
                return Invalid("cardNumber", "A card or chip number is required");
            }

            var discount = discounts.FirstOrDefault(d => (int)d["id"] == request.DiscountId);
            if (request.DiscountId != null && discount == null)
            {
                return Invalid("discountId", "No such discount");
            }

            var card = data["cards"].AsArray().FirstOrDefault(c => (string)c[byChip ? "chipNumber" : "cardNumber"] == number);
            var today = DateOnly.FromDateTime(DateTime.Today);
            var errors = new JsonArray();
            string reason = null;
            if (card == null)
            {
                reason = "CARD_NOT_FOUND";
            }
            else if (today < Date(card["validFrom"]) || today > Date(card["validTo"]))
            {
                reason = "CARD_EXPIRED";
            }
            else if (discount != null)
            {
                if (Lacks(discount["cardTypes"], (string)card["cardType"]))
                {
                    errors.Add(new JsonObject { ["code"] = "CARD_TYPE" });
                }

                if (Lacks(discount["restrictions"]?["days"], today.DayOfWeek.ToString()))
                {
                    errors.Add(new JsonObject { ["code"] = "DAY" });
                }

                reason = errors.Count > 0 ? "NOT_ELIGIBLE" : null;
            }

            lock (verifications)
            {
                var verification = request with
                {
                    Id = verifications.Count + 1,
                    CreatedOn = DateTime.UtcNow,
                    Mode = byChip ? "CHIP_NUMBER" : "CARD_NUMBER",
                    Result = reason == null ? "ALLOWED" : "DENIED",
                    Reason = reason,
                    CardType = (string)card?["cardType"],
                    ValidFrom = (string)card?["validFrom"],
                    ValidTo = (string)card?["validTo"],
                    EligibilityErrors = errors
                };
                verifications.Add(verification);
                return Results.Ok(verification);
            }
        });

        app.MapPost("/api/receipts", (Receipt request) =>
        {
            lock (verifications)
            {
                if (verifications.ElementAtOrDefault(request.VerificationId - 1)?.Result != "ALLOWED")
                {
                    return Invalid("verificationId", "No allowed verification with this id");
                }
            }

            if (discounts.All(d => (int)d["id"] != request.DiscountId))
            {
                return Invalid("discountId", "No such discount");
            }

            if ((bool?)partner["amountPaidReporting"] == true && request.AmountPaid == null)
            {
                return Invalid("amountPaid", "The amount paid is required");
            }

            lock (receipts)
            {
                var receipt = request with { Id = receipts.Count + 1, CreatedOn = DateTime.UtcNow };
                receipts.Add(receipt);
                return Results.Ok(receipt);
            }
        });

        app.StartAsync().GetAwaiter().GetResult();
        return app;
    }

    private static IResult Invalid(string path, string message) =>
        Results.BadRequest(new { message = "Invalid request", errors = new[] { new { path, message } } });

    private static DateOnly Date(JsonNode value) => DateOnly.Parse((string)value, CultureInfo.InvariantCulture);

    /// <summary>
    /// True when the list has entries and none of them is the value, ignoring case.
    /// </summary>
    private static bool Lacks(JsonNode list, string value) =>
        list is JsonArray { Count: > 0 } array && !array.Any(v => string.Equals((string)v, value, StringComparison.OrdinalIgnoreCase));
}
