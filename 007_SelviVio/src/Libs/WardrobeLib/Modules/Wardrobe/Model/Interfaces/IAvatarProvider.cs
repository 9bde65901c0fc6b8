using System;
using UnityEngine;

namespace SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Interfaces
{
	/// <summary>
	/// Gives the current avatar instance of a character and tells when it is replaced.
	/// </summary>
	public interface IAvatarProvider
	{
		event Action OnAvatarChanged;

		GameObject GameObject { get; }

		Animator Animator { get; }
	}
}
