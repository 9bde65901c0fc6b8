using SelviVio.Activities.Model.Enumerations;

namespace SelviVio.Activities.Model.Interfaces
{
	/// <summary>
	/// <para>This is the smallest interface required to create an entity.</para>
	/// </summary>
	public interface IActivityEntity
	{
		/// <summary>
		/// Identifies the activity.
		/// </summary>
		int ActivityId { get; }
		ActivityKind ActivityKind { get; }
	}
}
