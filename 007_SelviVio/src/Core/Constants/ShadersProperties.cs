/*
 * Caches Shader.PropertyToID results for five shader property names, so material calls can pass
 * ints instead of strings.
 */
using UnityEngine;

namespace SelviVio.Core.Constants
{
    public static class ShadersProperties
    {
        /// <summary>
        /// The names are const and so are compile-time values; these initializers can use them even
        /// though they are declared further down.
        /// </summary>
        public static readonly int IdNumSteps = Shader.PropertyToID(NumSteps);
        public static readonly int IdState = Shader.PropertyToID(State);
        public static readonly int IdBaseMap = Shader.PropertyToID(BaseMap);
        public static readonly int IdDetailMask = Shader.PropertyToID(DetailMask);
        public static readonly int IdDetailAlbedoMap = Shader.PropertyToID(DetailAlbedoMap);

        private const string NumSteps = "_NumSteps";
        private const string State = "_State";
        private const string BaseMap = "_BaseMap";
        private const string DetailMask = "_DetailMask";
        private const string DetailAlbedoMap = "_DetailAlbedoMap";
    }
}
