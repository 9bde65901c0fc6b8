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
            // The C# null check skips Unity's overloaded equality, so a destroyed component
            // reference is not replaced.
            if (_text is null)
                _text = GetComponent<T>();
        }
    }
}
