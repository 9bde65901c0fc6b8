/*
 * Loads a set of addressable meshes and materials when enabled and applies them to the listed
 * renderers once loading ends. On disable it can release them and apply nulls.
 */
using UnityEngine;
using PrinoNo.AddressablesLib.Model;
using PrinoNo.AddressablesLib.Model.Data;

namespace PrinoNo.AddressablesLib.Components
{
    public class AddressablesLoader : MonoBehaviour
    {
        public AddressablesLoaderData _data = new AddressablesLoaderData();

        private void OnEnable()
        {
            // Loads only from the released state, so re-enabling an object that is already loaded
            // does not stack a second load.
            if (_data._isReleased)
                AddressablesLoaderModel.Load(_data, ApplyToComponents);
        }

        private void OnDisable()
        {
            if (_data._toReleaseOnDisable && !_data._isReleased)
            {
                AddressablesLoaderModel.Release(_data);
                ApplyToComponents();
            }
        }

        private void ApplyToComponents()
        {
            AddressablesLoaderModel.ApplyToComponents(_data);
        }
    }
}
