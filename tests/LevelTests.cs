using UnityEngine;
using System.Collections.Generic;
using Xunit;

// Jobs 18 to 25: targets, actions, platforms, surfaces, the ball's power, music and effects.
public class LevelTests {
    static void Hit(Component pTarget, GameObject pBy) {
        pTarget.gameObject.SendMessage("OnCollisionEnter", new Collision(pBy));
    }

    [Fact]
    public void Job18_BallHitColoursTheTargetAndFiresItsActionsOnce() {
        Level lLevel = Level.Build(false);
        Level.Run(1.2f);
        Hit(lLevel.Target, lLevel.Floor);
        Assert.Equal(0.2f, lLevel.Target.renderer.material.color.r);
        Assert.False(lLevel.Door.isActivated);

        Hit(lLevel.Target, lLevel.Player.CurrentBall);
        Hit(lLevel.Target, lLevel.Player.CurrentBall);
        Level.Run(1);
        Assert.Equal(1, lLevel.Target.renderer.material.color.g);
        Assert.Equal(3, lLevel.Door.transform.position.y, 3);
        Assert.Single(lLevel.Target.audio.played);
    }

    [Fact]
    public void Job18_TargetRearmsAfterItsDelayAndTriggerFiresOnThePlayer() {
        Level lLevel = Level.Build(false);
        lLevel.Target.TimeBeforeReactivation = 2;
        Level.Run(0.1f);
        Hit(lLevel.Target, lLevel.Player.CurrentBall);
        Level.Run(1);
        Hit(lLevel.Target, lLevel.Player.CurrentBall);
        Assert.Single(lLevel.Target.audio.played);
        Level.Run(1.1f);
        Assert.Equal(0.2f, lLevel.Target.renderer.material.color.r);
        Hit(lLevel.Target, lLevel.Player.CurrentBall);
        Assert.Equal(2, lLevel.Target.audio.played.Count);

        TriggerActivator lTrigger = Level.Make("Trigger", Vector3.zero, null).AddComponent<TriggerActivator>();
        lTrigger.Targets = new List<ActivatorAction> { lLevel.Door };
        lLevel.Door.isActivated = false;
        lTrigger.gameObject.SendMessage("OnTriggerEnter", lLevel.Floor.collider);
        Hit(lTrigger, lLevel.Player.CurrentBall);
        Assert.False(lLevel.Door.isActivated);
        lTrigger.gameObject.SendMessage("OnTriggerEnter", lLevel.Player.collider);
        Assert.True(lLevel.Door.isActivated);
    }
}
