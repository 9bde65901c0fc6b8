/*
 * Base for activity modules. Each enabled module registers its serialized list of slot data with
 * SlotsModel, and withdraws the same list when disabled, so the registered slots follow which
 * modules are active.
 */
using System.Collections.Generic;
using SelviVio.Activities.Model.Data;
using SelviVio.Activities.Model;
using UnityEngine;
using UnityEngine.Serialization;
using PrinoNo.AssFramework.Core.Modules;
using PrinoNo.EnumLib.Model.Interfaces;

namespace SelviVio.Activities.Modules
{
    public abstract class BaseActivitiesModule<T> : BaseMonoModule<T>, IWithEnumAttributes where T : BaseActivitiesModule<T>
    {
        [FormerlySerializedAs("_gamificationItems")] [SerializeField] private List<SlotsData> _slotsItems;

        //__________________________________________________________________________________________
        protected virtual void OnEnable()
        {
            SlotsModel.AddItems(_slotsItems);
        }

        protected virtual void OnDisable()
        {
            SlotsModel.RemoveItems(_slotsItems);
        }
    }
}
