/*
 * Each late update, turns a target transform toward the forward direction of the local character
 * entity found on this object or its parents.
 */
using SelviVio.App.Modules.Character.Entities;
using UnityEngine;
using PrinoNo.AssFramework.App.Modules.PlayerLoop;
using PrinoNo.AssFramework.App.Modules.PlayerLoop.Model.Interfaces;
using PrinoNo.CoreLib.Utils.UnityBased;

namespace SelviVio.Activities.Components.Helpers
{
    public class CharacterDirectionFollower : MonoBehaviour, ILateUpdateLooped
    {
        [SerializeField] private Transform  _transformTarget;
        [SerializeField] private float      _multiplierY;
        [SerializeField] private bool       _useReverse = true;

        private BaseLocalCharacterEntity    _characterEntity;
        
        void ILateUpdateLooped.ProcessLateUpdate()
        {
            // _multiplierY and _useReverse are passed through to PoseUtil unchanged.
            PoseUtil.SetDirection(_transformTarget, _characterEntity.Forward, _useReverse, _multiplierY);
        }

        private void Awake()
        {
            _transformTarget = _transformTarget == null ? transform : _transformTarget;
        }

        private void OnEnable()
        {
            // Looked up on every enable, so a change of parent while disabled is taken into
            // account. The search covers this object and its ancestors.
            _characterEntity = GetComponentInParent<BaseLocalCharacterEntity>();
            PlayerLoopModule.Add(this);
        }

        private void OnDisable()
        {
            PlayerLoopModule.Remove(this);
        }
	}
}
