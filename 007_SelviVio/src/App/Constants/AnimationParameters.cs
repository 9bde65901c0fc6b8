/*
 * Animator parameter hashes, computed once.
 */
using UnityEngine;

namespace SelviVio.App.Constants
{
    public static class AnimationParameters
    {
        /// <summary>
        /// nameof is fixed at compile time, so these hashes do not depend on the consts below being
        /// initialized first.
        /// </summary>
        public static readonly int PlayerStateId = Animator.StringToHash(nameof(PlayerState));
        public static readonly int ActionStateId = Animator.StringToHash(nameof(ActionState));

        private const string PlayerState = nameof(PlayerState);
        private const string ActionState = nameof(ActionState);
    }
}
