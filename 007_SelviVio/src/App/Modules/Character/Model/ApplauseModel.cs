/*
 * Holds a global applause count that moves by one per call and has no lower bound. Each change
 * raises OnNumApplauseChanged, whose empty default handler avoids a null Invoke.
 */
using System;

namespace SelviVio.App.Modules.Character.Model
{
    public static class ApplauseModel
    {
        public static int NumApplause { get; private set; }

        public static event Action OnNumApplauseChanged = () => { };

        public static void IncrementNumApplause()
        {
            NumApplause++;
            OnNumApplauseChanged.Invoke();
        }
        
        public static void DecrementNumApplause()
        {
            NumApplause--;
            OnNumApplauseChanged.Invoke();
        }
    }
}
