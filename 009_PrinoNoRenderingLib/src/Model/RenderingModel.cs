/*
 * Keeps one static list of pre-render handlers shared by the whole process; adding does not check
 * for duplicates, and removing drops only the first match.
 */
using PrinoNo.RenderingLib.Model.Interfaces;
using System.Collections.Generic;

namespace PrinoNo.RenderingLib.Model
{
   public static class RenderingModel
   {
      public static List<IPreRenderHandler> PreFinalHandlers { get; } = new();

      public static void AddPreFinalHandler(IPreRenderHandler h)
      {
         PreFinalHandlers.Add(h);
      }

      public static void RemovePreFinalHandler(IPreRenderHandler h)
      {
         PreFinalHandlers.Remove(h);
      }
   }
}
