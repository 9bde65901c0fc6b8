/*
 * Defines an enum attribute whose fixed names come from the Names list through Persistent, with
 * CanSlidePersistent turned on, plus a container class bound to that attribute through
 * BaseEnumContainer.
 */
using System.Collections.Generic;
using PrinoNo.EnumLib.Model.EnumAttributes;

namespace SelviVio.Activities.Model.EnumAttributes
{
    public class ActivitiesSlotsEnumAttribute : BaseEnumAttribute
    {
        private static readonly List<string> Names = new ()
        {
            "RightPanel",
            "OtherUserSubview",
            "Badge",
            "GameScreenSubviews",
            "ChatButtons",
            "ActionsPanel",
            "MyCharacter",
            "OtherCharacter",
            "ChatTopPanel",
            "AdminSubviews",
            "Legacy_GameScreenSubviews",
            "TutorialPages"
        };
        /// <summary>
        /// Every read returns the same static list instance, so any edit made through Persistent
        /// affects all callers.
        /// </summary>
        public override List<string> Persistent => Names;
        public override bool CanSlidePersistent => true;
    }
    public class ActivitiesSlotsEnumContainer : BaseEnumContainer<ActivitiesSlotsEnumAttribute>
    {
    }
}
