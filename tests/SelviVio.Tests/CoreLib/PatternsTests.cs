/*
 * Checks the CoreLib patterns through small subclasses. The patterns are listed behaviours, the
 * latent singleton, a mono service in the locator, object pools, conditions reaching a handler
 * through ConditionsContainer, the typed event bus, and data holders collected from a hierarchy.
 * Each test starts from World.Clear. Host.Frame is run after Object.Destroy, because Unity
 * completes that destruction only at the end of the frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrinoNo.CoreLib.Components.Conditions;
using PrinoNo.CoreLib.Patterns.DataHolder;
using PrinoNo.CoreLib.Patterns.EventBus;
using PrinoNo.CoreLib.Patterns.Listing;
using PrinoNo.CoreLib.Patterns.Pool;
using PrinoNo.CoreLib.Patterns.ServiceLocator.Locator;
using PrinoNo.CoreLib.Patterns.ServiceLocator.Service;
using PrinoNo.CoreLib.Patterns.Singleton;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

namespace SelviVio.Tests.CoreLib
{
    public class PatternsTests
    {
        public PatternsTests() => World.Clear();

        /// <summary>
        /// An empty subclass gives this test its own static lists.
        /// </summary>
        public class Listed : ListedMonoBehaviour<Listed>
        {
        }

        [Fact]
        public void ListedBehavioursFollowEnableDisableAndDestroy()
        {
            var a = World.Add<Listed>();
            var b = World.Add<Listed>();
            Assert.Contains(a, Listed.GetAllEnabled());

            b.enabled = false;
            Assert.DoesNotContain(b, Listed.GetAllEnabled());
            // A disabled entry stays in GetAll but leaves GetAllEnabled.
            Assert.Contains(b, Listed.GetAll());

            Object.Destroy(a.gameObject);
            // Destruction completes at the frame's end, so a frame runs before the lists are
            // checked.
            Host.Frame();
            Assert.DoesNotContain(a, Listed.GetAll());
            Assert.DoesNotContain(a, Listed.GetAllEnabled());
        }

        public class Singleton : LatentMonoSingleton<Singleton>
        {
            /// <summary>
            /// Exposes the protected Instance, which first finds the placed object. Once that
            /// object is destroyed, Instance creates a new one.
            /// </summary>
            public static Singleton Current => Instance;
        }

        [Fact]
        public void LatentSingletonFindsTheSceneObjectAndIsCreatedAgainAfterDestroy()
        {
            var placed = World.Add<Singleton>();
            Assert.Same(placed, Singleton.Current);

            Object.Destroy(placed.gameObject);
            Host.Frame();
            var created = Singleton.Current;
            Assert.NotNull(created);
            Assert.NotSame(placed, created);
        }

        public interface IClock : IService
        {
            int Now { get; }
        }

        public class Clock : BaseMonoService<IClock, Clock>, IClock
        {
            public int Now => 42;
        }

        [Fact]
        public void ServiceLocatorRegistersTheMonoServiceUntilItIsDestroyed()
        {
            // Reading Service yields a working Clock and registers it under IClock.
            var service = Clock.Service;
            Assert.Equal(42, service.Now);
            Assert.True(ServiceLocator.HasService<IClock>());

            // DestroyImmediate makes the unregistration visible without running a frame.
            Object.DestroyImmediate(((Clock)service).gameObject);
            Assert.False(ServiceLocator.HasService<IClock>());
        }

        [Fact]
        public void PoolReusesDeactivatedInstancesAndPrefabsPoolKeepsOneStackPerPrefab()
        {
            var prefab = Host.MakePrefab(new GameObject("item").AddComponent<Listed>());
            var pool = new Pool<Listed>();
            var items = new List<Listed>();
            // The pool starts empty, so both calls below create new instances.
            pool.InitIfNotYet(prefab, null);
            items.Add(pool.CreateOrActivate());
            items.Add(pool.CreateOrActivate());
            var second = items[1];

            // Deactivates each item into the pool and empties the list. Taking from the pool then
            // hands back second, the item deactivated last.
            items.DeactivateAndClear(pool);
            Assert.Empty(items);
            Assert.Equal(2, pool.NumInactive);
            Assert.False(second.gameObject.activeSelf);
            Assert.Same(second, pool.CreateOrActivate());
            Assert.True(second.gameObject.activeSelf);

            // PrefabsPool keys instances by prefab, so an instance deactivated under the same
            // prefab is reused.
            var instance = PrefabsPool.CreateOrActivate(prefab.gameObject);
            PrefabsPool.Deactivate(instance, prefab.gameObject);
            Assert.Same(instance, PrefabsPool.CreateOrActivate(prefab.gameObject));
        }

        public class Flag : BaseCondition
        {
            /// <summary>
            /// A static event shared by every Flag, so one Raise makes every subscribed flag
            /// re-check.
            /// </summary>
            public static event Action OnChanged = () => { };
            public bool Value;

            public void Raise() => OnChanged();

            /// <summary>
            /// UpdateStateImpl re-evaluates the condition whenever the shared event fires.
            /// </summary>
            protected override void AddHandlersImpl() => OnChanged += UpdateStateImpl;
            protected override void RemoveHandlersImpl() => OnChanged -= UpdateStateImpl;
            protected override bool IsConditionRespected() => Value;
        }

        public class Counter : BaseConditionsHandler
        {
            public int Respected;
            public int States;

            protected override void HandleState()
            {
                States++;
                base.HandleState();
            }

            protected override void HandleConditionsRespected() => Respected++;
        }

        [Fact]
        public void ConditionChangeReachesItsHandlerThroughTheContainer()
        {
            var go = new GameObject("zone");
            var handler = go.AddComponent<Counter>();
            var a = go.AddComponent<Flag>();
            var b = go.AddComponent<Flag>();
            // The container on the object combines both flags and stays false while either flag is
            // false.
            Assert.False(go.GetComponent<ConditionsContainer>().AreRespected);

            a.Value = true;
            a.Raise();
            Assert.Equal(0, handler.Respected);

            b.Value = true;
            b.Raise();
            // Both flags now hold, so the handler counts one respected state.
            Assert.Equal(1, handler.Respected);

            // The repeated raise changes nothing, so it adds neither a HandleState call nor a
            // respected count. States ends at 2 after three raises.
            b.Raise();
            Assert.Equal(1, handler.Respected);
            Assert.Equal(2, handler.States);
        }

        private abstract class Data
        {
        }

        private abstract class SharedData : Data
        {
        }

        private class Weather : SharedData
        {
        }

        private class Ping : Data
        {
        }

        [Fact]
        public void EventBusSendsExactTypesToHandlersAndSubtypesToAbstractHandlers()
        {
            var bus = new EventBus<Data>();
            var got = new List<string>();
            Action<Weather> weather = _ => got.Add("weather");
            bus.AddHandler(weather);
            // A throwing handler does not stop the next Ping handler from running, and Dispatch
            // does not pass the exception on to the test.
            bus.AddHandler<Ping>(_ => throw new InvalidOperationException());
            bus.AddHandler<Ping>(_ => got.Add("ping"));
            // Abstract handlers receive every subtype: Weather is a SharedData, while Ping is not.
            bus.AddAbstractHandler<SharedData>(_ => got.Add("shared"));

            bus.Dispatching.Dispatch(new Weather());
            bus.Dispatching.Dispatch(new Ping());
            bus.RemoveHandler(weather);
            bus.Dispatching.Dispatch(new Weather());

            // Trace: the first Weather gives "weather" then "shared", Ping gives "ping", and the
            // Weather sent after removal gives "shared" alone.
            Assert.Equal(new[] { "weather", "shared", "ping", "shared" }, got);
        }

        [Serializable]
        public class Question
        {
            public string _text;
        }

        public class QuestionHolder : DataHolder<Question>
        {
        }

        [Fact]
        public void DataHoldersGiveTheirDataFromARootInNaturalNameOrder()
        {
            var root = new GameObject("questions");
            // Names are given out of order to show that natural ordering puts Q2 before Q10.
            foreach (var name in new[] { "Q10", "Q2", "Q1" })
                World.Add<QuestionHolder>(root).Set("_data", new Question { _text = name }).name = name;
            // An inactive holder with no data, counted only when inactive holders are included.
            World.Add<QuestionHolder>(root).gameObject.SetActive(false);

            // The inactive holder is left out, and the other three come back in natural name
            // order: Q1, Q2, Q10.
            var ordered = DataHolderUtil.GetAllFrom<Question>(root, false, true).Select(q => q._text);
            Assert.Equal(new[] { "Q1", "Q2", "Q10" }, ordered);
            Assert.Equal(3, DataHolderUtil.GetAll<Question>(false).Count());
            Assert.Equal(4, DataHolderUtil.GetAll<Question>(true).Count());
        }
    }
}
