/*
 * Plays a round of applause sounds once ApplauseModel.NumApplause reaches _numApplauseForCommon,
 * and ignores count changes while a round is running.
 */
using System.Collections;
using SelviVio.App.Modules.Character.Model;
using PrinoNo.CoreLib.Utils.UnityBased;
using UnityEngine;

namespace SelviVio.App.Modules.Character.Components.Common {
    public class CommonApplausePerformer : MonoBehaviour {
        [SerializeField] private AudioSource[] _audioSources = System.Array.Empty<AudioSource>();
        [SerializeField] private float[] _delays = { 1f, 1.5f };
        [SerializeField] private int _numApplauseForCommon = 1;

        private bool _isApplauseNow;

        private void OnEnable() {
            _isApplauseNow = false;
            ApplauseModel.OnNumApplauseChanged += NumApplauseHandler;
        }

        private void OnDisable() {
            ApplauseModel.OnNumApplauseChanged -= NumApplauseHandler;
        }

        private void NumApplauseHandler() {
            if (!_isApplauseNow && ApplauseModel.NumApplause >= _numApplauseForCommon) {
                StartCoroutine(ClappingCoroutine());
            }
        }

        private IEnumerator ClappingCoroutine() {
            _isApplauseNow = true;
            for (int i = 0; i < _audioSources.Length; i++) {
                // The waits accumulate and cycle through the delays: with the default delays,
                // three sources play at 1, 2.5 and 3.5 seconds.
                yield return CoroutinesUtil.GetWaitForSeconds(_delays[i % _delays.Length]);
                _audioSources[i].Play();
            }

            // Cleared only after the last source has started, so the next count change can begin a
            // new round.
            _isApplauseNow = false;
        }
    }
}
