/*
 * Contract for objects that run per-late-update work through ProcessLateUpdate.
 */
namespace PrinoNo.AssFramework.App.Modules.PlayerLoop.Model.Interfaces
{
    public interface ILateUpdateLooped
    {
        void ProcessLateUpdate();
    }
}
