/*
 * Mirrors which objects in a serialized list are active, from the Photon owner to its observers.
 * The sender writes how many objects are active, then each active object's index in ascending
 * order. The receiver walks those indices: it switches off every object skipped between two
 * received indices, switches on each received one, and finally switches off everything after the
 * last. Both sides must hold the same list in the same order.
 */
using System.Collections.Generic;
using System.Linq;
using Photon.Pun;
using UnityEngine;
using PrinoNo.CoreLib.Utils.UnityBased;

namespace SelviVio.Core.Services.Network.Components
{
    public class ActiveStatesPhotonObserver : BasePhotonObserver
    {
        [SerializeField] private List<GameObject> _gameObjects;

        protected override void ProcessSend(PhotonStream stream, PhotonMessageInfo info)
        {
            var num = _gameObjects.Count(GameObjectUtil.IsActiveSelf);
            stream.SendNext(num);
            for (var index = 0; index < _gameObjects.Count; index++)
            {
                if (GameObjectUtil.IsActiveSelf(_gameObjects[index]))
                {
                    stream.SendNext(index);
                }
            }
        }

        protected override void ProcessReceive(PhotonStream stream, PhotonMessageInfo info)
        {
            var num = (int) stream.ReceiveNext();
            // Starting at -1 makes the first gap begin at index 0. For a list of 5 that receives 1
            // and 3: 0 off, 1 on, 2 off, 3 on, 4 off. An out-of-range index is skipped without
            // moving the pointer.
            var pointer = -1;
            for (var i = 0; i < num; i++)
            {
                var onIndex = (int) stream.ReceiveNext();
                if (onIndex < 0 || onIndex >= _gameObjects.Count)
                {
                    continue;
                }
                for (var j = pointer + 1; j < onIndex; j++)
                {
                    GameObjectUtil.ChangeStateIfNeed(_gameObjects[j], false);
                }
                pointer = onIndex;
                GameObjectUtil.ChangeStateIfNeed(_gameObjects[onIndex], true);
            }
            for (var j = pointer + 1; j < _gameObjects.Count; j++)
            {
                GameObjectUtil.ChangeStateIfNeed(_gameObjects[j], false);
            }
        }

        protected override void ProcessFrame()
        {
        }
    }
}
