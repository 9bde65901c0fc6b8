/*
 * Firestore-mapped form of an avatar's customization: a prefab index, part indices, blend shape
 * weights and two colour byte arrays. ConvertFrom fills it from an AvatarCustomizationData and
 * ConvertTo writes it back. A fresh instance starts with empty, non-null arrays.
 */
#region

using System;
using Firebase.Firestore;
using SelviVio.Libs.SerializationLib.Model.Data;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Data;
using static SelviVio.Libs.SerializationLib.Model.Utils.SerializationUtil;

#endregion

namespace SelviVio.Core.Model.Common.Data
{
    [FirestoreData]
    public class AvatarSerializedData : SerializedData
    {
        [FirestoreProperty] public int PrefabIndex { get; set; }
        [FirestoreProperty] public short[] PartsIndices { get; set; } = Array.Empty<short>();
        [FirestoreProperty] public float[] BlendShapes { get; set; } = Array.Empty<float>();
        [FirestoreProperty] public byte[] CustomColors { get; set; } = Array.Empty<byte>();
        [FirestoreProperty] public byte[] SpecialColors { get; set; } = Array.Empty<byte>();

        public void ConvertFrom(AvatarCustomizationData data)
        {
            PrefabIndex = data.PrefabIndex;
            // The index and shape arrays are assigned as they are. The colour arrays go through
            // SerializationUtil.Convert, which also receives the current value of the target
            // property.
            PartsIndices = data.PartsIndices;
            BlendShapes = data.BlendShapes;
            CustomColors = Convert(data.CustomColors, CustomColors);
            SpecialColors = Convert(data.SpecialColors, SpecialColors);
        }

        public void ConvertTo(AvatarCustomizationData data)
        {
            data.PrefabIndex = PrefabIndex;
            data.PartsIndices = PartsIndices;
            data.BlendShapes = BlendShapes;
            data.CustomColors = Convert(CustomColors, data.CustomColors);
            data.SpecialColors = Convert(SpecialColors, data.SpecialColors);
        }
    }
}
