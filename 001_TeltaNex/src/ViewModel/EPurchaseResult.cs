/*
 * Outcomes a purchase or consume operation can report, including connection, unsupported and
 * unknown errors.
 */
namespace TeltaNex.ViewModel
{
    public enum EPurchaseResult
    {
        ConnectionError,
        AlreadyPurchased,
        PurchaseFailed,
        PurchaseSuccessful,
        NotSupported,
        ConsumeSuccessful,
        ConsumeFailed,
        UnknownError

    }
}
