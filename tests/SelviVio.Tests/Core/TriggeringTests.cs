/*
 * Builds triggers and a tracked character, then moves the character frame by frame and checks the
 * condition states each handler records. Each trigger is one object holding a TriggerHolder, a
 * RecordingHandler and a TriggerCondition. The character comes with a main camera, CamerasModule
 * and TriggeringSystem. Each entry in States is one HandleState call, so a list shows both when a
 * handler was notified and whether its trigger's conditions held. The first test finds triggers by
 * zone bounds around the character's position. The second uses CharacterPhysics with colliders on
 * named layers.
 */
using System.Collections.Generic;
using PrinoNo.AssFramework.App.Modules.Cameras;
using PrinoNo.AssFramework.App.Modules.Cameras.Model.DataHolders;
using PrinoNo.AssFramework.App.Modules.Cameras.Model.Enumerations;
using PrinoNo.CoreLib.Components.Conditions;
using SelviVio.Core.Modules.Navigation;
using SelviVio.Core.Systems.Triggering;
using SelviVio.Core.Systems.Triggering.Components;
using SelviVio.Core.Systems.Triggering.Model.DataHolders;
using SelviVio.Core.Systems.Triggering.Model.Enumerations;
using SelviVio.Libs.GeometryLib.Model.Data;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace SelviVio.Tests.Core
{
    /// <summary>
    /// TriggeringSystem finding the character in trigger zones, and the handlers the scene hangs on
    /// those triggers.
    /// </summary>
    public class TriggeringTests
    {
        public TriggeringTests() => World.Clear();

        /// <summary>A world entity as the game's are: it reacts while its trigger's conditions hold.</summary>
        public class RecordingHandler : BaseTriggerHandler
        {
            /// <summary>
            /// One entry per HandleState call, holding the conditions' AreRespected value at that
            /// moment.
            /// </summary>
            public readonly List<bool> States = new List<bool>();

            protected override void HandleState() => States.Add(_conditions.AreRespected);
        }

        private static RecordingHandler BuildTrigger(Vector3 position, float size, TriggerDetectMode mode = TriggerDetectMode.CharacterPosition)
        {
            RecordingHandler handler = null;
            Host.Build(() =>
            {
                var go = new GameObject("Trigger");
                go.transform.position = position;
                var holder = go.AddComponent<TriggerHolder>();
                // The zone bounds are centred on the object with edge length size, so size 10 at
                // the origin spans -5 to 5. The zone constraint is on only in CharacterPosition
                // mode.
                holder._data = new TriggerData
                {
                    _detectMode = mode,
                    _kind = TriggerKind.OneAtOnce,
                    _useZoneConstraint = mode == TriggerDetectMode.CharacterPosition,
                    _zone = new ZoneData { _transform = go.transform, _bounds = new Bounds(Vector3.zero, Vector3.one * size) },
                };
                // Set fills a private field by name, so that handler and condition share the one
                // holder.
                handler = go.AddComponent<RecordingHandler>().Set("_triggerHolder", holder);
                go.AddComponent<TriggerCondition>().Set("_holder", holder);
            });
            return handler;
        }

        private static Transform BuildCharacter()
        {
            Transform character = null;
            Host.Build(() =>
            {
                var camera = World.Add<Camera>();
                camera.gameObject.AddComponent<CameraHolder>()._data = new CameraData { _cameraKind = CameraKind.Main, _camera = camera, _transform = camera.transform };
                World.Add<CamerasModule>();
                World.Add<TriggeringSystem>();
                character = new GameObject("Character").transform;
                // Starting at z = 20 puts the character outside every zone of the first test, so
                // the first frame records false.
                character.position = new Vector3(0, 0, 20);
            });
            NavigationModule.StartTracking(character);
            return character;
        }

        [Fact]
        public void TheNearestTriggerHoldingTheCharacterIsReachedAndLeftAsTheCharacterMoves()
        {
            var character = BuildCharacter();
            // The hall spans x from -5 to 5 and the door from 2 to 4. So x = 3 lies in both, while
            // x = -3 lies in the hall only.
            var hall = BuildTrigger(Vector3.zero, 10);
            var door = BuildTrigger(new Vector3(3, 0, 0), 2);
            Host.Frame();

            character.position = new Vector3(3, 0, 0);
            Host.Frame();
            // At x = 3 only the door, the nearer trigger, is reached. The hall records nothing
            // new.
            Assert.Equal(new[] { false, true }, door.States);
            Assert.Equal(new[] { false }, hall.States);

            character.position = new Vector3(-3, 0, 0);
            Host.Frame();
            character.position = new Vector3(0, 0, 20);
            Host.Frame();
            NavigationModule.StopTracking();

            // At x = -3 the door is left and the hall is reached. Back at z = 20 the hall is left,
            // and the door records nothing more.
            Assert.Equal(new[] { false, true, false }, door.States);
            Assert.Equal(new[] { false, true, false }, hall.States);
        }

        [Fact]
        public void APadUnderTheCharacterIsReachedByTheDownRayUntilABlockerLiesBetween()
        {
            var character = BuildCharacter();
            var pad = BuildTrigger(new Vector3(0, 0, 20), 1, TriggerDetectMode.CharacterPhysics);
            pad.gameObject.layer = LayerMask.NameToLayer("Trigger5m");
            // The collider sits on the Trigger5m layer, where the physics detection looks for
            // pads.
            pad.gameObject.AddComponent<SphereCollider>().radius = 0.2f;
            var ceiling = World.Add<CapsuleCollider>();
            // The capsule lies along x, 0.6 above the pad's position. On its default layer it does
            // not block.
            ceiling.transform.position = new Vector3(0, 0.6f, 20);
            ceiling.radius = 0.2f;
            ceiling.direction = 0;
            Host.Frame();
            Assert.Equal(new[] { false, true }, pad.States);

            // On the TriggerBlocker layer the same capsule now lies between the character and the
            // pad, so the pad is left.
            ceiling.gameObject.layer = LayerMask.NameToLayer("TriggerBlocker");
            Host.Frame();
            NavigationModule.StopTracking();
            Assert.Equal(new[] { false, true, false }, pad.States);
        }
    }
}
