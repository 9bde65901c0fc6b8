/*
 * Inspector-editable description of a visible channel. The sprite reference's asset GUID serves as
 * the avatar address, which is null when no reference is set.
 */
using System;
using UnityEngine.AddressableAssets;

namespace SelviVio.Core.Services.Chat.Model.Data
{
    [Serializable]
    public class MetaVisibleChannel
    {
        public string AvatarAddress => _reference?.AssetGUID;

        [UnityEngine.SerializeField] public bool _isSpecial;
        [UnityEngine.SerializeField] public string _visibleName;
        [UnityEngine.SerializeField] private AssetReferenceSprite _reference;
    }
}
