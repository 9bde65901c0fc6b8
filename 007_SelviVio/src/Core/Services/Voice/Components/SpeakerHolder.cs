/*
 * Exposes the user id of the Photon speaker's remote actor, or an empty string when there is no
 * actor, and whether the speaker is playing.
 */
using Photon.Voice.Unity;
using PrinoNo.CoreLib.Patterns.Listing;
using UnityEngine;

namespace SelviVio.Core.Services.Voice.Components
{
    public class SpeakerHolder : ListedMonoBehaviour<SpeakerHolder>
    {
        [SerializeField] private Speaker _speaker;

        public string UserId => _speaker.Actor == null ? string.Empty : _speaker.Actor.UserId;

        public bool IsPlaying => _speaker.IsPlaying;
    }
}
