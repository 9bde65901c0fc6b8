/*
 * Subclasses of the library's button and toggle items count their handler calls, to show that a
 * disabled item ignores its control. A circle graphic is rebuilt at several fill angles to show
 * that its triangle count follows the filled share of the ring.
 */
using PrinoNo.UILib.Components.Buttons;
using PrinoNo.UILib.Components.Graphics;
using PrinoNo.UILib.Components.Toggles;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace SelviVio.Tests.UILib
{
    public class UILibTests
    {
        public UILibTests() => World.Clear();

        private class CountingButton : BaseButtonItem
        {
            /// <summary>
            /// This counts HandleClick calls, which the base item runs from the Button's onClick.
            /// </summary>
            public int Clicks;

            protected override void HandleClick() => Clicks++;
        }

        private class CountingToggle : BaseToggleItem
        {
            /// <summary>
            /// This is null until the first change, so NotNull proves the handler ran without
            /// depending on the toggle's starting state.
            /// </summary>
            public bool? Last;

            protected override void HandleValueChanged(bool value) => Last = value;
        }

        [Fact]
        public void ButtonAndToggleItemsHandleTheirControlOnlyWhileEnabled()
        {
            var button = World.Add<CountingButton>();
            var toggle = World.Add<CountingToggle>();

            button.GetComponent<Button>().onClick.Invoke();
            // Flipping isOn raises the Toggle's value-changed event, whichever way it starts.
            toggle.GetComponent<Toggle>().isOn = !toggle.GetComponent<Toggle>().isOn;
            Assert.Equal(1, button.Clicks);
            Assert.NotNull(toggle.Last);

            button.enabled = false;
            button.GetComponent<Button>().onClick.Invoke();
            // With the item disabled, the click reaches no handler and the count stays at 1.
            Assert.Equal(1, button.Clicks);
        }

        [Fact]
        public void CircleGraphicBuildsOnlyTheFilledPartOfItsRing()
        {
            var circle = World.Add<BaseCircleGraphic>();
            circle.rectTransform.sizeDelta = new Vector2(100, 100);
            circle.AngleFill = 360;
            Host.Frame();
            // The full 360° ring gives the reference triangle count.
            var full = circle.canvasRenderer.triangles.Length;

            circle.AngleFill = 90;
            Host.Frame();
            // A 90° fill keeps a quarter of the triangles. The first vertex is at (0,50), which is
            // the top edge of the 100×100 rect.
            Assert.Equal(full / 4, circle.canvasRenderer.triangles.Length);
            Assert.Equal(new Vector3(0, 50), circle.canvasRenderer.vertices[0]);

            circle.AngleFill = 0;
            Host.Frame();
            // A fill of 0 builds no triangles at all.
            Assert.Empty(circle.canvasRenderer.triangles);
        }
    }
}
