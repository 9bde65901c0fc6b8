/*
 * Builds the eight world-space corners of a zone's box. It first refreshes the zone's Position and
 * Rotation from its transform, bounds centre and extra angles. It then places each corner from the
 * bounds extents.
 */
using PrinoNo.CoreLib.Utils.UnityBased;
using PrinoNo.RenderingLib.Modules.Culling.Model.DataHolders;
using UnityEngine;

namespace PrinoNo.RenderingLib.Modules.Culling.Model.Utils
{
   public static class CullingUtil
   {
      public static void UpdateVertices(CullingZoneData data, Vector3[] vertices, int offset)
      {
         // Refreshing first means every call picks up the transform's current pose.
         UpdateTransformationValues(data);

         // Example: bounds of size (2, 4, 6) give extents (1, 2, 3), so corner 0 is local (-1, -2,
         // -3) and corner 6 is (1, 2, 3); corners 0 to 3 lie on the -z face, 4 to 7 on the +z
         // face.
         var ext = data._bounds.extents;
         vertices[0 + offset] = data.Position
            .ToWorldUnscaled(data.Rotation, new Vector3(-ext.x, -ext.y, -ext.z));
         vertices[1 + offset] = data.Position
            .ToWorldUnscaled(data.Rotation, new Vector3(-ext.x, ext.y, -ext.z));
         vertices[2 + offset] = data.Position
            .ToWorldUnscaled(data.Rotation, new Vector3(ext.x, ext.y, -ext.z));
         vertices[3 + offset] = data.Position
            .ToWorldUnscaled(data.Rotation, new Vector3(ext.x, -ext.y, -ext.z));
         vertices[4 + offset] = data.Position
            .ToWorldUnscaled(data.Rotation, new Vector3(-ext.x, -ext.y, ext.z));
         vertices[5 + offset] = data.Position
            .ToWorldUnscaled(data.Rotation, new Vector3(-ext.x, ext.y, ext.z));
         vertices[6 + offset] = data.Position
            .ToWorldUnscaled(data.Rotation, new Vector3(ext.x, ext.y, ext.z));
         vertices[7 + offset] = data.Position
            .ToWorldUnscaled(data.Rotation, new Vector3(ext.x, -ext.y, ext.z));
      }

      public static void UpdateTransformationValues(CullingZoneData data)
      {
         var objRotation = data._transform.rotation;
         var center = data._bounds.center;

         // Euler(_angles) sits on the left, so the extra angles are applied after the transform's
         // own rotation.
         data.Rotation = Quaternion.Euler(data._angles) * objRotation;
         data.Position = data._transform.position.ToWorldUnscaled(objRotation, center);
      }
   }
}
