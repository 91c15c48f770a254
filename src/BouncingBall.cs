using System.Collections.Generic;
using UnityEngine;

namespace TwentyTwentyFive
{
    // This script handles the movement and bouncing of a MetaBall object.
    public class BouncingBall : MetaBall
    {
        /// <summary>
        /// Separate lerp speed used only by duration; this value is not read here.
        /// </summary>
        public float speed; // Speed of the bouncing ball
        public Vector3 gridPosition; // The position of the ball in the grid
        public Container _container; // The current container (grid) the ball is part of

        public float duration = 3f; // Time to reach the target position

        public bool frozen = false;

        private float elapsedTime = 0f;

        // Start is called before the first frame
        public override void Start()
        {
            base.Start();

            _container = GetComponentInParent<Container>();
        }

      
        // Update is called once per frame
        public void Update()
        {

        }

        /// <summary>
        /// Meant to be called every frame; it lerps from the current position, so motion eases out
        /// and t reaching 1 snaps to the target. dt is not used; Time.deltaTime drives the timer.
        /// </summary>
        public void UpdatePositionTo(float dt, Vector3 targetPosition)
        {

            if (!_container)
                return;


            // Once duration has elapsed the call does nothing, even if the target changes.
            if (elapsedTime < duration)
            {
                // Increment the elapsed time by the time passed since the last frame
                elapsedTime += Time.deltaTime;

                // Calculate the interpolation factor (from 0 to 1)
                float t = Mathf.Clamp01(elapsedTime / duration);

                // Interpolate between startPos and targetPosition using Vector3.Lerp
                transform.position = Vector3.Lerp(transform.position, targetPosition, t);

                // Freezing at 0.1 units lets MoveToPosition ignore later requests.
                if (Vector3.Distance(transform.position, targetPosition) < 0.1f)
                {
                    frozen = true;
                }
            }

        }

        // Coroutine to move the sphere to the target position over 'duration' seconds
        public System.Collections.IEnumerator MoveToPosition(Vector3 targetPos)
        {
            // Without a parent Container the ball stays where it is and is never frozen.
            if (!_container)
                yield break;

            // ignore any repeat attemps
            if (frozen)
                yield break;

            // Initial position of the sphere
            Vector3 startPos = transform.position;

            // Track the elapsed time
            float elapsedTime = 0f;

            // While the sphere hasn't reached the target position, continue interpolating
            while (elapsedTime < duration)
            {
                // Increment the elapsed time by the time passed since the last frame
                elapsedTime += Time.deltaTime;

                // Calculate the interpolation factor (from 0 to 1)
                float t = Mathf.Clamp01(elapsedTime / duration);

                // Interpolate between startPos and targetPos using Vector3.Lerp
                transform.position = Vector3.Lerp(startPos, targetPos, t);

                // Wait for the next frame before continuing
                yield return null;
            }

            // Ensure the final position is exactly the target position
            transform.position = targetPos;

            // Set only after a full run, so a second coroutine started before this one finishes
            // still runs and both write the position.
            frozen = true;

            Debug.Log("Object reached the target position!");

        }
    }
}
