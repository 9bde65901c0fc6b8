/*
 * Content step kinds with fixed values, numbered 0 to 2.
 */
namespace SelviVio.Core.Services.Content.Model.Enumerations
{
	public enum StepKind
	{
		ContentObject = 0,
		Dependencies = 1,
		Scene = 2
	}
}
