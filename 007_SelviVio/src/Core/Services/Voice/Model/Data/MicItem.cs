/*
 * Describes one selectable microphone; its defaults describe a Photon microphone with id -1 named
 * by the Photon suffix.
 */
using Photon.Voice.Unity;

namespace SelviVio.Core.Services.Voice.Model.Data
{
    public class MicItem
    {
        public const string PhotonSuffix = "Photon";

        public Recorder.MicType MicType { get; set; } = Recorder.MicType.Photon;
        public string Name { get; set; } = PhotonSuffix;
        public int Id { get; set; } = -1;
    }
}
