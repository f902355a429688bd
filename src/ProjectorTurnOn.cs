/*
 * Each time the object is enabled, its Projector flickers like a starting lamp: twenty quick
 * toggles, one to two seconds lit, then ten more toggles, ending lit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ProjectorTurnOn : MonoBehaviour {
    void Start() {
    }

    void Update() {

    }

    void OnEnable() {
        StartCoroutine(TurnOn());
    }

    public IEnumerator TurnOn() {
        Projector proj = GetComponent<Projector>();

        for(int i = 0; i < 20; ++i) {
            // Each toggle waits 10 to 50 ms. An even number of toggles leaves the projector as it
            // found it, so the line after the loop forces it on.
            proj.enabled = !proj.enabled;
            yield return new WaitForSeconds(Random.Range(0.01f, 0.05f));
        }

        proj.enabled = true;

        yield return new WaitForSeconds(Random.Range(1f, 2f));

        for(int i = 0; i < 10; ++i) {
            proj.enabled = !proj.enabled;
            yield return new WaitForSeconds(Random.Range(0.01f, 0.05f));
        }

        proj.enabled = true;

    }
}
