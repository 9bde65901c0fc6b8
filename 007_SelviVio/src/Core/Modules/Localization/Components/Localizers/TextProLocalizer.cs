/*
 * Binds the base localizer to a TextMeshPro TMP_Text; RequireComponent keeps a TMP_Text on the
 * object for the Text property to find.
 */
using TMPro;
using UnityEngine;

namespace SelviVio.Core.Modules.Localization.Components.Localizers
{
    [RequireComponent(typeof(TMP_Text))]
    public class TextProLocalizer : BaseTextLocalizer<TMP_Text>
    {
        protected override void UpdateText() => 
            Text.text = GetLocalized();
        
        protected override void ResetTextImpl() => 
            Text.text = string.Empty;

        protected override string GetLabelText() =>
            Text.text;
    }
}
