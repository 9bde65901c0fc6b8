/*
 * Base for popups that wait for another user's answer. Show stores that user's id, and an accepted
 * or rejected event for that same id hides the popup; events for other ids are ignored.
 */
namespace SelviVio.App.Screens.Game.Popups.Voice.Waiting
{
    public abstract class BaseWaitingPopupSubview : BaseVoicePopupSubview
    {
        private int _otherUserId;

        public void Show(int otherUserId)
        {
            _otherUserId = otherUserId;

            gameObject.SetActive(true);
        }

        protected override void ProcessKeysInput()
        {
            // No keys processing
        }

        protected void HandleAccepted(int otherUserId)
        {
            HandleWith(otherUserId);
        }

        protected void HandleRejected(int otherUserId)
        {
            HandleWith(otherUserId);
        }

        private void HandleWith(int otherUserId)
        {
            if (otherUserId == _otherUserId)
            {
                Hide();
            }
        }
    }
}
