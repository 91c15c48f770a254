/*
 * Spawns copies of a ball prefab as children, registers each in the Container on this GameObject,
 * and after every spawn rescales the container's resolution and threshold and repositions all
 * registered balls. oldGridSize carries state between spawns: each spawn grows it along one axis,
 * is scaled against the previous value, then replaces it. Start fetches the Container and sets
 * oldGridSize to one before spawning, so it must run before any key press in Update.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TwentyTwentyFive
{
public class MetaBallManager : MonoBehaviour
{
    [SerializeField] private BouncingBall _metaBall;
    private Container metaContainer;
    private List<Vector3> targets;
    public Vector3 targetPosition;
    public float ganzScaleFactor;
    public float ballOffset;
    public int ballAmount;
    private Vector3 oldGridSize;
    void Start()
    {
        targetPosition = transform.localPosition;
        metaContainer = GetComponent<Container>();
        oldGridSize = Vector3.one;
        SpawnMetaBalls();


    }
    /// <summary>
    /// With an odd ballAmount the second loop takes the extra ball. Example: 5 spawns 2 plus 3.
    /// </summary>
    private void SpawnMetaBalls()
    {
        // Each call reads oldGridSize as the previous call left it. Example with ballAmount 4 from
        // (1,1,1): (1,2,1), (1,3,1), then (2,3,1), (3,3,1).
        for (int i = 0; i < ballAmount / 2; i++)
        {

            SpawnMetaBallToGrid(new Vector3(oldGridSize.x, oldGridSize.y + 1, oldGridSize.z), 3);
        }
        for (int i = 0; i < ballAmount - ballAmount / 2; i++)
        {


            SpawnMetaBallToGrid(new Vector3(oldGridSize.x + 1, oldGridSize.y, oldGridSize.z), 3);

        }
    }

    private void SpawnMetaBallToGrid(Vector3 newGridSize, int gridsize)
    {
        Debug.Log($"SpawnMetaBallToGrid {newGridSize}  gridsizeInt {gridsize} ");

        // This spawn position is replaced once ScaleResolution sets local positions.
        BouncingBall meta = Instantiate(_metaBall, transform.position - (new Vector3(0.5f, 1.5f, 0.5f)), Quaternion.identity);
        meta.transform.parent = transform;
        metaContainer.balls.Add(meta);
        // The grid size at spawn time doubles as the ball's position in the grid.
        meta.PositionInGrid = newGridSize;
        // Must run before oldGridSize is updated, since it compares the old size against the new
        // one.
        ScaleResolution(meta, oldGridSize, newGridSize, gridsize);
        oldGridSize = newGridSize;
    }

    public static float RemapClamped(float originalValue, float fromRangeMin, float fromRangeMax, float toRangeMin, float toRangeMax)
    {
        // Example: 1.5 in 0..3 gives 0.5, which maps to 0 in -0.5..0.5; values past either end
        // return that end.
        float amtToRemap = (originalValue - fromRangeMin) / (fromRangeMax - fromRangeMin);
        float outValue = 0.0f;

        if (amtToRemap > 1.0f)
            outValue = toRangeMax;
        else if (amtToRemap < 0.0f)
            outValue = toRangeMin;
        else
            outValue = toRangeMin + (toRangeMax - toRangeMin) * amtToRemap;
        return outValue;
    }

    private float ScaleResolution(BouncingBall gObject, Vector3 oldGridSize, Vector3 newGridsize, int gridSize)
    {

        //Scale Resolution and iso threshold 
        //bsp old  1x1 new 2x2 => (2/1)1 /(2/2)
        //          2x2 =>3x3 => (3/2)*2/3)
        //          2x2 =>2x3 => 
        var epsilon = 1e-6f;                        
        // Flooring every size at epsilon keeps the ratios below from dividing by zero.
        var newGridSizeX = Mathf.Max(newGridsize.x, epsilon);   
        var newGridSizeY = Mathf.Max(newGridsize.y, epsilon);
        var newGridSizeZ = Mathf.Max(newGridsize.z, epsilon);

        var currentGridSizeX = Mathf.Max(oldGridSize.x, epsilon);
        var currentGridSizeY = Mathf.Max(oldGridSize.y, epsilon);
        var currentGridSizeZ = Mathf.Max(oldGridSize.z, epsilon);

        var ratioX = currentGridSizeX / newGridSizeX;
        var ratioY = currentGridSizeY / newGridSizeY;
        var ratioZ = currentGridSizeZ / newGridSizeZ;


        // Smallest old/new ratio across axes. Example: old (1,1,1) and new (1,2,1) give ratios 1,
        // 0.5, 1, so 0.5.
        var scaleFactor = Mathf.Min(ratioX, ratioY, ratioZ);
        Debug.Log($"scalefactor: {scaleFactor} scalex: {newGridsize.x} scaley: {newGridsize.y} scale z: {newGridsize.z}");

        // Multiplies the current values, so growth compounds: with 0.5, resolution and threshold
        // both double on this spawn.
        metaContainer.resolution = metaContainer.resolution * (1.0f / scaleFactor);
        metaContainer.threshold = metaContainer.threshold * (1.0f / scaleFactor);
        foreach (var ball in metaContainer.balls)
        {
            // Every ball gets the same factor, recomputed on each spawn; 0.5 gives 1.5 times
            // ganzScaleFactor.
            ball.factor = ganzScaleFactor * (1 + scaleFactor);
        }
        foreach (var ball in metaContainer.balls)
        {
            //X scalieren,
            //1 => Bsp : 0.5 bis 1 wird zu -0.5 bis 0  
            var originalGridBallPositionX = RemapClamped(
                ball.PositionInGrid.x,
                0,
                gridSize,
                -0.5f,
                0.5f
            );

            var originalGridBallPositionY = RemapClamped(
                ball.PositionInGrid.y,
                0,
                gridSize,
                -0.5f,
                0.5f
            );

            var originalGridBallPositionZ = RemapClamped(
                ball.PositionInGrid.z,
                0,
                gridSize,
                -0.5f,
                0.5f
            );





            // Example: PositionInGrid (1,2,1) with gridSize 3 remaps to about (-0.17, 0.17,
            // -0.17), then x gains and y loses half the factor, and the whole vector is multiplied
            // by 1/scaleFactor.
            ball.transform.localPosition = new Vector3(
                originalGridBallPositionX + ball.factor / 2,
                originalGridBallPositionY - ball.factor / 2,
                originalGridBallPositionZ
                ) * (1.0f / scaleFactor);
        }
        return scaleFactor;
    }



    void Update()
    {
        if (Input.GetKeyUp(KeyCode.A))
        {
            // Passes gridSize 4 rather than the 3 used by SpawnMetaBalls, so the remap range
            // changes for every ball.
            SpawnMetaBallToGrid(new Vector3(oldGridSize.x, oldGridSize.y + 1, oldGridSize.z), 4);
        }
        if (Input.GetKeyUp(KeyCode.B))
        {
            // Added to the container so it is drawn; it is not given a grid position.
            BouncingBall meta = Instantiate(_metaBall, transform.position, Quaternion.identity);
            meta.transform.parent = transform;
            metaContainer.balls.Add(meta);
        }
    }


}
}
