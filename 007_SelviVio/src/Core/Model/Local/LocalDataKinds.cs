namespace SelviVio.Core.Model.Local
{
    /// <summary>
    /// The ids that kinds of local data are kept under.
    /// </summary>
    public static class LocalDataKinds
    {
        public const int GameSettings = 1;
        public const int SpecialValues = 2;
    }
}
