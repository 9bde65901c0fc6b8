/*
 * Checks that EnumModel takes an enum type's names from a container component. With no container
 * only None exists; an enabled container adds its items after None, and an item with a count
 * expands into indexed names. The names remain after the container is disabled and are gone once
 * its object is destroyed.
 */
using PrinoNo.EnumLib.Model;
using PrinoNo.EnumLib.Model.Data;
using PrinoNo.EnumLib.Model.EnumAttributes;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

namespace SelviVio.Tests.EnumLib
{
    public class EnumLibTests
    {
        public EnumLibTests() => World.Clear();

        public class RoomEnum : BaseEnumAttribute
        {
        }

        public class RoomsContainer : BaseEnumContainer<RoomEnum>
        {
        }

        [Fact]
        public void EnumNamesComeFromTheEnabledContainerAfterNone()
        {
            Assert.Equal(new[] { "None" }, EnumModel.GetEnumNames<RoomEnum>());

            var container = new GameObject("rooms").AddComponent<RoomsContainer>();
            container._items.Add(new EnumItem { _name = "Hall" });
            container._items.Add(new EnumItem { _name = "Tree", _count = 2 });
            // Toggling enabled after the items are added runs the container's enable handling with
            // those items in place.
            container.enabled = false;
            container.enabled = true;

            Assert.Equal(new[] { "None", "Hall", "Tree_0", "Tree_1" }, EnumModel.GetEnumNames<RoomEnum>());
            Assert.Equal(4, EnumModel.GetEnumCount<RoomEnum>());
            // Index 4 is past the last name, so empty text comes back.
            Assert.Equal(string.Empty, EnumModel.GetEnumName<RoomEnum>(4));

            container.enabled = false;
            Assert.Equal("Tree_1", EnumModel.GetEnumName<RoomEnum>(3));
            Object.DestroyImmediate(container.gameObject);
            Assert.Equal(1, EnumModel.GetEnumCount<RoomEnum>());
        }
    }
}
