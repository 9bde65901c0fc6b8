/*
 * Serializable movement speeds read by the input module: normal walking speed, boosted speed, and
 * the speed at which movement counts as running.
 */
using System;
using UnityEngine;

namespace SelviVio.Libs.InputLib.Modules.Input.Model.Configs
{
    [Serializable]
    public class InputConfig
    {
        #region Fields

        [SerializeField]
        public float _boostedSpeed = 9f;
        
        [SerializeField]
        public float _minRunningSpeed = 5;

        [SerializeField]
        public float _moveSpeed = 3f;

        #endregion
    }
}
