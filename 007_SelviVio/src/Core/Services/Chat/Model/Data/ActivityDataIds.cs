/*
 * Groups an activity id with its server and session data id lists. The lists are stored as passed,
 * so they are the same list objects the caller holds.
 */
using System.Collections.Generic;

namespace SelviVio.Core.Services.Chat.Model.Data
{
    public class ActivityDataIds
    {
        public int ActivityId { get; }
        public List<int> ServerDataIds { get; }
        public List<int> SessionDataIds { get; }
        
        public ActivityDataIds(int activityId, List<int> serverDataIds, List<int> sessionDataIds)
        {
            ActivityId = activityId;
            ServerDataIds = serverDataIds;
            SessionDataIds = sessionDataIds;
        }
    }
}
