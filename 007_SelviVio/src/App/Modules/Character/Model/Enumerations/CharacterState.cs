namespace SelviVio.App.Modules.Character.Model.Enumerations
{
	/// <summary>
	/// Values are fixed by number, so new states belong at the end rather than in between.
	/// </summary>
	public enum CharacterState
	{
		Idle = 0,
		Walking = 1,
		Running = 2,
		Jumping = 3,
		SittingA = 4,
		SittingB = 5,
		DancingA = 6,
		DancingB = 7,
		DancingC = 8,
		DancingD = 9,
		DancingE = 10,
		HandUp = 11,
		/// <summary>
		/// The first of the reaction states, which follow it in the order of the reactions.
		/// </summary>
		CustomStateA = 12,
		/// <summary>
		/// The first of the dances numbered up to Dancing10, after the six reaction states.
		/// </summary>
		DancingMike = CustomStateA + 6,
		Dancing10 = DancingMike + 10,
	}
}
