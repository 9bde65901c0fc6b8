/*
 * Starts a pictures poll by passing this component's serialized PicturesPollData instance,
 * uncopied, to PollsModule.StartPicturesPoll.
 */
using SelviVio.Activities.Entities.Activity;
using SelviVio.Activities.Modules.Polls.Model.Data.Common;
using UnityEngine;

namespace SelviVio.Activities.Modules.Polls.Entities
{
    public class PicturesPollActivity : ActivityWithoutSettings
    {
        [SerializeField] private PicturesPollData _data = new PicturesPollData();
        
        protected override void StartActivityRunning()
        {
            base.StartActivityRunning();
            
            PollsModule.StartPicturesPoll(_data);
        }
    }
}
