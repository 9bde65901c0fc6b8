/*
 * A contract for objects that receive the render context, a command buffer and a camera.
 */
namespace PrinoNo.RenderingLib.Model.Interfaces
{
    using UnityEngine;
    using UnityEngine.Rendering;

    public interface IPreRenderHandler
    {
        void HandlePreRender(ScriptableRenderContext context, CommandBuffer cmd, Camera c);
    }
}
