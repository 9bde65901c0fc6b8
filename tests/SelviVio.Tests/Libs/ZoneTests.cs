/*
 * Checks zone containment. Box and sphere zones are placed by their transform's position and
 * rotation, and only a zone marked dynamic follows a transform that moves later. IsInZone is
 * called both as an extension on ZoneData and through ZoneUtil.
 */
using SelviVio.Libs.GeometryLib.Model.Data;
using SelviVio.Libs.GeometryLib.Model.Enumerations;
using SelviVio.Libs.GeometryLib.Model.Utils;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

namespace SelviVio.Tests.Libs
{
    public class ZoneTests
    {
        public ZoneTests() => World.Clear();

        [Fact]
        public void ABoxZoneTurnsWithItsTransformAndASphereUsesTheXExtent()
        {
            var transform = new GameObject("zone").transform;
            transform.position = new Vector3(10, 0, 0);
            // Euler(0, 90, 0) turns local z onto world x and local x onto world -z, about the
            // position (10, 0, 0).
            transform.rotation = Quaternion.Euler(0, 90, 0);
            // Size (8, 2, 2) gives half extents (4, 1, 1).
            var box = new ZoneData { _shape = ZoneShape.Box, _bounds = new Bounds(Vector3.zero, new Vector3(8, 2, 2)), _transform = transform };
            var sphere = new ZoneData { _shape = ZoneShape.Sphere, _bounds = new Bounds(new Vector3(0, 0, 5), new Vector3(4, 100, 100)), _transform = transform };

            // Turned by 90 degrees, the box's long x side lies along world z.
            Assert.True(box.IsInZone(new Vector3(10, 0, 3.9f)));
            // Offset (1, 1, 0) is local (0, 1, 1), exactly on the box's edge, and is expected
            // inside.
            Assert.True(box.IsInZone(new Vector3(11, 1, 0)));
            // Offset 3 along world x is 3 along local z, past the half extent of 1.
            Assert.False(box.IsInZone(new Vector3(13, 0, 0)));

            // The centre (0, 0, 5) is turned too: it lands at (15, 0, 0); the radius is 2.
            Assert.True(sphere.IsInZone(new Vector3(16.9f, 0, 0)));
            // The y and z sizes of 100 play no part; 3 above the centre is past the radius of 2.
            Assert.False(sphere.IsInZone(new Vector3(15, 3, 0)));
        }

        [Fact]
        public void OnlyADynamicZoneFollowsItsMovingTransform()
        {
            var transform = new GameObject("zone").transform;
            var dynamicZone = new ZoneData { _isDynamic = true, _transform = transform };
            var staticZone = new ZoneData { _transform = transform };
            // With default bounds, each zone is checked at its transform's starting position, the
            // origin.
            Assert.True(dynamicZone.IsInZone(Vector3.zero));
            Assert.True(ZoneUtil.IsInZone(staticZone, Vector3.zero));

            transform.position = new Vector3(20, 0, 0);
            // After the move and a frame, the static zone keeps the place it had when first used,
            // while the dynamic zone follows.
            Host.Frame();

            Assert.True(dynamicZone.IsInZone(new Vector3(20, 0, 0)));
            Assert.False(ZoneUtil.IsInZone(staticZone, new Vector3(20, 0, 0)));
            Assert.True(ZoneUtil.IsInZone(staticZone, Vector3.zero));
        }
    }
}
