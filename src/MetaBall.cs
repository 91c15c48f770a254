/*
 * Carries a scale factor and a grid position; Start is empty but overridable.
 */
using UnityEngine;

namespace TwentyTwentyFive
{
public class MetaBall : MonoBehaviour
{
    public float factor;
    public Vector3 PositionInGrid;

    public virtual void Start()
    {
    }
}
}
