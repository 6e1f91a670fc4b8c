/*
 * Lists subscription types by explicit codes, with UnKnown as the zero default.
 */
namespace ObveDex.Core.Models.Enums
{
    public enum SubscriptionType
    {
        UnKnown = 0,
        EL = 1,
        FV = 2,
        KOMM = 3,
        PE = 4,
        MV = 5,
        FK = 6,
        PROD = 7
    }
}
