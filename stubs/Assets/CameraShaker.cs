// Stand-in for EZ Camera Shake (EZCameraShake): CameraShaker, a brief decaying offset of its camera's local position.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EZCameraShake
{
    public class CameraShaker : MonoBehaviour
    {
        const float PositionInfluence = 0.15f;
        /// <summary>The shaker on the camera (the last one awoken).</summary>
        public static CameraShaker Instance;

        class Shake { public float magnitude, roughness, fadeIn, fadeOut, time, tick; }
        [NonSerialized] readonly List<Shake> shakes = new List<Shake>();
        [NonSerialized] Vector3 restPosition;

        static CameraShaker() { Engine.Resetting += () => Instance = null; }

        void Awake() { Instance = this; }

        /// <summary>A shake that grows over fadeInTime and dies away over fadeOutTime; roughness is how fast it jitters.</summary>
        public void ShakeOnce(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
        {
            if (shakes.Count == 0) restPosition = transform.localPosition;
            shakes.Add(new Shake { magnitude = magnitude, roughness = roughness, fadeIn = fadeInTime, fadeOut = fadeOutTime, tick = UnityEngine.Random.Range(-100f, 100f) });
        }

        void Update()
        {
            if (shakes.Count == 0) return;
            foreach (Shake s in shakes) { s.time += Time.deltaTime; s.tick += Time.deltaTime * s.roughness; }
            shakes.RemoveAll(s => s.time >= s.fadeIn + s.fadeOut);
            Vector3 offset = Vector3.zero;
            foreach (Shake s in shakes)
            {
                float fade = s.time < s.fadeIn ? s.time / s.fadeIn : 1f - (s.time - s.fadeIn) / s.fadeOut;
                Vector3 noise = new Vector3(Mathf.PerlinNoise(s.tick, 0f), Mathf.PerlinNoise(0f, s.tick), Mathf.PerlinNoise(s.tick, s.tick)) - new Vector3(0.5f, 0.5f, 0.5f);
                offset += noise * s.magnitude * fade;
            }
            transform.localPosition = restPosition + offset * PositionInfluence;
        }
    }
}
