/*
 * Runs a fixed script of frames and inputs against one level built with the ball effect off,
 * logging state after each stage so the printed lines can be compared from run to run; every
 * timing is in 0.02 second frames.
 */
using UnityEngine;

/// <summary>
/// Plays the level: the veil fades, the player walks, throws the ball at the target, the door rises,
/// and the ball is recalled to the attach point.
/// </summary>
public static class Program {
    public static void Main() {
        Level lLevel = Level.Build(false);
        // One frame runs first so every behaviour gets Start before anything is read.
        Application.Step(0.02f);
        Debug.Log("Start: player at " + lLevel.Player.transform.position + ", veil alpha " + lLevel.Player.BlackVeil.color.a + ", music " + MusiquePlayer.instance.audio.clip);

        Level.Run(1.2f);
        Debug.Log("Veil alpha " + lLevel.Player.BlackVeil.color.a + ", control " + lLevel.Player.IsControlable);

        // The axis stays at 1 for 50 frames, then rests for 10 more, before the position is
        // logged.
        Input.SetAxis("Vertical", 1);
        Level.Run(1);
        Input.SetAxis("Vertical", 0);
        Level.Run(0.2f);
        Debug.Log("Walked to " + lLevel.Player.transform.position + ", steps " + lLevel.Player.audio.played.Count);

        GameObject lBall = lLevel.Player.CurrentBall;
        Level.Click(0);
        Debug.Log("Launched with " + lLevel.Player.LaunchingAudioSource.audio.played[0] + ", ball at " + lBall.transform.position);
        Level.Run(0.3f);
        Debug.Log("Ball flying at " + lBall.transform.position + ", velocity " + lBall.rigidbody.velocity);

        // No physics contact happens here; the collision is sent to both objects by hand, each
        // given the other.
        lLevel.Target.gameObject.SendMessage("OnCollisionEnter", new Collision(lBall));
        lBall.SendMessage("OnCollisionEnter", new Collision(lLevel.Target.gameObject));
        Debug.Log("Target hit: " + lLevel.Target.audio.played[0] + ", colour " + lLevel.Target.renderer.material.color);
        for(int i = 0; i < 5; i++) {
            Level.Run(0.1f);
            Debug.Log("Door height " + lLevel.Door.transform.position.y);
        }

        Level.Click(0);
        Debug.Log("Recalled: ball at " + lBall.transform.position);
        Level.Run(1);
        Debug.Log("Ball back at " + lBall.transform.position + ", attach point " + lLevel.Player.BallAttachPoint.position + ", launchable " + lBall.GetComponent<ABall>().mIsLaunchable);
    }
}
