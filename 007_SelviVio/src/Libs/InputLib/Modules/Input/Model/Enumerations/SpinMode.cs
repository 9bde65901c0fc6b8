namespace SelviVio.Libs.InputLib.Modules.Input.Model.Enumerations
{
    /// <summary>
    /// Ordered by priority: InputModule keeps the highest mode among its targets. None comes last,
    /// so a top subview or popup that claims None overrides the head or hand spin below it.
    /// </summary>
    public enum SpinMode
    {
        Normal,
        Head,
        Hand,
        None
    }
}
