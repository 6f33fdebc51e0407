/*
 * Outcome of a verification; a DENIED answer can carry a DenialReason.
 */
namespace TortaTor.BusinessLogic.Data
{
    public enum VerificationResult
    {
        ALLOWED,
        DENIED
    }
}
