/*
 * Which browser is meant: internal, external, or both.
 */
namespace SelviVio.Activities.Modules.Marketing.Model.Enumerations
{
    public enum BrowserKind { Internal, External, Both }
}
