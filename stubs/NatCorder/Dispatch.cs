// Stand-in for NatCorder's DispatchUtility: onFrame is raised once a frame, at the end of the
// frame (LateUpdate), by a hidden MonoBehaviour that is created on the first subscription and
// survives scene loads.
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace NatCorder.Dispatch
{
    public static class DispatchUtility
    {
        private static Action _onFrame;
        private static Dispatcher _dispatcher;

        public static event Action onFrame
        {
            add
            {
                _onFrame += value;
                if (_dispatcher == null)
                {
                    var go = new GameObject("NatCorder Dispatch");
                    Object.DontDestroyOnLoad(go);
                    _dispatcher = go.AddComponent<Dispatcher>();
                }
            }
            remove => _onFrame -= value;
        }

        private sealed class Dispatcher : MonoBehaviour
        {
            private void LateUpdate() => _onFrame?.Invoke();
        }
    }
}
