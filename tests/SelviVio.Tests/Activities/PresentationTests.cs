using System.IO;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;
using SelviVio.Activities.Modules.Presentations;
using SelviVio.Activities.Modules.Presentations.Components.Conditions;
using SelviVio.Activities.Modules.Presentations.Components.Items;
using SelviVio.Activities.Modules.Presentations.Entities;
using SelviVio.Activities.Modules.Presentations.Model.Data;
using SelviVio.Activities.Modules.Presentations.Subviews;
using SelviVio.Core.Modules.Loadings.Components;
using PrinoNo.UILib.Components.Fitting;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using static SelviVio.Tests.Activities.ActivityScene;

namespace SelviVio.Tests.Activities
{
    public class PresentationTests : System.IDisposable
    {
        private const int Speaker = 40;

        public PresentationTests() => Start(BitMaskUtil.Add(0, Speaker));

        public void Dispose() => Stop();

        private static RectTransform Rect(GameObject parent, float width, float height)
        {
            var rect = World.Add<RectTransform>(parent);
            rect.sizeDelta = new Vector2(width, height);
            return rect;
        }

        private static SlideItem Slide(GameObject parent)
        {
            var slide = World.Add<SlideItem>(parent);
            var presentation = Rect(slide.gameObject, 200, 100);
            var photo = World.Add<RawImageFitter>(slide.gameObject).Set("_rawImage", World.Add<RawImage>(slide.gameObject));
            return slide.Set("_textOnSlide", Text(slide.gameObject)).Set("_transformPresentation", presentation).Set("_transformPointer", Rect(presentation.gameObject, 1, 1))
                .Set("_loadingHelper", World.Add<LoadingHelperUi>(slide.gameObject).Set("_gameObjectPhoto", photo.gameObject).Set("_rawImageFitterPhoto", photo));
        }

        [Fact]
        public void SpeakerTurnsSlidesWritesOnThemAndPointsForEveryViewer()
        {
            const int id = 19;
            var slidesFile = Path.Combine(Path.GetTempPath(), "selvivio-slides-19.txt");
            File.WriteAllText(slidesFile, "a.png\r\n\r\n b.png\n");
            SlideItem seen = null;
            PresentationsTopSubview top = null;
            Host.Build(() =>
            {
                seen = Slide(World.Add<PresentationVisualizerItem>().Set("_activityId", id).gameObject);
                seen.GetComponentInParent<PresentationVisualizerItem>().Set("_slideItem", seen);
                ShownWhile<PresentationLoadedCondition>(seen.transform.parent.gameObject).Set("_activityId", id);
                var hud = World.Add<PresentationsHudSubview>();
                top = World.Add<PresentationsTopSubview>(hud.gameObject);
                var go = top.gameObject;
                var askPrefab = Prefab<AskItem>(a => a.Set("_textName", World.Add<TextMeshProUGUI>(a.gameObject)).Set("_toggle", World.Add<Toggle>(a.gameObject))
                    .Set("_loadingHelper", World.Add<LoadingHelperUi>(a.gameObject).Set("_gameObjectPhoto", Child(a.gameObject))));
                top.Set("_textSlideIndex", Text(go)).Set("_slideItem", Slide(go)).Set("_buttonPrev", World.Add<Button>(go)).Set("_buttonNext", World.Add<Button>(go))
                    .Set("_buttonSend", World.Add<Button>(go)).Set("_togglePointer", World.Add<Toggle>(go)).Set("_transformPresentation", Rect(go, 100, 100))
                    .Set("_transformPointer", Rect(go, 1, 1)).Set("_inputField", World.Add<TMP_InputField>(go)).Set("_inputFieldAutoPlay", World.Add<TMP_InputField>(go))
                    .Set("_itemsContainer", Child(go).transform).Set("_askItemPrefab", askPrefab);
                hud.Set("_presentationsTopSubview", top);
            });
            Activity<PresentationActivity>(id, a => a.Set("_playerRoleForControl", Speaker));
            SendSettings(id, new PresentationSettingsData { SlidesUrl = new System.Uri(slidesFile).AbsoluteUri });
            Wake(id);
            Assert.True(Host.FramesUntil(() => PresentationsModule.IsLoaded(id), 30));
            Host.Frame();
            var photo = (LoadingHelperUi)seen.Get("_loadingHelper");
            Assert.Equal("a.png", photo.UrlToLoad);

            PresentationsModule.StartPresentationControl();
            ((Button)top.Get("_buttonNext")).Click();
            Host.Frames(4);
            Assert.Equal("b.png", photo.UrlToLoad);
            Assert.Equal("2 / 2", ((TMP_Text)top.Get("_textSlideIndex")).text);
            ((TMP_InputField)top.Get("_inputField")).text = "Questions?";
            ((Button)top.Get("_buttonSend")).Click();
            Host.Frames(4);
            Assert.Equal("Questions?", ((TMP_Text)seen.Get("_textOnSlide")).text);

            Input.mousePosition = new Vector3(25, 0);
            ((Toggle)top.Get("_togglePointer")).isOn = true;
            Host.Frames(20);
            var pointer = (RectTransform)seen.Get("_transformPointer");
            Assert.True(pointer.gameObject.activeSelf);
            Assert.Equal(new Vector3(50, 0), pointer.localPosition);
            ((Toggle)top.Get("_togglePointer")).isOn = false;
            Host.Frames(4);
            Assert.False(pointer.gameObject.activeSelf);

            Wake(id, false);
            Assert.False(top.gameObject.activeSelf);
            File.Delete(slidesFile);
        }
    }
}
