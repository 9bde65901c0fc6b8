/*
 * Declares the attribute that marks voice zone ids and the enum container keyed by it.
 */
using PrinoNo.EnumLib.Model.EnumAttributes;

namespace SelviVio.Core.Services.Voice.Model.EnumAttributes
{
    public class VoiceZoneEnumAttribute : BaseEnumAttribute { }
    public class VoiceZoneEnumContainer : BaseEnumContainer<VoiceZoneEnumAttribute> {}
}
