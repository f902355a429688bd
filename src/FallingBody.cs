/*
 * On activation, it starts every collapse sound, stops the shared music player, and lets each
 * listed rigidbody fall under physics.
 */
using UnityEngine;
using System.Collections.Generic;

public class FallingBody : ActivatorAction {
    public List<Rigidbody> Bodies;
    public List<AudioSource> Ecroulements;
    public AudioSource Musique;

    public override void Activated() {
        base.Activated();
        foreach(AudioSource src in Ecroulements)
        {
            src.Play();
        }
        MusiquePlayer.instance.audio.Stop();
        foreach(var body in Bodies) {
            // Clearing isKinematic hands the body to the physics engine, and gravity then pulls it
            // down.
            body.isKinematic = false;
            body.useGravity = true;
        }
    }
}
