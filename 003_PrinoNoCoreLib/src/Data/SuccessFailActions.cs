using System;

namespace PrinoNo.CoreLib.Data
{
    /// <summary>
    /// The two outcomes of one request, kept together while it is pending.
    /// </summary>
    public class SuccessFailActions
    {
        public readonly Action OnSuccess;
        public readonly Action OnFail;

        public SuccessFailActions(Action onSuccess, Action onFail)
        {
            OnSuccess = onSuccess;
            OnFail = onFail;
        }
    }
}
