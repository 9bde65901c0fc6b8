/*
 * Character action states with fixed values: None is 0 and Custom0 is 1.
 */
namespace SelviVio.App.Modules.Character.Model.Enumerations
{
	public enum CharacterActionState
	{
		None = 0,
		Custom0 = 1
	}
}
