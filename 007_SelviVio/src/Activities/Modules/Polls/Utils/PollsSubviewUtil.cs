/*
 * Rebuilds a list of pooled answer items so that it holds exactly one item per answer, in answer
 * order.
 */
using System;
using System.Collections.Generic;
using SelviVio.Activities.Modules.Polls.Components.Items.Common;
using PrinoNo.CoreLib.Patterns.Pool;

namespace SelviVio.Activities.Modules.Polls.Utils
{
    public static class PollsSubviewUtil
    {
        public static void RecreateItems(
            List<TextAnswerItem> items,
            Pool<TextAnswerItem> pool,
            IReadOnlyList<string> answers,
            bool isToggle,
            bool canToggle,
            Action<int> buttonHandler,
            Action toggleHandler)
        {
            // Returns every current item to the pool and empties the list, so an empty answers
            // list leaves no items.
            PoolUtil.DeactivateAndClear(items, pool);
            for (var i = 0; i < answers.Count; i++)
            {
                var nextItem = pool.CreateOrActivate();
                var answer = answers[i];
                // Moving each item to the end keeps sibling order equal to answer order, even when
                // the pool hands back objects that sat elsewhere among the siblings.
                nextItem.transform.SetAsLastSibling();
                nextItem.Set(
                    answer,
                    i,
                    isToggle,
                    canToggle,
                    buttonHandler,
                    toggleHandler);
                items.Add(nextItem);
            }
        }
    }
}
