/*
 * Float tuning values for character jumping, level of detail, fake moving and rotating, speed
 * limits and chat badge range.
 */
namespace SelviVio.App.Modules.Character.Constants
{
	public static class CharacterConstants
	{
		public const float JumpTime = 1.1f;
		public const float MineLodFactor = 0.35f;

		public const float FakeMovingMaxDuration = 5f;
		public const float FakeRotationDuration = 0.3f;
		public const float FakeRotationsDuration = 0.6f;

		// constraints
		public const float MinWalkingSpeed = 1f;
		public const float MinRunningSpeed = 4f;
		public const float UsualRunningSpeed = 8f;

		// chatting
		private const float MaxBadgeDistance = 10f;
		/// <summary>
		/// Equals 10 × 10 = 100, the square of the badge distance, for comparing with a squared
		/// distance without a square root.
		/// </summary>
		public const float MaxBadgeDistanceSqr = 10f * 10f;
	}
}
