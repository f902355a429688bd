/*
 * Each frame it rewrites this object's particles so they rise from it to Goal over their lifetime
 * while circling the vertical axis. The circle is narrow at both ends of the climb and widest in
 * the middle.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class ParticulesToGoal : MonoBehaviour {
    public GameObject                                                       Goal;
    private float                                                           mLength;
    private Dictionary<ParticleSystem.Particle, Vector2>                    mDirections;

    void Start() {
        if(Goal == null) {
            // -1 marks the height as not yet measured; Update measures it once Goal is set.
            mLength = -1f;
            return;
        }

        mLength = Goal.transform.position.y - transform.position.y;
        mDirections = new Dictionary<ParticleSystem.Particle, Vector2>();
    }

    void Update() {
        if(Goal == null) {
            return;
        }

        if(mLength == -1f) {
            mLength = Goal.transform.position.y - transform.position.y;
        }

        ParticleSystem.Particle[] ps = new ParticleSystem.Particle[10000];
        int num = particleSystem.GetParticles(ps);
        for(int i = 0; i < num; i++) {
            float height = ps[i].position.y - transform.position.y;
            // This is the fraction of life elapsed, 0 at birth and 1 at death, and it sets height
            // by lerping between this object and Goal.
            float lifeFraction = (ps[i].startLifetime - ps[i].lifetime) / ps[i].startLifetime;
            float y = Mathf.Lerp(transform.position.y, Goal.transform.position.y, lifeFraction);
            // A downward velocity is replaced by a random horizontal one of length 0.6, which from
            // then on serves only as the circling offset.
            if(ps[i].velocity.y < 0) {
                Vector2 v = UnityEngine.Random.insideUnitCircle.normalized * 0.6f;
                ps[i].velocity = new Vector3(v.x, 0, v.y);
            }
            // Turning the velocity 180 degrees per second about the up axis makes a particle
            // circle once every two seconds.
            ps[i].velocity = Quaternion.AngleAxis(180 * Time.deltaTime, Vector3.up) * ps[i].velocity;
            // The radius follows the sine of the height fraction: at half of mLength it is 1, and
            // at 0 or full height it is 0.
            float radius = Mathf.Sin((height / mLength) * Mathf.PI);
            Vector2 offset = new Vector2(ps[i].velocity.x * radius, ps[i].velocity.z * radius);
            ps[i].position = new Vector3(transform.position.x + offset.x, y, transform.position.z + offset.y);
        }

        particleSystem.SetParticles(ps, num);
    }
}
