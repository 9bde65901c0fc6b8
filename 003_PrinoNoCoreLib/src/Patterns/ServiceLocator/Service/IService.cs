namespace PrinoNo.CoreLib.Patterns.ServiceLocator.Service
{
    /// <summary>
    /// Marks a type that the ServiceLocator can hold.
    /// </summary>
    public interface IService
    {
    }
}
