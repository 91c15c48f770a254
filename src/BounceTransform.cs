using UnityEngine;

namespace TwentyTwentyFive
{
    /// <summary>
    /// Start reads the MetaBall's factor once, so that value is the base the blending oscillates
    /// around; the attribute guarantees the component exists.
    /// </summary>
    [RequireComponent(typeof(MetaBall))]
    public class BounceTransform : MonoBehaviour
    {
        /// <summary>
        /// Offsets are added to the start local position, so the body drifts within roughly
        /// min..max plus up to randomFactor per axis.
        /// </summary>
        public Vector3 minPosition = new Vector3(-0.02f, -0.02f, -0.02f);  // Default min values
        public Vector3 maxPosition = new Vector3(0.02f, 0.02f, 0.02f);    // Default max values
        public float bounceSpeed = 0.3f; // Controls the speed of the bounce effect

        /// <summary>
        /// Perlin output lies roughly in 0..1, so this is the largest extra offset noise adds,
        /// always in the positive direction.
        /// </summary>
        public float randomFactor = 0.01f; // Controls how much noise/randomness affects the movement

        /// <summary>
        /// Like the position range, these bound the change around the start factor, not the
        /// absolute factor.
        /// </summary>
        public float minFactor = -0.1f;    // Minimum value of factor
        public float maxFactor = 0.1f;     // Maximum value of factor

        /// <summary>
        /// Captured once in Start; moving the object later from elsewhere is overwritten every
        /// frame by this base plus the bounce.
        /// </summary>
        private Vector3 _startPosition;
        private float _noiseOffsetX; // Randomized noise offset for x-axis
        private float _noiseOffsetY; // Randomized noise offset for y-axis
        private float _noiseOffsetZ; // Randomized noise offset for z-axis

        private float _timeOffsetX; // Randomized time offset for x-axis
        private float _timeOffsetY; // Randomized time offset for y-axis
        private float _timeOffsetZ; // Randomized time offset for z-axis

        private MetaBall _metaBall;
        private float _metaBallStartFactor;
        private float _noiseOffsetFactor;
        private float _timeOffsetFactor;

        void Start()
        {
            // Store the start position of the object
            _startPosition = transform.localPosition;
            _metaBall = GetComponent<MetaBall>();
            // Saved so each frame sets factor = start + wave, instead of adding to the last value
            // and drifting without limit.
            _metaBallStartFactor = _metaBall.factor;

            // Randomize noise offsets for each axis
            _noiseOffsetX = Random.Range(0f, 100f);
            _noiseOffsetY = Random.Range(0f, 100f);
            _noiseOffsetZ = Random.Range(0f, 100f);
            // Distinct noise rows per channel keep the axes and the factor from moving in
            // lockstep.
            _noiseOffsetFactor = Random.Range(0f, 100f);

            // Randomize time offsets for each axis
            _timeOffsetX = Random.Range(0f, 10f);
            _timeOffsetY = Random.Range(0f, 10f);
            _timeOffsetZ = Random.Range(0f, 10f);
            // Phase shifts of up to 10 radians (more than a full sine period) desynchronise
            // spheres sharing the same Time.time.
            _timeOffsetFactor = Random.Range(0f, 10f);
        }

        /// <summary>
        /// SmoothStep clamps its third argument to 0..1, so the negative half of each sine holds at
        /// min; each axis rests at min for part of the cycle and eases to max and back.
        /// </summary>
        void Update()
        {
            // Calculate the time-based value for the sine and Perlin noise functions
            float time = Time.time * bounceSpeed;

            // Apply Perlin noise for world-space noise (with randomized time and noise offsets for each axis)
            float noiseFactorX = Mathf.PerlinNoise(time + _timeOffsetX, _noiseOffsetX) * randomFactor;
            float noiseFactorY = Mathf.PerlinNoise(time + _timeOffsetY, _noiseOffsetY) * randomFactor;
            float noiseFactorZ = Mathf.PerlinNoise(time + _timeOffsetZ, _noiseOffsetZ) * randomFactor;

            // Use sine wave to create a smooth, oscillating movement
            float sineFactorX = Mathf.Sin(time + _timeOffsetX);
            float sineFactorY = Mathf.Sin(time + _timeOffsetY);
            float sineFactorZ = Mathf.Sin(time + _timeOffsetZ);

            // Use SmoothStep for smooth transitions between minPosition and maxPosition for each axis
            Vector3 newBouncePosition = new Vector3(
                Mathf.SmoothStep(minPosition.x, maxPosition.x, sineFactorX) + noiseFactorX,  // Smooth transition for X-axis with noise
                Mathf.SmoothStep(minPosition.y, maxPosition.y, sineFactorY) + noiseFactorY,  // Smooth transition for Y-axis with noise
                Mathf.SmoothStep(minPosition.z, maxPosition.z, sineFactorZ) + noiseFactorZ   // Smooth transition for Z-axis with noise
            );

            // Apply the new position to the object
            transform.localPosition = _startPosition + newBouncePosition;

            // swap out the metaball factor between min and max

            // no metaball, don't update the factor
            if (_metaBall == null)
                return;

            // Apply Perlin noise for world-space noise
            float noiseFactor = Mathf.PerlinNoise(time + _timeOffsetFactor, _noiseOffsetFactor) * randomFactor;

            // Use sine wave to create a smooth, oscillating movement
            float sineFactor = Mathf.Sin(time + _timeOffsetFactor);

            // Use SmoothStep for smooth transitions between minFactor and maxFactor
            float newFactor = Mathf.SmoothStep(minFactor, maxFactor, sineFactor) + noiseFactor;

            // Apply the new factor to the object's metaball
            _metaBall.factor = _metaBallStartFactor + newFactor;
        }
    }
}
