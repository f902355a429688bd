/*
 * Trigger zone that sets whether the player's ball may use effects; switching effects off also
 * resets the ball.
 */
using UnityEngine;

public class BallEffectEnabler : MonoBehaviour {
    public bool EnableEffect = false;

    void OnTriggerEnter(Collider pOther) {
        // Objects on layer 12 are expected to carry a PlayerController.
        if(pOther.gameObject.layer == 12) {
            PlayerController lPlayer = pOther.gameObject.GetComponent<PlayerController>();
            lPlayer.EnableBallEffect = EnableEffect;
            if(!EnableEffect) {
                lPlayer.ResetBall();
            }
        }
    }
}
