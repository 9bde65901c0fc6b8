/*
 * Debug levels declared from None up to Uttermost, so underlying values rise from 0 to 4.
 */
namespace PrinoNo.AssFramework.App.Modules.Debug.Model.Enumerations
{
    public enum DebugLevel
    {
        None,
        Low,
        Medium,
        High,
        Uttermost,
    }
}
