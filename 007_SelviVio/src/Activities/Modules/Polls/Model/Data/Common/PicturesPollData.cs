/*
 * Inspector-serialized pictures poll: a question id plus answers, each pairing a sprite with a
 * result string that PicturesPollPopupSubview shows as a localization id once that picture is
 * chosen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SelviVio.Activities.Modules.Polls.Model.Data.Common
{
    [Serializable]
    public class PicturesPollData
    {
        [SerializeField] public string _question = string.Empty;
        [SerializeField] public List<PictureAnswer> _pictureAnswers = new List<PictureAnswer>();

        [Serializable]
        public class PictureAnswer
        {
            [SerializeField] public Sprite _sprite;
            [SerializeField] public string _result;
        }
    }
}
