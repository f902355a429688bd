/*
 * When anything enters its trigger, it plays the collapse sound on every listed source and shows
 * the particles. It then fades the rumble sounds and destroys itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Dust : MonoBehaviour {
    public GameObject           Particles;
    public List<AudioSource>    ecroulSrc;
    public List<AudioSource>    krrSnd;
    public AudioClip            BoomSnd;

    IEnumerator fadeSound() {
        // Volume drops by one unit per second on every source, but only the first is tested, so
        // the object is destroyed once krrSnd[0] reaches zero.
        while(krrSnd[0].volume > 0) {
            for(int i = 0; i < krrSnd.Count; i++) {
                krrSnd[i].volume -= Time.deltaTime;
            }
            yield return null;
        }
        Destroy(gameObject);
    }

    void OnTriggerEnter() {
        StartCoroutine(fadeSound());
        foreach(AudioSource src in ecroulSrc) {
            src.PlayOneShot(BoomSnd);
        }
        Particles.active = true;
    }
}
