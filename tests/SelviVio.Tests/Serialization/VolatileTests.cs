/*
 * Serializes a voice-chat event and reads it back with SerializedData. The test checks that the
 * round trip keeps the right concrete type, the sender, the room name, the enum kind, the nested
 * badge fields and the default volatility level.
 */
using SelviVio.Core.Model.Users.Data;
using SelviVio.Core.Systems.Communication.Model.Data;
using SelviVio.Core.Systems.Communication.Model.Enumerations;
using SelviVio.Libs.SerializationLib.Model.Data;
using SelviVio.Libs.SerializationLib.Model.Enumerations;
using Xunit;

namespace SelviVio.Tests.Serialization
{
    public class VolatileTests
    {
        [Fact]
        public void AVolatileMessageRoundTripsWithItsSenderNestedBadgeAndEnumKind()
        {
            var data = new VoiceChatEventData
            {
                SenderUserId = 42,
                RoomName = "42_638000000000000000",
                EventKind = VoiceChatEventKind.JoinRoomCommand,
                BadgeData = new BadgeData { UserId = 42, Version = 3, Name = "Ann Lee", CompanyCategory = 2 }
            };

            // Deserialize returns an object. IsType checks the exact type and casts it for the
            // asserts below.
            var back = Assert.IsType<VoiceChatEventData>(SerializedData.Deserialize(SerializedData.Serialize(data)));

            Assert.Equal(42, back.SenderUserId);
            Assert.Equal("42_638000000000000000", back.RoomName);
            Assert.Equal(VoiceChatEventKind.JoinRoomCommand, back.EventKind);
            // Level is never set in the initializer, so this pins the value it reads back as after
            // the round trip.
            Assert.Equal(VolatileLevel.NoVolatileDistribution, back.Level);
            // All four badge fields are compared as one tuple, so a mismatch in any of them fails
            // together.
            Assert.Equal((42, 3, "Ann Lee", 2), (back.BadgeData.UserId, back.BadgeData.Version, back.BadgeData.Name, back.BadgeData.CompanyCategory));
        }
    }
}
