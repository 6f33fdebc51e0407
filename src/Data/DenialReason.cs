/*
 * Reasons a verification is denied; unrecognized reasons are read as OTHER.
 */
namespace TortaTor.BusinessLogic.Data
{
    public enum DenialReason
    {
        CARD_NOT_FOUND,
        CARD_EXPIRED,
        NOT_ELIGIBLE,
        OTHER
    }
}
