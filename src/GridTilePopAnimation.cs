using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GridTilePopAnimation : MonoBehaviour
{
    public Transform[] tiles; // Array of tiles to animate
    public Transform[] upperTiles; // Array of upper tiles to animate
    public GameObject[] particleSystems; // Array of particle systems to confetti!
    public float minPopHeight = 1f; // Minimum height to pop the tile
    public float maxPopHeight = 3f; // Maximum height to pop the tile
    public float scaleDuration = 0.5f; // Duration of the scaling animation
    public float fallDuration = 1f; // Duration of the falling animation
    public float popInterval = 0.1f; // Interval between popping tiles

    private int totalTiles; // Total number of tiles (normal + upper)
    private int completedAnimations; // Counter for completed animations

    void Start()
    {
        // Enable the Animator found in each upper tile's children and play it at a random point
        foreach (var animator in upperTiles.Where(t => t.gameObject.GetComponentInChildren<Animator>() != null).Select(t => t.gameObject.GetComponentInChildren<Animator>()))
        {
            animator.enabled = true;
            // Normalized time 0..1 starts each animator at a random point in layer 0's current
            // state so upper tiles are not in sync.
            animator.Play(0, -1, Random.Range(0f, 1f));
        }   
        
        // Both arrays are counted because completedAnimations is incremented by every AnimateTile
        // run, normal and upper.
        totalTiles = tiles.Length + upperTiles.Length; // Calculate total number of tiles

        // Initialize all tiles' scale to zero
        foreach (var tile in tiles)
        {
            tile.localScale = Vector3.zero;
        }

        foreach (var tile in upperTiles)
        {
            tile.localScale = Vector3.zero;
            // Upper tiles stay inert while they drop in; scripts and colliders come back in
            // EnableScriptsCollidersAndParticlesWhenDone.
            foreach(var script in tile.GetComponents<MonoBehaviour>()) 
            {
                script.enabled = false;
            }
            foreach (var collider in tile.GetComponents<Collider>()) 
            {
                collider.enabled = false;
            }
        }

        // Deactivate the particles
        foreach (var particle in particleSystems) 
        {
            particle.SetActive(false);
        }

        // Start the tile popping animation
        StartCoroutine(PopTiles(() => 
        {
            // Upper tiles only begin once the last normal-tile batch has been started, not once
            // those tiles have landed.
            StartCoroutine(PopUpperTiles(() => 
            {
                // ... and enable everything when done
                StartCoroutine(EnableScriptsCollidersAndParticlesWhenDone());
            }));
        }));
    }

    IEnumerator PopTiles(System.Action onComplete)
    {
        List<Transform> remainingTiles = new List<Transform>(tiles);

        while (remainingTiles.Count > 0)
        {
            // Random.Range with ints excludes the upper bound, so a batch is 1 to 3 tiles, capped
            // at the count left; e.g. with 2 left the range is 1..2, giving 1 or 2.
            int tilesToPop = Random.Range(1, Mathf.Min(4, remainingTiles.Count + 1));

            for (int i = 0; i < tilesToPop; i++)
            {
                int randomIndex = Random.Range(0, remainingTiles.Count);
                Transform randomTile = remainingTiles[randomIndex];

                // Start the animation for the selected tile
                StartCoroutine(AnimateTile(randomTile));

                // Remove the selected tile from the list of remaining tiles
                remainingTiles.RemoveAt(randomIndex);
            }

            // Once random tiles come in
            yield return new WaitForSeconds(popInterval);
        }

        // After all tiles are out
        onComplete?.Invoke();
    }

    IEnumerator PopUpperTiles(System.Action onComplete)
    {
        List<Transform> remainingUpperTiles = new List<Transform>(upperTiles);

        while (remainingUpperTiles.Count > 0)
        {
            // Same batching as PopTiles: 1 to 3 upper tiles per step, never more than remain.
            int tilesToPop = Random.Range(1, Mathf.Min(4, remainingUpperTiles.Count + 1));

            for (int i = 0; i < tilesToPop; i++)
            {
                int randomIndex = Random.Range(0, remainingUpperTiles.Count);
                Transform randomTile = remainingUpperTiles[randomIndex];

                // Start the animation for the selected tile
                StartCoroutine(AnimateTile(randomTile));

                // Remove the selected tile from the list of remaining tiles
                remainingUpperTiles.RemoveAt(randomIndex);
            }

            // Once random tiles come in
            yield return new WaitForSeconds(popInterval);
        }

        // After all tiles are out
        onComplete?.Invoke();
    }

    IEnumerator AnimateTile(Transform tile)
    {
        // The current position is the resting spot; the tile is lifted by popHeight and falls back
        // to it.
        Vector3 startPosition = tile.position;
        // Float Random.Range is inclusive, so the lift is anywhere from minPopHeight to
        // maxPopHeight, e.g. 1 to 3 units by default.
        float popHeight = Random.Range(minPopHeight, maxPopHeight);
        Vector3 highestPosition = startPosition + Vector3.up * popHeight;

        // Set the tile to the highest position and scale
        tile.position = highestPosition;
        tile.localScale = Vector3.zero;

        // Animate the tile to expand
        float elapsedTime = 0f;
        // The loop exits before t reaches 1, so the scale is set to one exactly afterwards.
        while (elapsedTime < scaleDuration)
        {
            // A scaleDuration of zero or less skips this loop and the tile snaps to full size.
            float t = elapsedTime / scaleDuration;
            tile.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, t);
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        tile.localScale = Vector3.one;

        // Animate the tile to fall
        elapsedTime = 0f;
        while (elapsedTime < fallDuration)
        {
            float t = elapsedTime / fallDuration;
            tile.position = Vector3.Lerp(highestPosition, startPosition, t);
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        // Snap to the resting spot because the last Lerp step stops short of t = 1.
        tile.position = startPosition;

        // Increment the completed animations counter
        completedAnimations++;

        // Play the big plop sound when we're done
        CS.AudioToolkit.AudioController.Play("PlopBurst", CS.AudioToolkit.AudioChannelType.Default);
    }

    /// <summary>
    /// Started after the last upper batch begins, then polls each frame until every tile has
    /// landed.
    /// </summary>
    IEnumerator EnableScriptsCollidersAndParticlesWhenDone()
    {
        // Wait until all tiles have been popped
        while (completedAnimations < totalTiles)
        {
            yield return null;
        }
        foreach (var tile in tiles)
        {
            EnableScriptsAndCollidersOnTile(tile);
        }

        foreach (var tile in upperTiles)
        {
            EnableScriptsAndCollidersOnTile(tile);
        }

        foreach (var particle in particleSystems) 
        {
            particle.SetActive(true);
        }
    }

    void EnableScriptsAndCollidersOnTile(Transform tile)
    {
        // Enable all MonoBehaviour scripts on the tile
        foreach (var script in tile.GetComponents<MonoBehaviour>())
        {
            script.enabled = true;
        }

        // Enable all Collider components on the tile
        foreach (var collider in tile.GetComponents<Collider>())
        {
            collider.enabled = true;
        }
    }

    void DisableScriptsAndCollidersOnTile(Transform tile)
    {
        // Disable all MonoBehaviour scripts on the tile
        foreach (var script in tile.GetComponents<MonoBehaviour>())
        {
            script.enabled = false;
        }

        // Disable all Collider components on the tile
        foreach (var collider in tile.GetComponents<Collider>())
        {
            collider.enabled = false;
        }
    }

    public void ReverseTiles() 
    {
        // Reset so the counters counted during reverse start from zero; the intro finished with it
        // equal to totalTiles.
        completedAnimations = 0;
        StartCoroutine(ReverseTileAnimation(() => 
        {
            // Loads the next scene in build order; the active scene must not be the last in the
            // build list.
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
        }));
    }

    IEnumerator ReverseTileAnimation(System.Action onComplete) 
    {

        // Disable the scripts and colliders on the tiles
        foreach (var tile in tiles)
        {
            DisableScriptsAndCollidersOnTile(tile);
        }

        foreach (var tile in upperTiles)
        {
            DisableScriptsAndCollidersOnTile(tile);
        }

        // Disable the particles
        foreach (var particle in particleSystems) 
        {
            particle.SetActive(false);
        }

        // Upper tiles are not awaited; only the tiles batch is yielded on, and its wait for every
        // tile, normal and upper, decides when the next scene loads.
        StartCoroutine(ReverseTilesBatch(upperTiles));

        yield return StartCoroutine(ReverseTilesBatch(tiles));

        onComplete?.Invoke();
    }

    IEnumerator ReverseTilesBatch(Transform[] tileBatch)
    {
        List<Transform> remainingTiles = new List<Transform>(tileBatch);

        while (remainingTiles.Count > 0)
        {
            int tilesToPop = Random.Range(1, Mathf.Min(4, remainingTiles.Count + 1));

            for (int i = 0; i < tilesToPop; i++)
            {
                int randomIndex = Random.Range(0, remainingTiles.Count);
                Transform randomTile = remainingTiles[randomIndex];

                // Start the animation for the selected tile
                StartCoroutine(ReverseAnimateTile(randomTile));

                // Remove the selected tile from the list of remaining tiles
                remainingTiles.RemoveAt(randomIndex);
            }

            // Once random tiles come in
            yield return new WaitForSeconds(popInterval);
        }

        // Wait until all tiles have been popped; the counter is shared by both batches
        while (completedAnimations < totalTiles)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Reverse of AnimateTile: rise first over fallDuration, then shrink over scaleDuration.
    /// </summary>
    IEnumerator ReverseAnimateTile(Transform tile) 
    {
        // The tile rises from wherever it is now, normally its resting spot after the intro.
        Vector3 startPosition = tile.position;
        float popHeight = Random.Range(minPopHeight, maxPopHeight);
        Vector3 highestPosition = startPosition + Vector3.up * popHeight;

        // Animate the tile to rise from its current position
        float elapsedTime = 0f;
        while (elapsedTime < fallDuration)
        {
            float t = elapsedTime / fallDuration;
            tile.position = Vector3.Lerp(startPosition, highestPosition, t);
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        // Animate the tile to scale down
        elapsedTime = 0f;
        while (elapsedTime < scaleDuration)
        {
            float t = elapsedTime / scaleDuration;
            tile.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, t);
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        // Make sure the tile is fully scaled down
        tile.localScale = Vector3.zero;

        // Counted once per tile after it has fully shrunk; ReverseTilesBatch waits on this.
        completedAnimations++;
    }
}
