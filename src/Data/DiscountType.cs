/*
 * Kinds of discount value; CustomDiscountTypeConverter reads unknown kinds as OTHER.
 */
namespace TortaTor.BusinessLogic.Data
{
    public enum DiscountType
    {
        PERCENTAGE,
        AMOUNT,
        OTHER
    }
}
