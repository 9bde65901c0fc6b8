/*
 * Contract for objects that run per-fixed-update work through ProcessFixedUpdate.
 */
namespace PrinoNo.AssFramework.App.Modules.PlayerLoop.Model.Interfaces
{
    public interface IFixedUpdateLooped
    {
        void ProcessFixedUpdate();
    }
}
