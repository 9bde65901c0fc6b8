/*
 * Exposes a Photon PhotonView, plus an event raised when the binding state changes.
 */
using System;
using Photon.Pun;

namespace SelviVio.Core.Services.Network.Model.Interfaces
{
	public interface IPhotonViewProvider
	{
		PhotonView PhotonView { get; }

		event Action OnBindingStateChanged;
	}
}
