/*
 * Switches a set of screen renderers between an unlit material and a chromakey material for a
 * video stream, and tunes the chromakey one from stream data. The constructor copies both shared
 * materials, so property writes only touch these instances. It also records each renderer's
 * original state and clears every screen. UpdateScreensMaterial picks the material,
 * ApplyStreamDataParametersToChromakeyShader moves the screens and writes shader values, and
 * Dispose destroys the two copies.
 */
using SelviVio.App.Modules.World.Model.Data;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SelviVio.App.Modules.World.Components
{
    public class VideoStreamMaterialsPerformer : IDisposable
    {
        public Material MaterialUnlitInstance { get; }
        public Material MaterialChromakeyInstance { get; }

        private readonly List<ScreenRendererData> _screenRendererDatas;

        /// <summary>
        /// Starts with an empty handler so it can be raised without a null check; listeners get
        /// null when the screens are hidden.
        /// </summary>
        public event Action<Material> OnMaterialChanged = m => { };

        public VideoStreamMaterialsPerformer(Material unlitShared, Material chromakeyShared,
            List<ScreenRendererData> screenRendererDatas)
        {
            MaterialUnlitInstance = new Material(unlitShared);
            MaterialChromakeyInstance = new Material(chromakeyShared);

            _screenRendererDatas = screenRendererDatas;
            _screenRendererDatas.ForEach(d =>
            {
                d.SaveSourceValues();
                // Null makes each screen restore its original materials or disable its renderer,
                // depending on its own flag.
                d.SetMaterial(null);
            });
        }

        public void Dispose()
        {
            UnityEngine.Object.Destroy(MaterialUnlitInstance);
            UnityEngine.Object.Destroy(MaterialChromakeyInstance);
        }

        public void UpdateScreensMaterial(VideoStreamData videoStreamData, bool isVisible)
        {
            Material currentMaterial = null;

            bool isChromakey = false;
            if (isVisible)
            {
                if (videoStreamData != null && videoStreamData.ChromakeyShaderData != null)
                {
                    isChromakey = videoStreamData.ChromakeyShaderData.UseChromakey;
                }

                // Chromakey is used only when the data exists and asks for it; otherwise the unlit
                // copy is used.
                currentMaterial = isChromakey ? MaterialChromakeyInstance : MaterialUnlitInstance;
            }

            _screenRendererDatas.ForEach(d =>
            {
                var material = currentMaterial;

                // Screens not marked for chromakey are cleared instead, while OnMaterialChanged
                // still reports the chromakey material.
                if (isChromakey && !d.AvailableToUseChromakey)
                {
                    material = null;
                }

                d.SetMaterial(material);
            });

            OnMaterialChanged(currentMaterial);
        }

        public void ApplyStreamDataParametersToChromakeyShader(VideoStreamData videoStreamData)
        {
            if (videoStreamData?.ChromakeyShaderData == null)
            {
                return;
            }

            var chromakeyShaderData = videoStreamData.ChromakeyShaderData;

            // Offsets are applied here even when UseChromakey is false.
            _screenRendererDatas.ForEach(s =>
            {
                s.ApplyChromakeyOffset(chromakeyShaderData);
            });

            // The four colour fields are packed into one Color property.
            MaterialChromakeyInstance.SetColor("_ColorHsv",
                new Color(chromakeyShaderData.ColorRed, chromakeyShaderData.ColorGreen,
                    chromakeyShaderData.ColorBlue, chromakeyShaderData.ColorAlpha));

            MaterialChromakeyInstance.SetFloat("_MaxDeviationFromTargetHue", chromakeyShaderData.MaxDeviationHue);
            MaterialChromakeyInstance.SetFloat("_MaxDeviationFromTargetSaturation",
                chromakeyShaderData.MaxDeviationSaturation);
            MaterialChromakeyInstance.SetFloat("_MaxDeviationFromTargetValue",
                chromakeyShaderData.MaxDeviationValue);

            MaterialChromakeyInstance.SetFloat("_DistanceFactorOffset",
                chromakeyShaderData.DistanceFactorOffset);
            MaterialChromakeyInstance.SetFloat("_DistanceFactorScale",
                chromakeyShaderData.DistanceFactorScale);
            MaterialChromakeyInstance.SetInt("_DistanceFactorTransition",
                chromakeyShaderData.DistanceFactorTransition);

            MaterialChromakeyInstance.SetFloat("_FrameLeftOffset",
                chromakeyShaderData.FrameLeftOffset);
            MaterialChromakeyInstance.SetFloat("_FrameRightOffset",
                chromakeyShaderData.FrameRightOffset);
            MaterialChromakeyInstance.SetFloat("_FrameBottomOffset",
                chromakeyShaderData.FrameBottomOffset);
            MaterialChromakeyInstance.SetFloat("_FrameTopOffset",
                chromakeyShaderData.FrameTopOffset);
        }
    }
}
