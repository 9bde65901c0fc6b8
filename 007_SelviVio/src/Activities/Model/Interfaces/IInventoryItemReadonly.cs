/*
 * Read-only view of an inventory item's count, limit, progress values and applicability.
 */
namespace SelviVio.Activities.Model.Interfaces
{
	public interface IInventoryItemReadonly
	{
		int MaxNum { get; }
		int CurrentNum { get; }
		float ProductionProgress { get; }
		float CanApplyProgress { get; }
		bool CanApply { get; }
	}
}
