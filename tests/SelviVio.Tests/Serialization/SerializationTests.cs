/*
 * Tests the serialization library in four separate cases: SerializedData packing stored data and
 * unpacking it to its own subclass, local data turned into bytes under the short names its
 * FirestoreProperty attributes give, avatar colours turned into bytes and back, and a map of
 * stored containers per owner that accepts only a newer version. Each test builds its own objects,
 * so the tests share no state and need no order.
 */
using Firebase.Firestore;
using SelviVio.Core.Model.Common.Data;
using SelviVio.Libs.SerializationLib.Model.Data;
using SelviVio.Libs.SerializationLib.Model.Data.Local;
using SelviVio.Libs.SerializationLib.Model.Data.Stored;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.Shared;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.User;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Data;
using UnityEngine;
using Xunit;

namespace SelviVio.Tests.Serialization
{
    public class SerializationTests
    {
        [Fact]
        public void StoredDataRoundTripsThroughSerializeToTheSameSubclass()
        {
            var data = new UniversalServerSharedData { DataId = 5, Version = 3 };
            // 1L << 40 is 1,099,511,627,776, outside the int range, so the round trip must keep
            // all 64 bits.
            data.Data.Long = 1L << 40;
            data.Data.FloatArray = new[] { 0.5f, -2f };
            // The null element checks that an array keeps a null in its place.
            data.Data.StringArray = new[] { "a", null };

            var packed = SerializedData.Serialize(data);
            var back = Assert.IsType<UniversalServerSharedData>(SerializedData.Deserialize(packed));

            Assert.Equal(5, back.DataId);
            Assert.Equal(3, back.Version);
            Assert.Equal(1L << 40, back.Data.Long);
            Assert.Equal(new[] { 0.5f, -2f }, back.Data.FloatArray);
            Assert.Equal(new[] { "a", null }, back.Data.StringArray);
            // A type name that no subclass has comes back as null.
            Assert.Null(SerializedData.Deserialize(new object[] { "Unknown.Type", "{}" }));
        }

        [FirestoreData]
        private class Settings : LocalSerializedData
        {
            [FirestoreProperty("AA")] public int Level { get; set; } = 1;
            [FirestoreProperty("AB")] public string Name { get; set; } = "default";
        }

        [Fact]
        public void LocalDataKeepsItsValuesThroughItsBytesUnderTheirStoredNames()
        {
            var bytes = new Settings { Level = 7, Name = "x" }.SerializeBytes();
            Assert.Contains("\"AA\":7", System.Text.Encoding.UTF8.GetString(bytes));

            var back = new Settings();
            back.DeserializeBytes(bytes);
            Assert.Equal(7, back.Level);
            Assert.Equal("x", back.Name);

            var partial = new Settings();
            // Only AA is given here, so Name keeps its initializer's "default" and a missing field
            // leaves its value alone.
            partial.DeserializeBytes(System.Text.Encoding.UTF8.GetBytes("{\"AA\":2}"));
            Assert.Equal("default", partial.Name);
        }

        [Fact]
        public void AvatarColoursGoIntoFreshBytesAndBackIntoFreshColours()
        {
            var stored = new AvatarSerializedData();
            stored.ConvertFrom(new AvatarCustomizationData { CustomColors = new Color[] { Color.red }, SpecialColors = new Color[] { Color.green, Color.blue } });
            // One colour takes four bytes, its R, G, B and A each scaled to 0–255: red gives 255,
            // 0, 0, 255.
            Assert.Equal(new byte[] { 255, 0, 0, 255 }, stored.CustomColors);
            // Two colours at four bytes each give 8 bytes.
            Assert.Equal(8, stored.SpecialColors.Length);

            var view = new AvatarCustomizationData();
            stored.ConvertTo(view);
            Assert.Equal(new Color[] { Color.red }, view.CustomColors);
            Assert.Equal(new Color[] { Color.green, Color.blue }, view.SpecialColors);
        }

        [Fact]
        public void ContainersMapKeepsOnlyANewerVersionPerOwner()
        {
            var map = new StoredDataContainersMap<SessionUserData>();
            Assert.True(map.UpdateIfNewerVersion(7, new UniversalSessionUserData { UserId = 7, DataId = 2, Version = 5 }));
            // Version 5 again is not newer than the stored 5, so the map refuses it.
            Assert.False(map.UpdateIfNewerVersion(7, new UniversalSessionUserData { UserId = 7, DataId = 2, Version = 5 }));
            Assert.True(map.UpdateIfNewerVersion(8, new UniversalSessionUserData { UserId = 8, DataId = 2, Version = 1 }));
            Assert.Equal(5, map.GetOrNull(7, 2).Version);

            // Only owner 7's data is dropped; owner 8's stays.
            map.ResetDataFor(7);
            Assert.False(map.HasData(7, 2));
            Assert.True(map.HasData(8, 2));
            // Owner 9 has no data, so GetOrInit creates an entry with the asked DataId.
            Assert.Equal(2, map.GetOrInit<UniversalSessionUserData>(9, 2).DataId);
        }
    }
}
