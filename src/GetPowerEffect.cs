/*
 * One-shot pickup: the first player to enter has its ball recalled and reset, then BlockPlayer
 * runs a six-second sequence. During it the player cannot act, and the listed particle systems
 * stream toward the ball while the camera shakes. A point light on the ball pulses, and the ball's
 * colour brightens from black to white. Afterwards control returns, the streams are hidden, and
 * Proj is switched on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GetPowerEffect : MonoBehaviour {
    public  List<ParticleSystem>        PartSys;
    public  AudioSource                 Source;
    public  ParticleSystem              BallSystem;
    public  GameObject                  Proj;

    /// <summary>
    /// Set on the first player entry, so later entries do nothing, even after the sequence ends.
    /// </summary>
    private bool                        mWasActivated;

    void OnTriggerEnter(Collider pCol) {
        if(mWasActivated) {
            return;
        }

        PlayerController pc = pCol.GetComponent<PlayerController>();
        if(pc != null) {
            pc.RecallBall();
            pc.ResetBall();
            StartCoroutine(BlockPlayer(pc));

            mWasActivated = true;
        }
    }

    public IEnumerator BlockPlayer(PlayerController pCtrl) {
        float                   elapsedTime = 0;
        for(int i = 0; i < PartSys.Count; ++i) {
            PartSys[i].gameObject.active = true;
        }
        pCtrl.IsControlable = false;
        GameObject lightball = new GameObject("LightBall");
        lightball.AddComponent<Light>().type = LightType.Point;
        lightball.transform.parent = pCtrl.CurrentBall.transform;
        lightball.transform.localPosition = Vector3.zero;
        BallSystem.gameObject.active = true;

        Source.Play();

        // The camera offset is saved so the shake is applied around it and restored exactly at the
        // end.
        Vector3                 playerPositionRef = pCtrl.AttachedCamera.transform.localPosition;
        while(elapsedTime < 6) {
            ParticleSystem.Particle[]   particules = new ParticleSystem.Particle[10000];
            for(int i = 0; i < PartSys.Count; ++i) {
                int         num = PartSys[i].GetParticles(particules);
                Vector3     direction = pCtrl.CurrentBall.transform.position - PartSys[i].transform.position;
                float       mag = direction.magnitude;
                direction.Normalize();
                for(int j = 0; j < num; ++j) {
                    // factor runs from about 0.1 at birth to 1.1 at death. At half life it is 0.6,
                    // which puts the particle 60% of the way to the ball, plus a sine wobble of up
                    // to 0.7 units scaled by its randomValue.
                    float factor = 1.1f - particules[j].lifetime / particules[j].startLifetime;
                    particules[j].position = PartSys[i].transform.position + direction * (factor * mag) + Vector3.up * Mathf.Sin(factor * Mathf.PI * 5) * 0.7f * particules[j].randomValue;
                }
                PartSys[i].SetParticles(particules, num);
            }
            Vector2 rand = Random.insideUnitCircle;
            // Folding y to its absolute value keeps the shake at or above the saved position.
            rand.y *= Mathf.Sign(rand.y);
            pCtrl.AttachedCamera.transform.localPosition = playerPositionRef + new Vector3(rand.x, rand.y, 0) * 0.05f;
            // Intensity rises from 1 to 11 at three seconds and falls back to 1 at six.
            lightball.light.intensity = 1 + Mathf.Sin(elapsedTime / 6f * Mathf.PI) * 10;
            pCtrl.CurrentBall.GetComponent<TrajectoryBall>().MeshObj.renderer.material.SetColor("_diffusecolor", new Color(elapsedTime / 6f, elapsedTime / 6f, elapsedTime / 6f, 1));
            BallSystem.transform.position = pCtrl.CurrentBall.transform.position;
            yield return null;
            elapsedTime += Time.deltaTime;
        }
        pCtrl.AttachedCamera.transform.localPosition = playerPositionRef;
        pCtrl.IsControlable = true;
        for(int i = 0; i < PartSys.Count; ++i) {
            PartSys[i].gameObject.active = false;
        }
        Proj.active = true;
    }
}
