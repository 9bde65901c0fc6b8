/*
 * The kinds of build; CoreLibSettings picks Prod as current.
 */
namespace PrinoNo.CoreLib.Enumerations
{
    public enum BuildKind
    {
        Dev,
        PreProd,
        Prod,
    }
}
