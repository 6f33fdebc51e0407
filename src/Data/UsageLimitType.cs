/*
 * NONE is declared first, so it is the zero default value.
 */
namespace TortaTor.BusinessLogic.Data
{
    public enum UsageLimitType
    {
        NONE,
        DAY,
        WEEK,
        MONTH,
        YEAR
    }
}
