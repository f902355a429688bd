using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Jobs 11 to 17: the player, the ball, its recorded flight and what rests on them.
public class PlayTests {
    static Level Started(bool pEffect) {
        Level lLevel = Level.Build(pEffect);
        Level.Run(1.2f);
        return lLevel;
    }

    [Fact]
    public void Job11_VeilFadesThenPlayerWalksLooksAndLands() {
        Level lLevel = Level.Build(false);
        Level.Run(0.5f);
        Assert.False(lLevel.Player.IsControlable);
        Level.Run(0.7f);
        Assert.True(lLevel.Player.IsControlable);
        Assert.Equal("step", lLevel.Player.audio.played[0].name);

        Input.SetAxis("Vertical", 1);
        Input.SetAxis("Horizontal", 1);
        Level.Run(1);
        Input.SetAxis("Vertical", 0);
        Input.SetAxis("Horizontal", 0);
        Vector3 lWalked = lLevel.Player.transform.position;
        Assert.Equal(5, new Vector3(lWalked.x, 0, lWalked.z).magnitude, 1);

        // Mouse look: pitch capped at 90 minus the launch angle.
        lLevel.Player.Angle.Current = 30;
        Input.SetAxis("Mouse Y", 10);
        Input.SetAxis("Mouse X", 1);
        Application.Step(0.02f);
        Assert.Equal(300, lLevel.Player.AttachedCamera.transform.localEulerAngles.x, 1);
        Assert.Equal(7.5f, lLevel.Player.transform.eulerAngles.y, 1);
    }

    [Fact]
    public void Job11_JumpsOnlyNearTheGroundAndFallsBack() {
        Level lLevel = Started(false);
        Input.SetKey(KeyCode.Space, true);
        Application.Step(0.02f);
        Input.SetKey(KeyCode.Space, false);
        Assert.True(lLevel.Player.transform.position.y > 1);
        Level.Run(1);
        Assert.Equal(1, lLevel.Player.transform.position.y, 2);
        Assert.True(lLevel.Player.mController.isGrounded);
    }

    [Fact]
    public void Job12_ClickLaunchesThenRecallsTheBall() {
        Level lLevel = Started(false);
        GameObject lBall = lLevel.Player.CurrentBall;
        lLevel.Player.Angle.Current = 45;
        lLevel.Player.ForceMultiplier.Current = 200;
        Level.Click(0);
        Assert.Equal("launch", lLevel.Player.LaunchingAudioSource.audio.played[0].name);
        Assert.Null(lBall.transform.parent);
        Assert.False(lBall.rigidbody.isKinematic);
        // 1000 over one 0.02 s step of a unit mass: 20 m/s at 45 degrees, less one step of gravity.
        Assert.Equal(14.14f, lBall.rigidbody.velocity.z, 1);
        Assert.Equal(14.14f - 9.81f * 0.02f, lBall.rigidbody.velocity.y, 1);
        Level.Run(0.5f);

        Level.Click(0);
        Assert.True(lBall.rigidbody.isKinematic);
        Assert.False(lBall.collider.enabled);
        Level.Run(1);
        Assert.Equal(lLevel.Player.BallAttachPoint, lBall.transform.parent);
        Assert.True(lBall.GetComponent<ABall>().mIsLaunchable);
        Level.Click(0);
        Assert.Null(lBall.transform.parent);
    }
}
