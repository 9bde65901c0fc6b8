// Stand-in for DOTween's Ease: the easing curves that are used, Linear and OutQuad (DOTween's
// default), written from their usual textbook formulas (t in 0..1 to eased progress).

namespace DG.Tweening
{
    public enum Ease
    {
        Unset,
        Linear,
        OutQuad = 6,
    }

    internal static class EaseFunctions
    {
        internal static float Evaluate(Ease ease, float t)
        {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            switch (ease)
            {
                case Ease.Unset:
                    return Evaluate(DOTween.defaultEaseType == Ease.Unset ? Ease.OutQuad : DOTween.defaultEaseType, t);
                case Ease.OutQuad: return 1f - (1f - t) * (1f - t);
                default: return t;
            }
        }
    }
}
