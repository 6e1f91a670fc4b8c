/*
 * Lists data sources; UnKnown is 0, so an unset value reads as unknown.
 */
namespace ObveDex.Core.Models.Enums
{
    public enum Source
    {
        UnKnown = 0,
        All,
        XLN,
        DFV,
        DPE
    }
}
