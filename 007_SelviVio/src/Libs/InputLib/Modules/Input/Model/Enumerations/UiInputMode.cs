namespace SelviVio.Libs.InputLib.Modules.Input.Model.Enumerations
{
    /// <summary>
    /// Ordered from the lowest UI layer to the highest: InputModule keeps the highest mode among the
    /// open layers. None is never pushed; it marks a subview that does not affect input.
    /// </summary>
    public enum UiInputMode
    {
        None,
        Normal,
        Hud,
        Middle,
        Top,
        Popup
    }
}
