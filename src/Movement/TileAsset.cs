/*
 * Base contract for anything on a cell: it decides whether entry is allowed and reacts to entering
 * and leaving.
 */
using UnityEngine;

namespace TwentyTwentyFive.Movement
{
    public abstract class TileAsset : MonoBehaviour
    {
        public abstract bool CanEnter(Vector2Int comingFrom, Vector2Int goingInto, Orientation orientation);
        public abstract void OnEnter(GameObject player);
        public abstract void OnLeave(GameObject player);
    }
}
