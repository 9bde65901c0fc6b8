/*
 * Turns shader keywords on or off, either on one material or globally through Shader, and can
 * disable all of a material's keywords except a given set.
 */
using System.Linq;
using UnityEngine;

namespace PrinoNo.RenderingLib.Model.Utils
{
   public static class ShaderKeywordsUtil
   {
      public static void DisableShaderKeywords(Material material, params string[] exceptions)
      {
         // Keywords named in exceptions keep their current state; with no exceptions, every
         // keyword on the material is disabled.
         foreach (var k in material.shaderKeywords.Where(k => !exceptions.Contains(k)))
            ChangeKeywordState(material, k, false);
      }

      public static void ChangeKeywordState(Material material, string keyword, bool isEnabled)
      {
         if(isEnabled)
            material.EnableKeyword(keyword);
         else
            material.DisableKeyword(keyword);
      }
      public static void ChangeKeywordState(string keyword, bool isEnabled)
      {
         if(isEnabled)
            Shader.EnableKeyword(keyword);
         else
            Shader.DisableKeyword(keyword);
      }
   }
}
