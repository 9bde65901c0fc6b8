/*
 * Copies its serialized per-layer cull distances and spherical-culling flag onto the camera once,
 * in Awake; later edits to these fields are not reapplied here.
 */
using UnityEngine;

namespace PrinoNo.RenderingLib.Modules.Culling.Components
{
   [RequireComponent(typeof(Camera))]
   public class PerLayerCullingHelper : MonoBehaviour
   {
      [SerializeField] private Camera _camera;
      [SerializeField] private bool _useLayerCullSpherical; 
      [SerializeField, HideInInspector] public float[] _layerCullDistances = new float[32];

      void Awake()
      {
         _camera.layerCullSpherical = _useLayerCullSpherical;
         _camera.layerCullDistances = _layerCullDistances;
      }
   }
}
