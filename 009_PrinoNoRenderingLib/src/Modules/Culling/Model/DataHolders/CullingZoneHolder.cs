/*
 * Registers its zone data with CullingModule while the component is enabled, and unregisters it on
 * disable.
 */
using PrinoNo.CoreLib.Patterns.DataHolder;

namespace PrinoNo.RenderingLib.Modules.Culling.Model.DataHolders
{
   public class CullingZoneHolder : DataHolder<CullingZoneData>
   {
      void OnEnable()
      {
         CullingModule.RegisterZone(_data);
      }
      
      void OnDisable()
      {
         CullingModule.UnregisterZone(_data);
      }
   }
}
