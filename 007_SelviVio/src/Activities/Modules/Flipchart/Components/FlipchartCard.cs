using UnityEngine;

namespace SelviVio.Activities.Modules.Flipchart.Components {
    /// <summary>
    /// One card of a flip chart board, under its left or right root. The editing popup shows
    /// copies of the cards; a click on a copy's Button moves it to the other side.
    /// </summary>
    public class FlipchartCard : MonoBehaviour {
        public enum Position {
            Left,
            Right,
        }
    }
}
