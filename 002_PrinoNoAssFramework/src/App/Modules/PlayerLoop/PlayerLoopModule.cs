/*
 * Dispatches per-frame calls to registered objects from this singleton's own Update, LateUpdate
 * and FixedUpdate. Add and Remove do not touch the live lists. They queue into pending add and
 * remove lists, and each Unity callback applies its pending changes before iterating. Changes made
 * from inside a callback therefore take effect on that callback's next run, without altering the
 * list being enumerated. The three loops are independent, so an object implementing several
 * interfaces must be added to each one it needs.
 */
using System;
using System.Collections.Generic;
using PrinoNo.AssFramework.App.Modules.PlayerLoop.Model.Interfaces;
using PrinoNo.AssFramework.Core.Modules;
using PrinoNo.CoreLib.Utils.UnityBased;

namespace PrinoNo.AssFramework.App.Modules.PlayerLoop
{
    public class PlayerLoopModule : BaseMonoModule<PlayerLoopModule>
    {
        /// <summary>
        /// Live lists, iterated each frame. The same object added twice is called twice per frame.
        /// </summary>
        private readonly List<IUpdateLooped> _updateCollection = new();
        private readonly List<ILateUpdateLooped> _lateUpdateCollection = new();
        private readonly List<IFixedUpdateLooped> _fixedUpdateCollection = new();

        /// <summary>
        /// Pending additions, merged into the live lists at the start of the matching callback.
        /// </summary>
        private readonly List<IUpdateLooped> _toAddUpdate = new();
        private readonly List<ILateUpdateLooped> _toAddLateUpdate = new();
        private readonly List<IFixedUpdateLooped> _toAddFixedUpdate = new();

        /// <summary>
        /// Pending removals, applied after the additions in the same step.
        /// </summary>
        private readonly List<IUpdateLooped> _toRemoveUpdate = new();
        private readonly List<ILateUpdateLooped> _toRemoveLateUpdate = new();
        private readonly List<IFixedUpdateLooped> _toRemoveFixedUpdate = new();

        /// <summary>
        /// Stored once, so each frame reuses the same delegate instances instead of converting the
        /// method group on every call.
        /// </summary>
        private static readonly Action<IUpdateLooped> ActionCallUpdate = CallUpdate;
        private static readonly Action<ILateUpdateLooped> ActionCallLateUpdate = CallLateUpdate;
        private static readonly Action<IFixedUpdateLooped> ActionCallFixedUpdate = CallFixedUpdate;

        private static readonly Action<IUpdateLooped> ActionRemoveUpdate = RemoveUpdate;
        private static readonly Action<ILateUpdateLooped> ActionRemoveLateUpdate = RemoveLateUpdate;
        private static readonly Action<IFixedUpdateLooped> ActionRemoveFixedUpdate = RemoveFixedUpdate;

        /// <summary>
        /// Добавляет объект в цикл обновлений (Update)
        /// </summary>
        /// <param name="looped">Объект цикла обновлений</param>
        public static void Add(IUpdateLooped looped)
        {
            // Queued only. The object is first called in the next Update.
            Instance._toAddUpdate.Add(looped);
        }

        /// <summary>
        /// Удаляет объект с цикла обновлений (Update)
        /// </summary>
        /// <param name="looped">Объект цикла обновлений</param>
        public static void Remove(IUpdateLooped looped)
        {
            // Queued only. The object is still called if this runs during the current Update loop.
            Instance._toRemoveUpdate.Add(looped);
        }


        /// <summary>
        /// Добавляет объект в цикл обновлений (LateUpdate)
        /// </summary>
        /// <param name="looped">Объект цикла обновлений</param>
        public static void Add(ILateUpdateLooped looped)
        {
            Instance._toAddLateUpdate.Add(looped);
        }

        /// <summary>
        /// Удаляет объект с цикла обновлений (LateUpdate)
        /// </summary>
        /// <param name="looped">Объект цикла обновлений</param>
        public static void Remove(ILateUpdateLooped looped)
        {
            Instance._toRemoveLateUpdate.Add(looped);
        }


        /// <summary>
        /// Добавляет объект в цикл обновлений (FixedUpdate)
        /// </summary>
        /// <param name="looped">Объект цикла обновлений</param>
        public static void Add(IFixedUpdateLooped looped)
        {
            Instance._toAddFixedUpdate.Add(looped);
        }

        /// <summary>
        /// Удаляет объект с цикла обновлений (FixedUpdate)
        /// </summary>
        /// <param name="looped">Объект цикла обновлений</param>
        public static void Remove(IFixedUpdateLooped looped)
        {
            Instance._toRemoveFixedUpdate.Add(looped);
        }


        /// <summary>
        /// Unity runs FixedUpdate zero or more times per frame, then Update, then LateUpdate, so
        /// each list is refreshed at its own step.
        /// </summary>
        private void Update()
        {
            ProcessAddRemove(_updateCollection, _toAddUpdate, _toRemoveUpdate, ActionRemoveUpdate);

            ProcessFrame(_updateCollection, ActionCallUpdate);
        }

        private void LateUpdate()
        {
            ProcessAddRemove(_lateUpdateCollection, _toAddLateUpdate, _toRemoveLateUpdate, ActionRemoveLateUpdate);

            ProcessFrame(_lateUpdateCollection, ActionCallLateUpdate);
        }

        private void FixedUpdate()
        {
            ProcessAddRemove(_fixedUpdateCollection, _toAddFixedUpdate, _toRemoveFixedUpdate, ActionRemoveFixedUpdate);

            ProcessFrame(_fixedUpdateCollection, ActionCallFixedUpdate);
        }


        private static void ProcessAddRemove<T>(List<T> collection, List<T> toAdd, List<T> toRemove,
            Action<T> removeAction)
        {
            // Additions are applied before removals. An Add and a Remove queued for the same
            // object before one callback therefore cancel out, whichever was called first.
            if (toAdd.Count > 0)
            {
                collection.AddRange(toAdd);
                toAdd.Clear();
            }

            if (toRemove.Count > 0)
            {
                // Each removal deletes only the first matching entry, so a duplicate registration
                // needs one Remove per Add.
                toRemove.ForEach(removeAction);
                toRemove.Clear();
            }
        }

        private static void ProcessFrame<T>(List<T> collection, Action<T> action)
        {
            // A callback that calls Add or Remove only changes the pending lists, so this foreach
            // is not invalidated.
            foreach (var looped in collection) TryCatchUtil.TryInvoke(action, looped);
        }

        private static void CallUpdate(IUpdateLooped looped)
        {
            looped.ProcessUpdate();
        }

        private static void CallLateUpdate(ILateUpdateLooped looped)
        {
            looped.ProcessLateUpdate();
        }

        private static void CallFixedUpdate(IFixedUpdateLooped looped)
        {
            looped.ProcessFixedUpdate();
        }


        private static void RemoveUpdate(IUpdateLooped looped)
        {
            // This method is static, so it reaches the live list through Instance, the same object
            // whose Update passed the list in.
            Instance._updateCollection.Remove(looped);
        }

        private static void RemoveLateUpdate(ILateUpdateLooped looped)
        {
            Instance._lateUpdateCollection.Remove(looped);
        }

        private static void RemoveFixedUpdate(IFixedUpdateLooped looped)
        {
            Instance._fixedUpdateCollection.Remove(looped);
        }
    }
}
