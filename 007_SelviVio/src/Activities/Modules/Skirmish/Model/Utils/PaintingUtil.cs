using System.Collections.Generic;
using SelviVio.Activities.Modules.Skirmish.Model.Data;
using UnityEngine;
using PrinoNo.RenderingLib.Constants;
using PrinoNo.RenderingLib.Model.Utils;

namespace SelviVio.Activities.Modules.Skirmish.Model.Utils {

    /// <summary>
    /// Paints avatars through the simple detail layer of their materials. Stage n (the n-th hit)
    /// shows the detail texture where mask n - 1 is bright; stages past the last mask keep the last
    /// one, and stage 0 is the avatar's own look.
    /// </summary>
    public static class PaintingUtil {
        public static PaintingData InitFor(SkinnedMeshRenderer[] renderers, Texture2D detail, List<Texture2D> masks) {
            PaintingData data = new PaintingData();

            // Each renderer's own material copies are painted, so other avatars sharing the
            // materials keep their look.
            foreach (SkinnedMeshRenderer renderer in renderers) {
                foreach (Material material in renderer.materials) {
                    data.Origins.Add(new PaintingData.MaterialOrigin {
                        Material = material,
                        UseSimpleDetail = material.GetFloat(ShadersProperties.IdUseSimpleDetail),
                        IsKeywordEnabled = material.IsKeywordEnabled(ShadersKeywords.SimpleDetail),
                        SimpleDetailMap = material.GetTexture(ShadersProperties.IdSimpleDetailMap),
                    });
                }
            }

            masks.ForEach(mask => data.StageTextures.Add(CreateStageTexture(detail, mask)));

            return data;
        }

        public static void RestoreOrigin(PaintingData data) {
            foreach (PaintingData.MaterialOrigin origin in data.Origins) {
                origin.Material.SetFloat(ShadersProperties.IdUseSimpleDetail, origin.UseSimpleDetail);
                ShaderKeywordsUtil.ChangeKeywordState(origin.Material, ShadersKeywords.SimpleDetail, origin.IsKeywordEnabled);
                origin.Material.SetTexture(ShadersProperties.IdSimpleDetailMap, origin.SimpleDetailMap);
            }
        }

        public static void SwitchTo(int index, PaintingData data) {
            if (index <= 0 || data.StageTextures.Count == 0) {
                RestoreOrigin(data);
                return;
            }

            Texture2D texture = data.StageTextures[Mathf.Min(index, data.StageTextures.Count) - 1];

            foreach (PaintingData.MaterialOrigin origin in data.Origins) {
                origin.Material.SetFloat(ShadersProperties.IdUseSimpleDetail, 1f);
                ShaderKeywordsUtil.ChangeKeywordState(origin.Material, ShadersKeywords.SimpleDetail, true);
                origin.Material.SetTexture(ShadersProperties.IdSimpleDetailMap, texture);
            }
        }

        /// <summary>
        /// The detail texture with its alpha scaled by the mask's red channel, the mask stretched
        /// over the detail's size.
        /// </summary>
        private static Texture2D CreateStageTexture(Texture2D detail, Texture2D mask) {
            int width = detail.width;
            int height = detail.height;
            Color32[] pixels = detail.GetPixels32();
            Color32[] maskPixels = mask.GetPixels32();

            for (int y = 0; y < height; ++y) {
                for (int x = 0; x < width; ++x) {
                    Color32 maskPixel = maskPixels[y * mask.height / height * mask.width + x * mask.width / width];
                    int i = y * width + x;

                    pixels[i].a = (byte) (pixels[i].a * maskPixel.r / 255);
                }
            }

            Texture2D texture = new Texture2D(width, height);
            texture.SetPixels32(pixels);
            texture.Apply();

            return texture;
        }
    }

}
