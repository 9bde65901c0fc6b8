/*
 * Runs GPU occlusion tests for registered culling zones and turns objects on or off from the
 * results. Zones register through static methods that keep per-transform switchers and pass counts
 * up to date. On each pre-render call the module frees or creates GPU buffers. When zones have
 * changed, it re-sorts them and uploads their box corners. It then draws the zones in up to four
 * instanced passes that write into a states buffer, and issues an asynchronous readback. The
 * readback callback maps the returned states onto visibility and rendering-layer zones and makes
 * their switchers apply them. All state is static and shared by whichever instance is enabled.
 */
using PrinoNo.AssFramework.App.Modules.Cameras;
using PrinoNo.AssFramework.Core.Modules;
using PrinoNo.CoreLib.Patterns.Singleton;
using PrinoNo.RenderingLib.Constants;
using PrinoNo.RenderingLib.Model;
using PrinoNo.RenderingLib.Model.Interfaces;
using PrinoNo.RenderingLib.Modules.Culling.Model.DataHolders;
using PrinoNo.RenderingLib.Modules.Culling.Model.Enumerations;
using PrinoNo.RenderingLib.Modules.Culling.Model.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Collections;
using UnityEngine;
using UnityEngine.Rendering;
using Object = UnityEngine.Object;

namespace PrinoNo.RenderingLib.Modules.Culling
{
   public class CullingModule : BaseMonoModule<CullingModule>, IPreRenderHandler
   {
      /// <summary>
      /// Each zone is a box with eight corners, so zone i owns vertices 8*i to 8*i+7 in the vertex
      /// arrays.
      /// </summary>
      private const int VerticesPerZone = 8;
      private const int VerticesStride = 2 * sizeof(int) + sizeof(float); //4 * 3
      private const int StatesStride = sizeof(uint);
      /// <summary>
      /// Initial Zones capacity; GPU buffers are sized by capacity, so they are rebuilt only when
      /// the list grows past it.
      /// </summary>
      private const int StartZonesCapacity = 4;
      /// <summary>
      /// Slot the states buffer is bound to as a random-write target while the occlusion passes
      /// draw.
      /// </summary>
      private const int UavIndex = 1;
      /// <summary>
      /// Clip-space multiplier used on frames where only the camera pose changed; all other frames
      /// use 1.
      /// </summary>
      private const float UseOffsetMultiplier = 0.7f;

      /// <summary>
      /// Keyed by transform, so several zones on one transform share one switcher; a zone goes into
      /// at most one of the two dictionaries.
      /// </summary>
      private static readonly Dictionary<Transform, RenderingLayerSwitcher> RenderingLayerSwitchers = new();
      private static readonly Dictionary<Transform, VisibilitySwitcher> VisibilitySwitchers = new();

      /// <summary>
      /// Rebuilt by UpdateSwitching: the switchers of the zones whose states are read back.
      /// </summary>
      private static readonly List<BaseSwitcher> ActiveSwitchers = new();
      /// <summary>
      /// Visibility-state zones followed by rendering-layer-toggle zones, in the same order as the
      /// ints in the readback, so index i of one matches index i of the other.
      /// </summary>
      private static readonly List<CullingZoneData> SwitchableZones = new();
      /// <summary>
      /// Cached so that each readback request reuses one delegate instance.
      /// </summary>
      private static readonly Action<AsyncGPUReadbackRequest> ActionGpuCallback = GpuCallback;

      /// <summary>
      /// Sorted by kind before each upload, so that each pass draws a contiguous run of zones.
      /// </summary>
      private static readonly List<CullingZoneData> Zones = new(StartZonesCapacity);
      private static readonly int NumZoneIndices = MeshPrimitives.CubeIndices.Length;

      /// <summary>
      /// CPU staging array for zone corners; it only ever grows.
      /// </summary>
      private static Vector3[] _verticesBuffer = Array.Empty<Vector3>();

      public static bool IsOcclusionActive { get; private set;}
      
      private static bool _gpuBuffersExist;
      /// <summary>
      /// Frame count stamped into the shader when a readback was last requested; a readback slot
      /// equal to it marks its zone State true.
      /// </summary>
      private static int _lastFrameRequested;
      private static int _lastZonesCapacity;
      // ReSharper disable once InconsistentNaming
      private static Material _materialOcclusion;
      /// <summary>
      /// Four pass slots, filled by UpdateValues; the indices follow the passes drawn in
      /// DrawOcclusion.
      /// </summary>
      private static int[] InstOffsets { get; } = new int[4];
      private static int[] PassInstanceCount { get; } = new int[4];
      /// <summary>
      /// True while a readback is in flight; the callback clears it whatever the outcome, so at
      /// most one request is pending.
      /// </summary>
      private static bool _wasGpuRequested;
      /// <summary>
      /// Set when zones are registered or unregistered, or when buffers are reallocated; the next
      /// processed frame re-sorts and re-uploads.
      /// </summary>
      private static bool _zonesChanged;
      private static GraphicsBuffer _statesGpuBuffer;
      private static GraphicsBuffer _verticesGpuBuffer;
      private static GraphicsBuffer _zoneIndexGpuBuffer;
      /// <summary>
      /// False while the application is unfocused; GPU buffers are not created then.
      /// </summary>
      private static bool HasFocus { get; set; } = true;
      /// <summary>
      /// Bytes read back: one uint per visibility-state or toggle zone; zero skips processing
      /// entirely.
      /// </summary>
      private static int ZonesStatesNumBytes { get; set; }
      /// <summary>
      /// Cleared when zones change, so a readback issued before the re-sort is not applied to the
      /// reordered lists.
      /// </summary>
      private static bool NeedHandleGpuCallback { get; set; }
      
      [SerializeField] private Shader _shaderOcclusion;
      [SerializeField] private bool _autoActivateOcclusion;

      public static void ActivateOcclusion()
      {
         IsOcclusionActive = true;
      }

      /// <summary>
      /// Objects go back to their default states at once; GPU buffers are released on the next
      /// pre-render call.
      /// </summary>
      public static void DeactivateOcclusion()
      {
         SwitchAllToDefault();
         
         IsOcclusionActive = false;
      }

      /// <summary>
      /// UpdateValues runs at once so pass counts and the readback size match the new zone count;
      /// sorting and upload wait for the next pre-render via _zonesChanged.
      /// </summary>
      public static void RegisterZone(CullingZoneData data)
      {
         AddSwitcherIfNeed(data);
         Zones.Add(data);
         UpdateValues();
         _zonesChanged = true;
      }

      /// <summary>
      /// Objects are reset to their default before their switcher is dropped, since afterwards
      /// nothing would restore them.
      /// </summary>
      public static void UnregisterZone(CullingZoneData data)
      {
         SwitchToDefaultIfCan(data);
         RemoveSwitcherIfNeed(data);
         Zones.Remove(data);
         UpdateValues();
         _zonesChanged = true;
      }

      /// <summary>
      /// Rendering-layer toggle is checked first; zones matching neither predicate get no switcher.
      /// </summary>
      private static void AddSwitcherIfNeed(CullingZoneData data)
      {
         if (CullingZoneData.UsedForRenderingLayerToggle(data))
         {
            // Rendering-layer switchers default to false, visibility switchers to true.
            AddOrMerge(data, RenderingLayerSwitchers, false);
         }
         else if (CullingZoneData.UsedForVisibilityStates(data))
         {
            AddOrMerge(data, VisibilitySwitchers);
         }
      }

      /// <summary>
      /// Drops the whole switcher for the transform, then rebuilds it from the other zones still
      /// sharing it; data is skipped explicitly because it is still in Zones at this point.
      /// </summary>
      private static void RemoveSwitcherIfNeed(CullingZoneData data)
      {
         RenderingLayerSwitchers.Remove(data._transform);
         VisibilitySwitchers.Remove(data._transform);

         foreach (var zone in Zones)
         {
            if (zone != data && zone._transform == data._transform)
            {
               AddSwitcherIfNeed(zone);
            }
         }
      }

      /// <summary>
      /// A second zone on the same transform merges its objects into the existing switcher instead
      /// of replacing it; defaultState only applies when the switcher is created.
      /// </summary>
      private static void AddOrMerge<T>(CullingZoneData data, IDictionary<Transform, T> switchers, bool defaultState = true)
         where T : BaseSwitcher, new()
      {
         if (switchers.TryGetValue(data._transform, out var switcher))
         {
            switcher.MergeWith(data);
         }
         else
         {
            switcher = new T();
            switcher.Init(data, defaultState);
            switchers[data._transform] = switcher;
         }
      }

      /// <summary>
      /// Only resets switchers of read-back zones, as listed by the last UpdateSwitching.
      /// </summary>
      private static void SwitchAllToDefault()
      {
         foreach (var activeSwitcher in ActiveSwitchers)
         {
            activeSwitcher.SwitchToDefault();
         }
      }

      private static void SwitchToDefaultIfCan(CullingZoneData data)
      {
         if (RenderingLayerSwitchers.TryGetValue(data._transform, out var rls))
         {
            rls.SwitchToDefault();
         }
         if (VisibilitySwitchers.TryGetValue(data._transform, out var vs))
         {
            vs.SwitchToDefault();
         }
      }
      
      /// <summary>
      /// Builds the readback order: visibility-state zones starting at InstOffsets[0], then toggle
      /// zones starting at InstOffsets[2], and collects their switchers. Example: two visibility
      /// zones and one toggle zone give three SwitchableZones and three ints in the readback.
      /// </summary>
      private static void UpdateSwitching()
      {
         SwitchableZones.Clear();
         ActiveSwitchers.Clear();

         for (int i = 0; i < PassInstanceCount[1]; i++)
         {
            SwitchableZones.Add(Zones[i + InstOffsets[0]]);
         }

         for (int i = 0; i < PassInstanceCount[3]; i++)
         {
            SwitchableZones.Add(Zones[i + InstOffsets[2]]);
         }

         foreach (var zone in SwitchableZones)
         {
            if (RenderingLayerSwitchers.TryGetValue(zone._transform, out var rls))
            {
               ActiveSwitchers.Add(rls);
            }
            if (VisibilitySwitchers.TryGetValue(zone._transform, out var vs))
            {
               ActiveSwitchers.Add(vs);
            }
         }
      }
      
      /// <summary>
      /// _wasGpuRequested is cleared even when the result is discarded, so the next frame can issue
      /// a new request.
      /// </summary>
      private static void GpuCallback(AsyncGPUReadbackRequest request)
      {
         // Results are dropped once buffers are gone or zones changed after the request.
         if (_gpuBuffersExist && request.done && !request.hasError && NeedHandleGpuCallback)
         {
            NeedHandleGpuCallback = false;
            HandleGpuCallback(request);
         }

         _wasGpuRequested = false;
      }

      /// <summary>
      /// A slot holding the frame number last sent to the shader marks its zone true; each switcher
      /// then turns its objects on if any of its zones is true, else off.
      /// </summary>
      private static void HandleGpuCallback(AsyncGPUReadbackRequest request)
      {
         var states = request.GetData<int>();

         for (int i = 0; i < SwitchableZones.Count; i++)
         {
            SwitchableZones[i].State = states[i] == _lastFrameRequested;
         }

         foreach (var activeSwitcher in ActiveSwitchers)
         {
            activeSwitcher.SwitchIfNeed();
         }
      }

      //IPreRenderHandler interface part

      void IPreRenderHandler.HandlePreRender(ScriptableRenderContext context, CommandBuffer cmd, Camera camera)
      {
         // Dispose runs first, and its condition excludes Init's, so in one call at most one of
         // them acts.
         DisposeGpuBuffersIfNeed();
         InitGpuBuffersIfNeed();
         ProcessCullingIfNeed(context, cmd, camera);
      }

      private static void InitGpuBuffersIfNeed()
      {
         // Requires focus, active occlusion and at least one zone; the index buffer is filled once
         // per creation.
         if (!_gpuBuffersExist && HasFocus && IsOcclusionActive && Zones.Count > 0)
         {
            InitZoneIndexBuffer();
            InitZonesCollections();
            _gpuBuffersExist = true;
            _wasGpuRequested = false;
         }
      }

      private static void InitZoneIndexBuffer()
      {
         var indices = MeshPrimitives.CubeIndices;
         var numIndices = indices.Length;

         _zoneIndexGpuBuffer?.Dispose();
         _zoneIndexGpuBuffer = new GraphicsBuffer(GraphicsBuffer.Target.Index, numIndices, sizeof(int));
         _zoneIndexGpuBuffer.SetData(indices);
      }

      /// <summary>
      /// Sizes buffers by Zones.Capacity rather than Count. Example: capacity 4 gives 32 vertices
      /// and 4 state slots; a fifth zone grows the capacity and HandleZonesChangedIfNeed rebuilds
      /// them.
      /// </summary>
      private static void InitZonesCollections()
      {
         int newZonesCapacity = Zones.Capacity;
         int numZones = newZonesCapacity;
         int maxVertices = VerticesPerZone * newZonesCapacity;
         // The CPU array is kept if it is already large enough.
         _verticesBuffer = _verticesBuffer.Length >= maxVertices ? _verticesBuffer : new Vector3[maxVertices];

         _statesGpuBuffer?.Dispose();
         _statesGpuBuffer = new GraphicsBuffer(GraphicsBuffer.Target.Structured, numZones, sizeof(int));

         _verticesGpuBuffer?.Dispose();
         _verticesGpuBuffer = new GraphicsBuffer(GraphicsBuffer.Target.Structured, maxVertices, VerticesStride);

         _lastZonesCapacity = newZonesCapacity;
         // Forces the material to be rebound to the new buffers and the corners to be uploaded
         // again.
         _zonesChanged = true;
      }

      private static void DisposeGpuBuffersIfNeed()
      {
         if (!IsOcclusionActive || Zones.Count == 0)
         {
            DisposeGpuBuffersIfExist();
         }
      }

      private static void DisposeGpuBuffersIfExist()
      {
         if (_gpuBuffersExist)
         {
            // References are nulled and flags cleared so a later Init recreates the buffers and a
            // late readback callback is ignored.
            _zoneIndexGpuBuffer.Release();
            _statesGpuBuffer.Release();
            _verticesGpuBuffer.Release();

            _zoneIndexGpuBuffer = null;
            _statesGpuBuffer = null;
            _verticesGpuBuffer = null;

            _gpuBuffersExist = false;
            _wasGpuRequested = false;
            NeedHandleGpuCallback = false;
         }
      }

      private static void ProcessCullingIfNeed(ScriptableRenderContext context, CommandBuffer cmd, Camera camera)
      {
         // Skips when no zone needs a state, since ZonesStatesNumBytes is then zero.
         if (_gpuBuffersExist && Zones.Count > 0 && ZonesStatesNumBytes > 0)
         {
            // Zone edits, FOV changes and teleports all make the previous visibility useless, so
            // they force a wait for the result of a fresh request, when no readback is in flight.
            bool forcedChange = _zonesChanged
                              || CamerasModule.WasFovChanged(camera)
                              || CamerasModule.WasTeleported(camera);
            // A pose-only change applies the offset multiplier in the shader instead of forcing a
            // wait.
            bool onlyPoseChanged = !forcedChange && CamerasModule.WasPoseChanged(camera);
            // A new readback is issued only when none is in flight.
            bool toRequestGpu = !_wasGpuRequested;

            // The frame stamp is refreshed only when a request goes out this frame.
            UpdateMaterialOcclusion(onlyPoseChanged, toRequestGpu);
            HandleZonesChangedIfNeed();

            // The states buffer is bound only around the occlusion draws and the readback request.
            cmd.ClearRandomWriteTargets();
            cmd.SetRandomWriteTarget(UavIndex, _statesGpuBuffer);

            DrawOcclusion(cmd);
            RequestGpuIfNeed(cmd, toRequestGpu, forcedChange);

            cmd.ClearRandomWriteTargets();

            context.ExecuteCommandBuffer(cmd);
            cmd.Clear();
         }
      }

      /// <summary>
      /// Example: a pose-only change gives 0.7, anything else gives 1; while a readback is pending,
      /// the stamp keeps the earlier frame number.
      /// </summary>
      private static void UpdateMaterialOcclusion(bool useOffset, bool toRequestGpu)
      {
         float multiplier = useOffset ? UseOffsetMultiplier : 1;
         _lastFrameRequested = toRequestGpu ? Time.frameCount : _lastFrameRequested;

         _materialOcclusion.SetFloat(ShadersProperties.IdClipSpaceMultiplier, multiplier);
         _materialOcclusion.SetInt(ShadersProperties.IdLastFrame, _lastFrameRequested);
      }

      private static void HandleZonesChangedIfNeed()
      {
         if (_zonesChanged)
         {
            // Buffers are reallocated only when the list grew; shrinking keeps them.
            if (_lastZonesCapacity < Zones.Capacity)
            {
               InitZonesCollections();
            }

            HandleZonesChanged();
         }
      }

      /// <summary>
      /// Order matters: sorting fixes indices, UpdateValues recomputes offsets, and UpdateSwitching
      /// maps readback slots to zones. Corners and material bindings are uploaded after that.
      /// </summary>
      private static void HandleZonesChanged()
      {
         _zonesChanged = false;
         NeedHandleGpuCallback = false;

         Zones.Sort(CullingZoneData.Comparison);

         UpdateValues();
         UpdateSwitching();
         UpdateZonesVerticesBuffer();
         UpdateMaterialOcclusion();
      }

      private static void UpdateValues()
      {
         // Counts do not depend on order, so this is valid before sorting too; the readback size
         // follows from passes 1 and 3.
         PassInstanceCount[0] = Zones.Count(CullingZoneData.UsedForWriteDepth); //wd
         PassInstanceCount[1] = Zones.Count(CullingZoneData.UsedForVisibilityStates); //occ
         PassInstanceCount[2] = Zones.Count(CullingZoneData.UsedForWriteDepthTransparent); //trans
         PassInstanceCount[3] = Zones.Count(CullingZoneData.UsedForRenderingLayerToggle); //notT

         // Example: one Blocker, two visibility zones, one transparent blocker and one toggle zone
         // give offsets 1, 3, 4, 2 and a readback of 12 bytes.
         InstOffsets[0] = Zones.Count(z => z._kind == CullingZoneKind.Blocker);
         InstOffsets[1] = InstOffsets[0] + PassInstanceCount[1];
         InstOffsets[2] = InstOffsets[1] + PassInstanceCount[2];
         InstOffsets[3] = PassInstanceCount[1];

         ZonesStatesNumBytes = (PassInstanceCount[1] + PassInstanceCount[3]) * StatesStride;
      }

      /// <summary>
      /// Writes eight corners per zone at offset 8*i and uploads only the part covering the current
      /// zone count.
      /// </summary>
      private static void UpdateZonesVerticesBuffer()
      {
         int numZones = Zones.Count;
         int numVertices = VerticesPerZone * numZones;

         for (int i = 0; i < numZones; i++)
         {
            CullingUtil.UpdateVertices(Zones[i], _verticesBuffer, i * VerticesPerZone);
         }

         _verticesGpuBuffer.SetData(_verticesBuffer, 0, 0, numVertices);
      }

      /// <summary>
      /// Binds the offsets and both buffers; this must run again whenever the buffers are
      /// recreated, which _zonesChanged ensures.
      /// </summary>
      private static void UpdateMaterialOcclusion()
      {
         var instOffsetsVector = new Vector4(InstOffsets[0], InstOffsets[1], InstOffsets[2], InstOffsets[3]);
         _materialOcclusion.SetVector(ShadersProperties.IdInstOffsets, instOffsetsVector);
         _materialOcclusion.SetBuffer(ShadersProperties.IdVerticesBuffer, _verticesGpuBuffer);
         _materialOcclusion.SetBuffer(ShadersProperties.IdStatesBuffer, _statesGpuBuffer);
      }

      private static void DrawOcclusion(CommandBuffer cmd)
      {
         //draw write depth
         DrawOcclusion(cmd, _zoneIndexGpuBuffer, 0, NumZoneIndices, PassInstanceCount[0]);

         //draw occluded zones
         DrawOcclusion(cmd, _zoneIndexGpuBuffer, 1, NumZoneIndices, PassInstanceCount[1]);

         if (PassInstanceCount[2] > 0 && PassInstanceCount[3] > 0)
         {
            // Clears depth but not colour, so the last two passes start from an empty depth buffer
            // instead of the one written by passes 0 and 1.
            cmd.ClearRenderTarget(true, false, Color.black);

            //draw write depth transparent
            DrawOcclusion(cmd, _zoneIndexGpuBuffer, 2, NumZoneIndices, PassInstanceCount[2]);

            //draw removable zones
            DrawOcclusion(cmd, _zoneIndexGpuBuffer, 3, NumZoneIndices, PassInstanceCount[3]);
         }
      }

      /// <summary>
      /// Each instance draws one cube from the shared index buffer; a zero count skips the call.
      /// </summary>
      private static void DrawOcclusion(CommandBuffer cmd, GraphicsBuffer indices, int pass, int indexCount,
                                        int instanceCount)
      {
         if (instanceCount > 0)
         {
            cmd.DrawProcedural(indices, Matrix4x4.identity, _materialOcclusion, pass, MeshTopology.Triangles,
                               indexCount, instanceCount);
         }
      }

      /// <summary>
      /// A forced change also makes the command buffer wait for pending readbacks to complete.
      /// </summary>
      private static void RequestGpuIfNeed(CommandBuffer cmd, bool toRequestGpu, bool waitAllAsync)
      {
         if (toRequestGpu)
         {
            if (!_wasGpuRequested)
            {
               cmd.RequestAsyncReadback(_statesGpuBuffer, ZonesStatesNumBytes, 0, ActionGpuCallback);
            }

            if (waitAllAsync)
            {
               cmd.WaitAllAsyncReadbackRequests();
            }

            // Arms the callback so the result is applied unless zones change first.
            NeedHandleGpuCallback = true;
            _wasGpuRequested = true;
         }
      }

      void Awake()
      {
         // The material is static shared state; each Awake creates a new one from the serialized
         // shader.
         _materialOcclusion = new Material(_shaderOcclusion);
         IsOcclusionActive = _autoActivateOcclusion;
      }

      void OnEnable()
      {
         RenderingModel.AddPreFinalHandler(LatentMonoSingleton<CullingModule>.Instance);
      }

      void OnDisable()
      {
         // Objects are reset and buffers released before the handler is removed, so nothing stays
         // hidden or allocated after disabling.
         SwitchAllToDefault();

         DisposeGpuBuffersIfExist();
         RenderingModel.RemovePreFinalHandler(LatentMonoSingleton<CullingModule>.Instance);
      }

      void OnApplicationFocus(bool hasFocus)
      {
         // Buffers are freed while unfocused and rebuilt on return if occlusion is still active
         // and zones exist.
         HasFocus = hasFocus;

         if (hasFocus)
         {
            InitGpuBuffersIfNeed();
         }
         else
         {
            DisposeGpuBuffersIfExist();
         }
      }

      /// <summary>
      /// Tracks the objects of every zone on one transform and applies one shared on/off state to
      /// them.
      /// </summary>
      private abstract class BaseSwitcher
      {
         /// <summary>
         /// Assumed to match the objects' current state; changes are applied only when a new state
         /// differs from it.
         /// </summary>
         protected bool LastState;

         private readonly List<Behaviour> _behavioursToSwitch = new ();
         private readonly List<GameObject> _gameObjectsToSwitch = new ();
         private readonly List<CullingZoneData> _relatedZones = new ();

         private bool _defaultState;

         protected Renderer[] Renderers = Array.Empty<Renderer>();

         public virtual void Init(CullingZoneData data, bool defaultState)
         {
            LastState = _defaultState = defaultState;

            MergeWith(data);
         }

         public void MergeWith(CullingZoneData data)
         {
            _behavioursToSwitch.AddRange(data._behavioursToSwitch);
            _gameObjectsToSwitch.AddRange(data._gameObjectsToSwitch);
            _relatedZones.Add(data);
         }

         /// <summary>
         /// Any related zone that is true turns the switcher on.
         /// </summary>
         public void SwitchIfNeed()
         {
            foreach (var zone in _relatedZones)
            {
               if (zone.State)
               {
                  SwitchIfNeed(true);
                  return;
               }
            }

            SwitchIfNeed(false);
         }

         public void SwitchToDefault()
         {
            SwitchIfNeed(_defaultState);
         }

         protected virtual void ApplyState()
         {
            foreach (var behaviour in _behavioursToSwitch)
            {
               behaviour.enabled = LastState;
            }

            foreach (var gameObject in _gameObjectsToSwitch)
            {
               gameObject.SetActive(LastState);
            }
         }

         private void SwitchIfNeed(bool state)
         {
            if (LastState != state)
            {
               LastState = state;
               ApplyState();
            }
         }
      }

      private class RenderingLayerSwitcher : BaseSwitcher
      {
         public override void Init(CullingZoneData data, bool defaultState)
         {
            base.Init(data, defaultState);

            // Only renderers, inactive ones included, whose mask is exactly 2 at this moment are
            // picked; the default false state matches mask 2.
            data._transform.GetComponentsInChildren(true, RenderersBuffer);
            Renderers = RenderersBuffer.Where(FuncLayer2).ToArray();
            RenderersBuffer.Clear();
         }

         protected override void ApplyState()
         {
            base.ApplyState();

            foreach (var renderer in Renderers)
            {
               // Example: state true sets mask 1, and false sets mask 2.
               renderer.renderingLayerMask = LastState ? 1u : 2u;
            }
         }

         /// <summary>
         /// Static buffer reused across switchers; cleared after each use.
         /// </summary>
         private static readonly Func<Renderer, bool> FuncLayer2 = r => r.renderingLayerMask == 2;
         private static readonly List<Renderer> RenderersBuffer = new();
      }

      private class VisibilitySwitcher : BaseSwitcher
      {
         public override void Init(CullingZoneData data, bool defaultState)
         {
            base.Init(data, defaultState);

            // Includes renderers on inactive children.
            Renderers = data._transform.GetComponentsInChildren<Renderer>(true);
         }

         protected override void ApplyState()
         {
            base.ApplyState();

            foreach (var renderer in Renderers)
            {
               renderer.enabled = LastState;
            }
         }
      }
   }
}
