/*
 * Carries the serialized feature kind and the _isMine flag that derived feature components read.
 */
using SelviVio.App.Modules.Character.Model.Enumerations;
using UnityEngine;

namespace SelviVio.App.Modules.Character.Components.Common.Features {
    public abstract class BaseFeature : MonoBehaviour {
        [SerializeField] public FeatureKind _kind;
        [SerializeField] protected bool _isMine;
    }
}
