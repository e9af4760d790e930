/*
 * Scales a shockwave mesh with how fast its holder moves along this object's local x axis. Each
 * frame it records one velocity sample, averages the latest velocityQueueSize samples, maps the
 * average to a 0–1 fraction between minVisibleVelocity and maxVelocity, and reads the two curves
 * at that fraction to scale maxScale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShockwaveController : MonoBehaviour {
    public AnimationCurve widthHeightCurve;
    public AnimationCurve depthCurve;
    public Vector3 maxScale;
    public float maxVelocity = 12f;
    public float minVisibleVelocity = 4f;

    public int velocityQueueSize = 30;

    public Rigidbody holderRigidbody;

    Queue<float> velocityQueue = new Queue<float>();
    	// Use this for initialization
    void Start () {
    }
    	
    // Update is called once per frame
    void Update () {
		// Samples only the sideways (local x) part of the holder's velocity; negative values pull
		// the average down.
		velocityQueue.Enqueue(transform.InverseTransformDirection(holderRigidbody.velocity).x);
        if (velocityQueue.Count > velocityQueueSize)
        {
            velocityQueue.Dequeue();
        }
        // With the default values of 4 and 12, an average of 8 gives (8 - 4) / 8 = 0.5; anything
        // at or below 4 becomes 0 after clamping.
        float velocityAsPercentage = (GetSmoothVelocity() - minVisibleVelocity) / (maxVelocity - minVisibleVelocity);
        velocityAsPercentage = Mathf.Clamp01(velocityAsPercentage);

        // The depth curve drives x, and the width-height curve drives both y and z.
        transform.localScale = Vector3.Scale(maxScale, new Vector3(depthCurve.Evaluate(velocityAsPercentage), widthHeightCurve.Evaluate(velocityAsPercentage), widthHeightCurve.Evaluate(velocityAsPercentage)));
    }

    float GetSmoothVelocity()
    {
        float velocitySum = 0f;
        foreach (float val in velocityQueue)
        {
            velocitySum += val;
        }
        // The queue is never empty here, because Update enqueues a sample before calling this.
        return velocitySum / velocityQueue.Count;
    }
}
