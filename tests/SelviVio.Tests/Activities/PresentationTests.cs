/*
 * Runs a presentation as the speaker: the test builds the scene, wakes the presentation, waits for
 * its slides to load, then turns to the second slide, writes text on it and moves the pointer,
 * checking each change through the slide item that viewers see. The constructor starts the scene
 * with only the speaker role bit set.
 */
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;
using SelviVio.Activities.Modules.Presentations;
using SelviVio.Activities.Modules.Presentations.Components.Items;
using SelviVio.Activities.Modules.Presentations.Subviews;
using SelviVio.Core.Constants;
using SelviVio.Core.Modules.Loadings.Components;
using SelviVio.Player;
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
        /// <summary>
        /// Base of the slide addresses; each slide is a numbered PNG under it, counted from 1.
        /// </summary>
        private const string Slides = "https://cdn.example/Presentation/";

        public PresentationTests() => Start(BitMaskUtil.Add(0, PlayerRoleIds.Speaker));

        public void Dispose() => Stop();

        [Fact]
        public void SpeakerTurnsSlidesWritesOnThemAndPointsForEveryViewer()
        {
            const int id = Scenes.PresentationId;
            Build(() => Scenes.Presentation(null, null));
            var seen = Object.FindObjectOfType<PresentationVisualizerItem>(true).Field<SlideItem>("_slideItem");
            var top = Object.FindObjectOfType<PresentationsTopSubview>(true);
            Wake(id);
            // Bounds the wait to 30 frames, so a load that never ends fails the test instead of
            // hanging it.
            Assert.True(Host.FramesUntil(() => PresentationsModule.IsLoaded(id), 30));
            Host.Frame();
            var photo = seen.Field<LoadingHelperUi>("_loadingHelper");
            Assert.Equal(Slides + "1.png", photo.UrlToLoad);

            Object.FindObjectOfType<PresentationButtonItem>().Click("_button");
            // After the presentation button and Next, the index reads 2 / 2, the second of two
            // slides.
            top.Click("_buttonNext");
            Host.Frames(4);
            Assert.Equal(Slides + "2.png", photo.UrlToLoad);
            Assert.Equal("2 / 2", top.Field<TMP_Text>("_textSlideIndex").text);
            // The text is set straight on the input field, and only Send pushes it onto the slide.
            top.Field<TMP_InputField>("_inputField").text = "Questions?";
            top.Click("_buttonSend");
            Host.Frames(4);
            Assert.Equal("Questions?", seen.Field<TMP_Text>("_textOnSlide").text);

            // A mouse x of 25 is expected to put the pointer at local x 50.
            Input.mousePosition = new Vector3(25, 0);
            top.Field<Toggle>("_togglePointer").isOn = true;
            Host.Frames(20);
            var pointer = seen.Field<RectTransform>("_transformPointer");
            Assert.True(pointer.gameObject.activeSelf);
            Assert.Equal(new Vector3(50, 0), pointer.localPosition);
            top.Field<Toggle>("_togglePointer").isOn = false;
            Host.Frames(4);
            Assert.False(pointer.gameObject.activeSelf);

            // Putting the presentation to sleep is expected to hide the speaker's top bar.
            Wake(id, false);
            Assert.False(top.gameObject.activeSelf);
        }
    }
}
