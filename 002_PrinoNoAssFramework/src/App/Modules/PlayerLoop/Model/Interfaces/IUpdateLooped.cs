/*
 * Contract for objects that run per-frame update work through ProcessUpdate.
 */
namespace PrinoNo.AssFramework.App.Modules.PlayerLoop.Model.Interfaces
{
    public interface IUpdateLooped
    {
        void ProcessUpdate();
    }
}
