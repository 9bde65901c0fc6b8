/*
 * Inspector-serialized answer pattern paired with a result index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SelviVio.Activities.Modules.Polls.Model.DataHolders
{
    [Serializable]
    public class MatrixResultData
    {
        [SerializeField] public List<int> _answers = new List<int>();
        [SerializeField] public int _resultIndex;

        /// <summary>
        /// Compares only the common prefix of both lists, so a shorter list matches any longer one
        /// that starts the same way. Stored {1, 0, 2} fits {1, 0} but not {1, 1}, and an empty list
        /// on either side always fits.
        /// </summary>
        public bool IsSuitable(List<int> answers)
        {
            for (var i = 0; i < Mathf.Min(answers.Count, _answers.Count); i++)
            {
                if (_answers[i] != answers[i])
                {
                    return false;
                }
            }

            return true;
        }
    }
}
