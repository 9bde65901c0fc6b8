/*
 * Each setter stores or clamps its value and marks the vertices dirty, and OnPopulateMesh then
 * rebuilds a strip of quads between an outer circle and an inner circle fitted to the rect.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrinoNo.UILib.Components.Graphics
{
    /// <summary>
    /// A ring filled clockwise over AngleFill degrees from AngleStart (0 is up), e.g. a progress
    /// indicator: 180 fills half of it.
    /// </summary>
    public class BaseCircleGraphic : MaskableGraphic
    {
        [SerializeField] private float _angleFill = 360f;
        [SerializeField] private float _angleStart;
        [SerializeField] private float _thickness = 10f;
        [SerializeField] private int _segments = 64;

        public float AngleFill
        {
            get => _angleFill;
            set
            {
                // The value is clamped, so 400 becomes 360 and -10 becomes 0.
                _angleFill = Mathf.Clamp(value, 0f, 360f);
                SetVerticesDirty();
            }
        }

        public float AngleStart
        {
            get => _angleStart;
            set
            {
                _angleStart = value;
                SetVerticesDirty();
            }
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();

            var rect = rectTransform.rect;
            var outer = Mathf.Min(rect.width, rect.height) * 0.5f;
            var inner = Mathf.Max(0f, outer - _thickness);
            // This gives about one step per segment of a full ring: 64 segments at 180 degrees
            // give 32 steps, and never fewer than 1.
            var steps = Mathf.Max(1, Mathf.CeilToInt(_segments * _angleFill / 360f));

            if (_angleFill <= 0f) return;

            for (var i = 0; i <= steps; i++)
            {
                var angle = (_angleStart + _angleFill * i / steps) * Mathf.Deg2Rad;
                // Sine for x and cosine for y put angle 0 straight up and make growing angles turn
                // clockwise.
                var direction = new Vector3(Mathf.Sin(angle), Mathf.Cos(angle));

                vh.AddVert(rect.center + (Vector2)(direction * outer), color, Vector4.zero);
                vh.AddVert(rect.center + (Vector2)(direction * inner), color, Vector4.zero);

                if (i == 0) continue;

                var last = vh.currentVertCount - 1;
                // last is the new inner vertex; the two triangles join the previous outer and
                // inner pair to the new pair.
                vh.AddTriangle(last - 3, last - 1, last - 2);
                vh.AddTriangle(last - 2, last - 1, last);
            }
        }
    }
}
