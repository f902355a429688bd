/*
 * Kill volume: a player entering gets its ball recalled and is respawned, and a ball entering on
 * its own is sent back.
 */
using UnityEngine;

public class DeathTrigger : MonoBehaviour {
    void OnTriggerEnter(Collider pCol) {
        PlayerController pc = pCol.GetComponent<PlayerController>();
        if(pc != null) {
            pc.RecallBall();
            pc.Respawn();
            // Returning here keeps the ball check from running for a player.
            return;
        }

        ABall ball = pCol.GetComponent<ABall>();
        if(ball != null) {
            ball.GoBack();
        }
    }
}
