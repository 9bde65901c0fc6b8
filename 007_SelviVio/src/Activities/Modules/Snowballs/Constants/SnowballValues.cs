/*
 * Compile-time constants for snowball timings, throw forward and up factors, and gravity. Being
 * const, they are copied into calling code at build time.
 */
namespace SelviVio.Activities.Modules.Snowballs.Constants
{
    public static class SnowballValues
    {
        public const float SnowInHandTime = 1f;
        public const float MinTimeToThrow = 1.3f;
        public const float MaxTimeToThrow = 1.5f;
        public const float RechargedTime = 2.5f;
        public const float HitDuration = 2f;
        public const float ForwardFactor = 8f;
        public const float UpFactor = 4.3f;
        public const float Gravity = 9f;
    }
}
