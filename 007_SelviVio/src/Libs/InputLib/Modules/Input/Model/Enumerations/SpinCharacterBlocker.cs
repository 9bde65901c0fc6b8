namespace SelviVio.Libs.InputLib.Modules.Input.Model.Enumerations
{
    /// <summary>
    /// What currently stops the character from spinning; the character spins only while none is
    /// registered.
    /// </summary>
    public enum SpinCharacterBlocker
    {
        Eye,
        Sit
    }
}
