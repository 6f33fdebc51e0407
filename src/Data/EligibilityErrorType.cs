/*
 * Eligibility error codes; CustomEligibilityErrorTypeConverter reads unknown codes as OTHER.
 */
namespace TortaTor.BusinessLogic.Data
{
    public enum EligibilityErrorType
    {
        CARD_TYPE,
        DAY,
        OTHER
    }
}
