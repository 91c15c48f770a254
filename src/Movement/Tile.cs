/*
 * Represents a board cell: it can be entered only if its own canEnter flag is set and every
 * occupying asset agrees, and it forwards enter and leave events to each occupant in list order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TwentyTwentyFive.Movement
{
    public class Tile : TileAsset
    {
        public bool canEnter = true;

        public List<TileAsset> occupiedBy;
        
        
        public override bool CanEnter(Vector2Int comingFrom, Vector2Int goingInto, Orientation orientation)
        {
            // All returns true on an empty list, so an empty tile depends only on canEnter; the
            // occupants are still asked even when canEnter is false.
            return occupiedBy.All(tileAsset => tileAsset.CanEnter(comingFrom, goingInto, orientation)) && canEnter;
        }

        public override void OnEnter(GameObject player)
        {
            foreach (var tileAsset in occupiedBy)
            {
                tileAsset.OnEnter(player);
            }
        }

        public override void OnLeave(GameObject player)
        {
            foreach (var tileAsset in occupiedBy)
            {
                tileAsset.OnLeave(player);
            }
        }
    }
}
