/*
 * A tile that always accepts entry and fires onFinished when it and every Finish in otherFinishes
 * are stood on; leaving clears its own flag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace TwentyTwentyFive.Movement
{
public class Finish : TileAsset
{
    [SerializeField]
    private UnityEvent onFinished;
    [SerializeField]
    private List<Finish> otherFinishes;
    
    public bool isStandingOn = false;

    public override bool CanEnter(Vector2Int comingFrom, Vector2Int goingInto, Orientation orientation)
    {
        return true;
    }

    public override void OnEnter(GameObject player)
    {
        isStandingOn = true;
        // If two finishes list each other, the first one entered returns here and the second
        // fires; an empty list fires on every entry.
        foreach(Finish finish in otherFinishes)
        {
            if(!finish.isStandingOn)
            {
                return;
            }
        }
        print("Finished");
        onFinished.Invoke();
    }

    public override void OnLeave(GameObject player)
    {
        isStandingOn = false;
    }
}
}
