/*
 * Animates the surface of a 2D sea mesh with splashes. Initialisation takes the mesh and its
 * segment layout and keeps a working copy of its vertices. Each trigger entry spawns an explosion
 * effect and starts a Splash coroutine that shifts nearby vertex heights over time, and LateUpdate
 * writes the working copy back to the mesh every frame. Each running splash removes its previous
 * offset before adding the new one, so overlapping splashes add up and the surface returns to rest
 * when they end. Initialisation must run before any trigger or LateUpdate, because _seaMesh and
 * newVertices start unset.
 */
using System.Collections;
using UnityEngine;

namespace JaltaTor.Terrain.Ground
{
    public class Sea : MonoBehaviour
    {
        public float forceTest = 1f;
        public float waveWidth = 0.15f;
        public float waveHeight = 0.2f;
        public float waveTimeScale = 15f;
        public float impactDuration = 1f;
        public float impactRadius = 1.5f;
        public float negativeMultiplier = 0.25f;
        private Mesh _seaMesh;

        private int _verticesNumber;
        private float _segmentLength;
        private float _localPosition;

        private Vector3[] newVertices;

        public void Initialisation(Mesh mesh, int segmentNumber, float segmentLength)
        {
            // Stops running splashes, so they don't subtract their remembered offsets from the new
            // vertex array.
            StopAllCoroutines();

            _seaMesh = mesh;
            _verticesNumber = segmentNumber + 1;
            _segmentLength = segmentLength;
            // The first vertex's x serves as the origin when Splash maps an impact x to a segment
            // index.
            _localPosition = _seaMesh.vertices[0].x;

            // Mesh.vertices returns a copy, so splashes edit this array and the mesh changes only
            // when LateUpdate assigns it back.
            newVertices = mesh.vertices;
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            GameObject go = Instantiate(Singleton<DataManager>.Instance.MemoryData.GetSeaVfx().Explosion[0]);
            go.transform.position = other.transform.position;
            go.transform.SetPositionZ(-7.5f);
            // The effect is scaled by twice the diagonal of the entering collider's bounds.
            go.transform.localScale *= other.bounds.size.magnitude * 2;
            var ps = go.GetComponentInChildren<ParticleSystem>();
            ps.Play();
            Destroy(go, ps.main.duration);
            StartCoroutine(Splash(other.transform.position.x, forceTest));
        }

        private IEnumerator Splash(float impactPosition, float force)
        {
            // Affects up to 20 vertices on each side of the impact's segment, clamped to the
            // vertex range, with maxIndex exclusive. Example: origin 0, segment length 0.5 and
            // impact x 3.2 give index 6, so the range is 0..26. An impact far outside the sea
            // leaves maxIndex below minIndex and does nothing.
            int targetIndex = Mathf.FloorToInt((impactPosition - _localPosition) / _segmentLength);

            int minIndex = targetIndex - 20;
            if (minIndex < 0)
            {
                minIndex = 0;
            }
            int maxIndex = targetIndex + 20;
            if (maxIndex > _verticesNumber)
            {
                maxIndex = _verticesNumber;
            }
            if (maxIndex < minIndex)
            {
                yield break;
            }
            Singleton<SoundManager>.Instance.PlaySfxLimited(Singleton<SoundManager>.Instance.GameplaySfx.getRandomSeaSplashSfx());
            // Holds each vertex's offset from the previous frame so it can be undone before the
            // next one is applied.
            float[] previousOffsets = new float[maxIndex - minIndex];
            float currentTime = 0f;
            while (currentTime <= impactDuration)
            {
                // Fades linearly from 1 at the start to 0 at impactDuration.
                float durationTime = (impactDuration - currentTime) / impactDuration;
                for (int i = minIndex; i < maxIndex; i++)
                {
                    float distance = MathExt.Distance(newVertices[i].x, impactPosition);
                    // Works out to distance / impactRadius, clamped to 0..1. After 1 - InExpo, the
                    // centre keeps full height, the height stays near full most of the way out,
                    // and it falls to 0 at the radius and beyond. Example: half the radius gives
                    // about 0.97.
                    float impact = 1 - Mathf.Clamp01((impactRadius - distance) / impactRadius);
                    // The wave front travels outward. A vertex at distance d stays at phase 0 (sin
                    // 0) until currentTime * waveTimeScale exceeds d / waveWidth. With the
                    // defaults, d = 0.6 starts moving after about 0.27 s.
                    float timePosition = -distance / waveWidth + currentTime * waveTimeScale;
                    if (timePosition < 0)
                    {
                        timePosition = 0;
                    }
                    float waveValue = Mathf.Sin(timePosition);
                    // Troughs are scaled by negativeMultiplier, so the surface rises more than it
                    // sinks.
                    if (waveValue < 0)
                    {
                        waveValue *= negativeMultiplier;
                    }
                    float impactOffset = waveValue * waveHeight * durationTime * (1 - InExpo(impact));
                    newVertices[i] = new Vector2(newVertices[i].x, newVertices[i].y + impactOffset - previousOffsets[i - minIndex]);
                    previousOffsets[i - minIndex] = impactOffset;
                }

                currentTime += Time.deltaTime;
                yield return null;
            }
            // Removes the last offset applied, so a splash that finishes leaves the vertices as it
            // found them.
            for (int i = minIndex; i < maxIndex; i++)
            {
                newVertices[i] = new Vector2(newVertices[i].x, newVertices[i].y - previousOffsets[i - minIndex]);
            }
        }

        private float InExpo(float x)
        {
            // Exponential ease-in: 0 maps exactly to 0, 1 maps to 1, and 0.5 maps to 2^-5.
            return Mathf.Approximately(x, 0) ? 0 : Mathf.Pow(2, 10 * (x - 1));
        }

        private void LateUpdate()
        {
            _seaMesh.vertices = newVertices;
        }
    }
}
