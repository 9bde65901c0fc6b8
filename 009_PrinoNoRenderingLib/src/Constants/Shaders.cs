/*
 * Holds the PrinoNo lit and unlit shaders, each found by name once during static initialization.
 */
namespace PrinoNo.RenderingLib.Constants
{
    using UnityEngine;

    public static class Shaders
    {
        public static readonly Shader PrinoNoLit = Shader.Find(ShadersNames.PrinoNoLit);

        public static readonly Shader PrinoNoUnlit = Shader.Find(ShadersNames.PrinoNoUnlit);
    }
}
