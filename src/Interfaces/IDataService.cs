/*
 * Defines the calls a caller makes: log in, read the partner with its discounts, verify a card or
 * chip number, and report a discount's use. Login returns failure as a Result, while the other
 * calls return the answer directly. The tests expect ApiException when the server rejects a
 * request, and ApplicationException when no login has happened. The overloads without discountId
 * verify the card alone; those without amountPaid report no amount.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TortaTor.BusinessLogic.Code;
using TortaTor.BusinessLogic.Data;

namespace TortaTor.BusinessLogic.Interfaces
{
    public interface IDataService
    {
        List<string> GetServers();

        Task<Result<bool>> Login(string username, string password, CancellationToken token);

        Task<PartnerInfo> GetPartnerInfoWithDiscounts(CancellationToken token);

        Task<Verification> VerifyByCardNumber(string cardNumber, int discountId, CancellationToken token);

        Task<Verification> VerifyByChipNumber(string chipNumber, int discountId, CancellationToken token);

        Task<Verification> VerifyByCardNumber(string cardNumber, CancellationToken token);

        Task<Verification> VerifyByChipNumber(string chipNumber, CancellationToken token);

        Task<Receipt> ReportDiscountUsage(int discountId, int verificationId, DateTime issuedOn, decimal amountPaid, PublicTransport publicTransport, CancellationToken token);

        Task<Receipt> ReportDiscountUsage(int discountId, int verificationId, DateTime issuedOn, PublicTransport publicTransport, CancellationToken token);
    }
}
