using UnityEngine;

namespace SelviVio.Core.Modules.Localization.Components.Localizers
{
    public abstract class BaseTextLocalizer<T> : BaseTextLocalizer where T : Component
    {
        [SerializeField]
        T _text;
        
        protected T Text
        {
            get
            {
                InitTextIfNeed();
                return _text;
            }
        }

        protected void OnValidate() => InitTextIfNeed();


        private void InitTextIfNeed()
        {
            // Unity's overloaded equality treats a destroyed or unassigned component
            // reference as null, so it is replaced.
            if (_text == null)
                _text = GetComponent<T>();
        }
    }
}
