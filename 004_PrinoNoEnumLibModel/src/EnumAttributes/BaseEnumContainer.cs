/*
 * Unity component holding the editable item list for attribute type T. Because it also runs in
 * edit mode, enabling it publishes the expanded names to EnumModel and disabling it removes them.
 */
using System.Collections.Generic;
using UnityEngine;
using PrinoNo.EnumLib.Model.Data;

namespace PrinoNo.EnumLib.Model.EnumAttributes {
    [ExecuteInEditMode]
    public abstract class BaseEnumContainer<T> : MonoBehaviour where T : BaseEnumAttribute, new() {
        public List<EnumItem> _items = new List<EnumItem>();

        private void OnEnable() {
            EnumModel.ApplyNames(this);
        }

        private void OnDisable() {
            EnumModel.ResetNames<T>();
        }
    }
}
