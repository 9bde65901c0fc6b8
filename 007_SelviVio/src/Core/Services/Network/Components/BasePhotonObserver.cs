/*
 * Base for components that sync over Photon through a PhotonView supplied by an
 * IPhotonViewProvider on this object or a parent. Binding is tried on enable and start, and again
 * whenever the provider reports a binding change. Binding registers the component as an observed
 * component and switches the view to unreliable-on-change sync. Disable and destroy undo it.
 * Subclasses supply the send, receive and per-frame work, and the player loop calls the per-frame
 * work while the component is enabled.
 */
using System;
using SelviVio.Core.Model.Shared;
using SelviVio.Core.Services.Network.Model.Interfaces;
using Photon.Pun;
using PrinoNo.AssFramework.App.Modules.PlayerLoop;
using PrinoNo.AssFramework.App.Modules.PlayerLoop.Model.Interfaces;
using UnityEngine;

namespace SelviVio.Core.Services.Network.Components
{
	public abstract class BasePhotonObserver : MonoBehaviour, IPunObservable, IUpdateLooped
	{
		private IPhotonViewProvider _photonViewProvider;
		private PhotonView _photonView;
		
		private static float MaxPhotonObserverInterval => SharedModel.EventSettings.MaxPhotonObserverInterval;
		
		
		protected bool IsPhotonViewBind { get; private set; }
		protected bool IsMine => _photonView != null && _photonView.IsMine;
		
		
		void IPunObservable.OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
		{
			// Serialization is skipped until a view is bound.
			if (!IsPhotonViewBind && _photonView == null)
			{
				return;
			}
			
			if (stream.IsWriting)
			{
				// Sends a count of elapsed intervals, for example 10.5 s / 0.5 = 21. The value
				// changes every interval, so on-change sync still sends at least that often.
				stream.SendNext((int)(Time.time / MaxPhotonObserverInterval));
				ProcessSend(stream, info);
			}
			else
			{
				// NOTE :: Skip because not needed at this moment.
				stream.ReceiveNext();
				ProcessReceive(stream, info);
			}
		}

		void IUpdateLooped.ProcessUpdate()
		{
			ProcessFrame();
		}

		protected virtual void OnEnable()
		{
			// Start repeats the bind attempt in case the view was not yet available here.
			PlayerLoopModule.Add(this);
			BindIfNeedAndCan();
		}
		
		protected virtual void Start()
		{
			BindIfNeedAndCan();
		}
		
		protected virtual void OnDisable()
		{
			PlayerLoopModule.Remove(this);
			UnbindIfCan();
		}
		
		protected virtual void OnDestroy()
		{
			UnbindIfCan();
		}

		protected virtual void HandlePhotonViewBind() {}
		protected virtual void HandlePhotonViewUnbind() {}

		protected abstract void ProcessSend(PhotonStream stream, PhotonMessageInfo info);
		protected abstract void ProcessReceive(PhotonStream stream, PhotonMessageInfo info);
		protected abstract void ProcessFrame();

		private void BindIfNeedAndCan()
		{
			BindToPhotonViewProviderIfNeedAndCan();
			BindToPhotonViewIfNeedAndCan(_photonViewProvider?.PhotonView);
		}
		
		private void BindToPhotonViewProviderIfNeedAndCan()
		{
			if (_photonViewProvider == null)
			{
				// Runs only while no provider is held, so the change handler is subscribed once
				// per binding.
				_photonViewProvider = gameObject.GetComponentInParent<IPhotonViewProvider>();
				if (_photonViewProvider != null)
				{
					_photonViewProvider.OnBindingStateChanged += BindingStateChangedHandler;
				}
			}
		}
		
		private void BindToPhotonViewIfNeedAndCan(PhotonView photonView)
		{
			if (!IsPhotonViewBind && photonView != null)
			{
				// Destroyed entries are dropped first. Sorting by type name makes the stream order
				// of observed components independent of bind order.
				photonView.ObservedComponents.RemoveAll(o => o == null);
				photonView.ObservedComponents.Add(this);
				photonView.ObservedComponents.Sort(ComparisonByTypeName);
				photonView.Synchronization = ViewSynchronization.UnreliableOnChange;

				_photonView = photonView;
				IsPhotonViewBind = true;
				
				HandlePhotonViewBind();
			}
		}
		
		private void UnbindIfCan()
		{
			UnbindFromPhotonViewProviderIfCan();
			UnbindFromPhotonViewIfCan();
		}
		
		/// <summary>
		/// Unsubscribing stops the provider from calling into a disabled or destroyed component.
		/// </summary>
		private void UnbindFromPhotonViewProviderIfCan()
		{
			if (_photonViewProvider != null)
			{
				_photonViewProvider.OnBindingStateChanged -= BindingStateChangedHandler;
				_photonViewProvider = null;
			}
		}

		private void UnbindFromPhotonViewIfCan()
		{
			if (IsPhotonViewBind)
			{
				if (_photonView != null)
				{
					_photonView.ObservedComponents.Remove(this);
					_photonView = null;
				}

				IsPhotonViewBind = false;
				
				HandlePhotonViewUnbind();
			}
		}
		
		/// <summary>
		/// Binds when a view appears and unbinds when it disappears.
		/// </summary>
		private void BindingStateChangedHandler()
		{
			var photonView = _photonViewProvider?.PhotonView;
			if (!IsPhotonViewBind)
			{
				if (photonView != null)
				{
					BindToPhotonViewIfNeedAndCan(photonView);
				}
			}
			else
			{
				if (photonView == null)
				{
					UnbindFromPhotonViewIfCan();
				}
			}
		}
		
		private static int ComparisonByTypeName(Component x, Component y)
		{
			return string.CompareOrdinal(x.GetType().Name, y.GetType().Name);
		}
	}
}
