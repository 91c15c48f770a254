/*
 * Pulses a required Light's intensity from the linked ball's local distance plus a sine wave.
 */
using UnityEngine;

namespace TwentyTwentyFive
{
    [RequireComponent(typeof(Light))]
    public class MetaLight : MonoBehaviour
    {
        public MetaBall linkedMetaball;
        public float intensity;

        private float _phaseShift;
        private Light _lightComponent;

        private void Start()
        {
            _phaseShift = Random.Range(0, Mathf.PI);

            _lightComponent = GetComponent<Light>();
        }

        private void Update()
        {
            // The sine term spans 0 to 2 with a period of 4π seconds, starting from a random
            // phase.
            _lightComponent.intensity = intensity * 
            (linkedMetaball.transform.localPosition.magnitude + (1 + Mathf.Sin(_phaseShift + Time.time / 2)));
        }
    }
}
