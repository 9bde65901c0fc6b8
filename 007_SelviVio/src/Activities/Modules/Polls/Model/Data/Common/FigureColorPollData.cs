/*
 * Plain carrier of the sprites, colors, start id and captain role that FigureColorPollActivity
 * hands to the polls module.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SelviVio.Activities.Modules.Polls.Model.Data.Common
{
    public class FigureColorPollData
    {
        public List<Sprite> Sprites { get; set; }
        
        public List<Color> Colors { get; set; }
        
        public long ActivityStartId { get; set; }
        
        public int PlayerRoleCaptain { get; set; }
    }
}
