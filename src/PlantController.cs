/*
 * Shakes a plant's leaves outward from the plant centre along an animation curve, each leaf with
 * its own random amplitude and jitter. Awake records every leaf's resting local position. Shake,
 * run as a coroutine, offsets the leaves from those rest positions each frame and clears
 * ShakingCoroutine once the curve position passes 1. playerDirection, scaled by
 * playerDirectionModifier, tilts the push.
 */
using System.Collections;
using UnityEngine;

public abstract class PlantController : MonoBehaviour {
    public GameObject[] Leaves;
    public AnimationCurve shakeCurve;
    public float period = 4f;
    public float amplitude = 2f;
    public float playerDirectionModifier = 10f;
    public Vector3 centerOffset;

    Vector3 plantCenter;
    Vector3[] startPositions;
    protected Coroutine ShakingCoroutine = null;
    protected Vector3 playerDirection;
    float displacementAmount = 1f;

    void Awake() {
        // Computed once, so moving the plant later does not move this centre.
        plantCenter = transform.localPosition + centerOffset;
        startPositions = new Vector3[Leaves.Length];
        for(int i = 0; i < Leaves.Length; i++) {
            startPositions[i] = Leaves[i].transform.localPosition;
        }
    }
    protected IEnumerator Shake() {
        var currentPositionOnCurve = 0f;
        // With noise range 0 this copies the curve's key times and values; tangents are not
        // copied.
        var leavesMovementCurve = GetNoisedCurve(shakeCurve, 0);

        var randomDisplacements = GetRandomDisplacements(Leaves.Length, 1.5f);
        var randomAmplitudes = GetRandomAmplitudes(amplitude, Leaves.Length, 1.5f);
        while(currentPositionOnCurve <= 1) {
            // For frames shorter than period the modulo leaves deltaTime unchanged, so the curve
            // is swept in about period seconds; e.g. period 4 at 60 fps adds about 0.0042 a frame.
            currentPositionOnCurve += Time.deltaTime % period / period;
            displacementAmount = leavesMovementCurve.Evaluate(currentPositionOnCurve);

            for(int i = 0; i < Leaves.Length; i++) {
                var modifiedDisplacement = displacementAmount * randomAmplitudes[i];

               
                // Uses the leaf's current, already shaken position, so the push direction shifts
                // frame to frame.
                var leafCenter = Leaves[i].transform.localPosition + randomDisplacements[i] + playerDirection * playerDirectionModifier;
                Leaves[i].transform.localPosition = startPositions[i] + GetDirection(plantCenter, leafCenter) * modifiedDisplacement;
            }
            yield return null;
        }

        ShakingCoroutine = null;
    }
    AnimationCurve GetNoisedCurve(AnimationCurve sourceCurve, float noiseRange) {
        var noisedCurve = new AnimationCurve();
        for(int i = 0; i < sourceCurve.length; i++) {
            var randomNoise = sourceCurve.keys[i].value + Random.Range(-noiseRange, noiseRange);
            var position = sourceCurve.keys[i].time;
            noisedCurve.AddKey(position, randomNoise);
        }
        return noisedCurve;
    }
    Vector3 GetDirection(Vector3 from, Vector3 to) {
        return (to - from).normalized;
    }
    Vector3[] GetRandomDisplacements(int quantity, float range) {
        var randomDisplacements = new Vector3[quantity];
        for(int i = 0; i < quantity; i++) {
            randomDisplacements[i] = Random.insideUnitSphere * range;
        }
        return randomDisplacements;
    }
    float[] GetRandomAmplitudes(float baseValue, int quantity, float modifierRange) {
        var amplitutes = new float[quantity];
        // Clamping the range to baseValue keeps every amplitude at zero or above; e.g. base 2 and
        // range 1.5 give amplitudes from 0.5 to 3.5.
        modifierRange = modifierRange > baseValue ? baseValue : modifierRange;
        for(int i = 0; i < quantity; i++) {
            var displacement = Random.Range(0, modifierRange);
            if(Random.value > 0.5f) {
                displacement = -displacement;
            }
            amplitutes[i] = baseValue + displacement;
        }
        return amplitutes;
    }
}
