/*
 * Serializable voice zone settings: an id chosen from the voice zone enum container, plus a mode
 * that defaults to All.
 */
using System;
using SelviVio.Core.Services.Voice.Model.EnumAttributes;
using SelviVio.Core.Services.Voice.Model.Enumerations;

namespace SelviVio.Core.Services.Voice.Model.Data
{
    [Serializable]
    public class VoiceZoneData
    {
        [VoiceZoneEnum] public int _id = default;
        public VoiceZoneMode _mode = VoiceZoneMode.All;
    }
}
