using UnityEngine;

namespace SelviVio.Activities.Model.Interfaces
{
	/// <summary>
	/// <para>This interface is used to add custom settings.</para>
	/// </summary>
	public interface IActivityEntityWithSettings : IActivityEntity
	{
		/// <summary>
		/// Prefab holding custom settings.
		/// </summary>
		GameObject  PrefabSettings { get; }
	}
}
