/*
 * Exercises a built Level by driving simulated input (axes, keys, mouse buttons, clicks and
 * presses) and stepping time with Level.Run or Application.Step, then asserting on the player, the
 * ball, sounds, scene objects and PlayerPrefs. Each test builds its own level, and most use
 * Started to get past the opening fade before acting. Flight tests first call ThrowAndRecord so
 * that a recorded ball path exists. Input, PlayerPrefs and the found scene objects are global, so
 * the assembly attribute below runs the tests one at a time.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The player, the ball, its recorded flight and what rests on them.
public class PlayTests {
    /// <summary>
    /// Builds a level and runs 1.2 s, which the first test shows is enough for the player to become
    /// controllable. pEffect goes to Level.Build; the flight and preview tests pass true, and with
    /// false the right button does not fly the player.
    /// </summary>
    public static Level Started(bool pEffect) {
        Level lLevel = Level.Build(pEffect);
        Level.Run(1.2f);
        return lLevel;
    }

    [Fact]
    public void VeilFadesThenPlayerWalksLooksAndLands() {
        // At 0.5 s the player is not yet controllable; 0.7 s more, 1.2 s in all, hands over
        // control.
        Level lLevel = Level.Build(false);
        Level.Run(0.5f);
        Assert.False(lLevel.Player.IsControlable);
        Level.Run(0.7f);
        Assert.True(lLevel.Player.IsControlable);
        Assert.Equal("step", lLevel.Player.audio.played[0].name);

        // Both axes held for one second; y is dropped below, so only the horizontal distance of
        // about 5 counts, not the height the player lands at.
        Input.SetAxis("Vertical", 1);
        Input.SetAxis("Horizontal", 1);
        Level.Run(1);
        // Axes are global and would keep the player moving in later steps, so they are zeroed
        // before measuring.
        Input.SetAxis("Vertical", 0);
        Input.SetAxis("Horizontal", 0);
        Vector3 lWalked = lLevel.Player.transform.position;
        Assert.Equal(5, new Vector3(lWalked.x, 0, lWalked.z).magnitude, 1);

        // Mouse look: pitch capped at 90 minus the launch angle.
        lLevel.Player.Angle.Current = 30;
        Input.SetAxis("Mouse Y", 10);
        Input.SetAxis("Mouse X", 1);
        Application.Step(0.02f);
        // 300 is -60 in Unity's 0..360 euler range: 90 minus the launch angle of 30, reached
        // because Mouse Y of 10 overshoots the cap.
        Assert.Equal(300, lLevel.Player.AttachedCamera.transform.localEulerAngles.x, 1);
        Assert.Equal(7.5f, lLevel.Player.transform.eulerAngles.y, 1);
    }

    [Fact]
    public void JumpsOnlyNearTheGroundAndFallsBack() {
        Level lLevel = Started(false);
        Input.SetKey(KeyCode.Space, true);
        Application.Step(0.02f);
        Input.SetKey(KeyCode.Space, false);
        // The standing height is 1, as asserted after the fall, so this is the height gained in
        // one 0.02 s step.
        float lRise = lLevel.Player.transform.position.y - 1;
        Assert.True(lRise > 0);
        Level.Run(1);
        Assert.Equal(1, lLevel.Player.transform.position.y, 2);
        Assert.True(lLevel.Player.mController.isGrounded);

        // The same jump held as long at twice the frame rate rises as high.
        Input.SetKey(KeyCode.Space, true);
        // Two 0.01 s steps hold Space as long as one 0.02 s step; matching to three decimals shows
        // the jump does not depend on the step size.
        Application.Step(0.01f);
        Application.Step(0.01f);
        Input.SetKey(KeyCode.Space, false);
        Assert.Equal(lRise, lLevel.Player.transform.position.y - 1, 3);
    }

    [Fact]
    public void ClickLaunchesThenRecallsTheBall() {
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
        // Half a second later the ball is still in flight, so the next click recalls it rather
        // than launching it.
        Level.Run(0.5f);

        Level.Click(0);
        // While recalled the ball is kinematic and its collider is off.
        Assert.True(lBall.rigidbody.isKinematic);
        Assert.False(lBall.collider.enabled);
        Level.Run(1);
        // After a second it is back under BallAttachPoint and launchable, and the third click
        // gives the same 14.14 because the angle and force set above are kept.
        Assert.Equal(lLevel.Player.BallAttachPoint, lBall.transform.parent);
        Assert.True(lBall.GetComponent<ABall>().mIsLaunchable);
        Level.Click(0);
        Assert.Null(lBall.transform.parent);
        Assert.Equal(14.14f, lBall.rigidbody.velocity.z, 1);
    }

    // Throws at 60 degrees and holds the frames until the ball is recalled at LimitTime and back in hand.
    public static float ThrowAndRecord(Level pLevel) {
        // With LimitTime 1, the 60 steps of 0.02 s (1.2 s) cover the rise and the recall; the
        // extra second lets the ball come back to hand. Returns the ball's highest y.
        pLevel.Ball.LimitTime = 1;
        pLevel.Player.Angle.Current = 60;
        Level.Click(0);
        float lTop = 0;
        for(int i = 0; i < 60; i++) {
            Application.Step(0.02f);
            lTop = Mathf.Max(lTop, pLevel.Player.CurrentBall.transform.position.y);
        }
        Level.Run(1);
        return lTop;
    }

    /// <summary>
    /// Holds a mouse button for the given time, then releases it.
    /// </summary>
    static void Hold(int pButton, float pSeconds) {
        Input.SetMouseButton(pButton, true);
        Level.Run(pSeconds);
        Input.SetMouseButton(pButton, false);
    }

    [Fact]
    public void RightButtonFliesThePlayerAlongTheRecordedPathOncePerLanding() {
        Level lLevel = Started(true);
        float lTop = ThrowAndRecord(lLevel);
        // The ball is back in hand, kinematic, before the right button is pressed.
        Assert.True(lLevel.Player.CurrentBall.rigidbody.isKinematic);

        Input.SetMouseButton(1, true);
        float lPlayerTop = 0;
        for(int i = 0; i < 60; i++) {
            Application.Step(0.02f);
            lPlayerTop = Mathf.Max(lPlayerTop, lLevel.Player.transform.position.y);
        }
        Input.SetMouseButton(1, false);
        // The player's highest point equals the ball's highest plus one.
        Assert.Equal(lTop + 1, lPlayerTop, 1);
        Assert.Equal("flying", lLevel.Player.FlyingSource.played[lLevel.Player.FlyingSource.played.Count - 1].name);
        Assert.True(lLevel.Player.IsControlable);
        // When the flight ends, control returns and some forward inertia is kept.
        Assert.True(lLevel.Player.mInertia.z > 0);

        // In the air the effect is spent; after landing it can run again.
        Application.Step(0.02f);
        Input.SetMouseButton(1, true);
        Application.Step(0.02f);
        Assert.False(lLevel.Player.IsExternVelocityAffected);
        Input.SetMouseButton(1, false);
        Level.Run(3);
        Input.SetMouseButton(1, true);
        Application.Step(0.02f);
        Assert.True(lLevel.Player.IsExternVelocityAffected);

        // A path read between its points: a step that passes a point, then one that stops on the next.
        Trajectory lPath = new Trajectory();
        lPath.Init();
        lPath.RegisterPoint(Vector3.zero, 0);
        lPath.RegisterPoint(Vector3.up, 0.25f);
        lPath.RegisterPoint(Vector3.forward, 0.5f);
        Vector3 lPoint;
        lPath.GetNextPoint(0.375f, out lPoint);
        Assert.True(lPath.GetNextPoint(0.125f, out lPoint));
        Assert.Equal(1, lPoint.z);
    }

    [Fact]
    public void FlightStopsOnReleaseOrAgainstAWallAndNeedsTheEffectAndAPath() {
        Level lLevel = Started(false);
        lLevel.Player.Angle.Current = 60;
        Level.Click(0);
        Level.Run(1.5f);
        // With the effect off, the ball thrown at 60 degrees is still a free rigidbody 1.5 s
        // later.
        Assert.False(lLevel.Player.CurrentBall.rigidbody.isKinematic);

        lLevel = Started(true);
        ThrowAndRecord(lLevel);
        Hold(1, 0.2f);
        Level.Run(0.04f);
        // Releasing the button after 0.2 s ends the flight within 0.04 s, and the upward inertia
        // it had is kept.
        Assert.False(lLevel.Player.IsExternVelocityAffected);
        Assert.True(lLevel.Player.mInertia.y > 0);

        lLevel = Started(true);
        ThrowAndRecord(lLevel);
        // A wall at z = 1 across the path: flying into it plays "off trajectory" exactly once,
        // ends the flight and leaves the player short of z 0.5.
        Level.Box("Wall", new Vector3(0, 3, 1), new Vector3(10, 10, 0.2f));
        Input.SetMouseButton(1, true);
        Level.Run(1);
        Assert.Single(lLevel.Player.FlyingSource.played, c => c.name == "off trajectory");
        Assert.False(lLevel.Player.IsExternVelocityAffected);
        Assert.True(lLevel.Player.transform.position.z < 0.5f);
        Input.SetMouseButton(1, false);

        lLevel = Level.Build(false);
        // Walking into the same wall with no ball and no flight plays no "off trajectory", so that
        // clip belongs to flight alone.
        lLevel.Player.HasBall = false;
        Level.Box("Wall", new Vector3(0, 3, 1), new Vector3(10, 10, 0.2f));
        Input.SetAxis("Vertical", 1);
        Level.Run(2);
        Assert.DoesNotContain(lLevel.Player.FlyingSource.played, c => c.name == "off trajectory");

        lLevel = Started(true);
        ThrowAndRecord(lLevel);
        // With the recorded path deleted, holding the right button does not lift the player off
        // its standing height of 1.
        lLevel.Player.DeleteTrajectoryBall();
        Hold(1, 0.1f);
        Assert.Equal(1, lLevel.Player.transform.position.y, 2);
    }

    [Fact]
    public void PreviewShowsTheLineTheDecalAndTheMarkerAndToggles() {
        Level lLevel = Started(true);
        Level.Box("Wall", new Vector3(0, 3, 5), new Vector3(10, 10, 0.2f));
        // E is pressed before the throw so the preview is on while the path is recorded.
        Level.Press(KeyCode.E);
        ThrowAndRecord(lLevel);
        GameObject lDecal = GameObject.Find("Decal(Clone)");
        // The wall is centred at z 5 with depth 0.2, so its near face is at 4.9; the decal sits on
        // that face and faces back toward the player along -z.
        Assert.Equal(4.9f, lDecal.transform.position.z, 2);
        Assert.Equal(-1, lDecal.transform.forward.z, 2);

        ParticleSystem lLine = GameObject.Find("LinePreview").GetComponent<ParticleSystem>();
        Assert.InRange(lLine.GetParticles(new ParticleSystem.Particle[100]), 45, 55);
        GameObject lMarker = GameObject.Find("Marker(Clone)");
        // The marker hangs two levels under the player's transform.
        Assert.Equal(lLevel.Player.transform, lMarker.transform.parent.parent);
        Vector3 lFrom = lMarker.transform.localPosition;
        Level.Run(0.5f);
        Assert.NotEqual(lFrom, lMarker.transform.localPosition);
        Level.Run(3);
        // Unity's overloaded == reports a destroyed object as null, which Assert.Null would not
        // see, so == is tested here.
        Assert.True(lMarker == null);

        // E toggles: off removes both LinePreview and LineToBall, and pressing again brings the
        // preview back.
        Level.Press(KeyCode.E);
        Assert.Null(GameObject.Find("LinePreview"));
        Assert.Null(GameObject.Find("LineToBall"));
        Level.Press(KeyCode.E);
        Assert.NotNull(GameObject.Find("LinePreview"));
    }

    [Fact]
    public void ImpactPlaysOneClipOfTheMatchingSurfaceAFrame() {
        Level lLevel = Started(false);
        GameObject lBall = lLevel.Player.CurrentBall;
        lBall.SendMessage("OnCollisionEnter", new Collision(lLevel.Floor));
        // Two hits in the same frame give one sound player.
        lBall.SendMessage("OnCollisionEnter", new Collision(lLevel.Floor));
        Application.Step(0.02f);
        GameObject lPlayer = GameObject.Find("ContactSoundPlayer");
        Assert.Equal("grass impact", lPlayer.audio.played[0].name);
        Assert.Equal(0, lPlayer.audio.dopplerLevel);
        // Renaming it hides it from Find, which proves no second ContactSoundPlayer exists.
        lPlayer.name = "played";
        Assert.Null(GameObject.Find("ContactSoundPlayer"));
        // The sound player is destroyed within 1.1 s.
        Level.Run(1.1f);
        Assert.True(lPlayer == null);

        // No renderer: the sub-mesh of the layer-26 mesh under the ball gives the material.
        GameObject lGround = Level.Box("Ground", Vector3.zero, Vector3.zero);
        lGround.collider.enabled = false;
        GameObject lMeshObject = Level.Make("Mesh", new Vector3(0, -1, 0), null);
        lMeshObject.layer = 26;
        Mesh lMesh = new Mesh();
        // Vertices 0 to 3 are the corners (-9,-9), (-9,9), (9,9), (9,-9) in x and z; the diagonal
        // x + z = 0 splits them into sub-mesh 0 (x + z < 0, Stone) and sub-mesh 1 (x + z > 0,
        // Grass).
        lMesh.vertices = new Vector3[] { new Vector3(-9, 0, -9), new Vector3(-9, 0, 9), new Vector3(9, 0, 9), new Vector3(9, 0, -9) };
        lMesh.SetTriangles(new int[] { 0, 1, 3 }, 0);
        lMesh.SetTriangles(new int[] { 1, 2, 3 }, 1);
        lMeshObject.AddComponent<MeshCollider>().sharedMesh = lMesh;
        lMeshObject.AddComponent<MeshRenderer>().sharedMaterials = new Material[] { new Material("Stone"), lLevel.Grass };
        // The ball is unparented so the positions set below are world positions.
        lBall.transform.parent = null;
        // At (1, 1, 1), x + z = 2 is over the Grass sub-mesh, so a sound player appears.
        lBall.transform.position = new Vector3(1, 1, 1);
        lBall.SendMessage("OnCollisionEnter", new Collision(lGround, new ContactPoint { normal = Vector3.up }));
        Assert.NotNull(GameObject.Find("ContactSoundPlayer"));
        // At (-1, 1, -1), x + z = -2 is over Stone, and no sound player is made.
        lBall.transform.position = new Vector3(-1, 1, -1);
        Application.Step(0.02f);
        GameObject.Find("ContactSoundPlayer").name = "played";
        lBall.SendMessage("OnCollisionEnter", new Collision(lGround, new ContactPoint { normal = Vector3.up }));
        Assert.Null(GameObject.Find("ContactSoundPlayer"));
    }

    [Fact]
    public void DeathRespawnsAtTheLastSpawnPointAndSendsALoneBallBack() {
        Level lLevel = Started(true);
        SpawnPoint lCheckpoint = Level.Make("Checkpoint", new Vector3(5, 1, 5), null).AddComponent<SpawnPoint>();
        // Entering the trigger makes (5, 1, 5) the respawn point.
        lCheckpoint.gameObject.SendMessage("OnTriggerEnter", lLevel.Player.collider);
        // Before a first throw.
        DeathTrigger lDeath = Level.Make("Death", Vector3.zero, null).AddComponent<DeathTrigger>();
        lDeath.gameObject.SendMessage("OnTriggerEnter", lLevel.Player.collider);
        Assert.Equal(new Vector3(5, 1, 5), lLevel.Player.transform.position);
        Assert.Equal("death", lLevel.Player.FlyingSource.clip.name);

        // Dying while the ball flies recalls it: it turns kinematic.
        Level.Click(0);
        Level.Run(0.2f);
        lDeath.gameObject.SendMessage("OnTriggerEnter", lLevel.Player.collider);
        Assert.True(lLevel.Player.CurrentBall.rigidbody.isKinematic);

        // In flight: the flight ends at the checkpoint.
        Level.Run(1);
        ThrowAndRecord(lLevel);
        Input.SetMouseButton(1, true);
        Level.Run(0.3f);
        // A death during flight ends the flight; the player is at the checkpoint and controllable
        // afterwards.
        lDeath.gameObject.SendMessage("OnTriggerEnter", lLevel.Player.collider);
        Level.Run(0.5f);
        Input.SetMouseButton(1, false);
        Assert.Equal(new Vector3(5, 1, 5), lLevel.Player.transform.position);
        Assert.True(lLevel.Player.IsControlable);

        Level.Run(1);
        Level.Click(0);
        // The ball alone touching the death trigger is also recalled.
        lDeath.gameObject.SendMessage("OnTriggerEnter", lLevel.Player.CurrentBall.collider);
        Assert.True(lLevel.Player.CurrentBall.rigidbody.isKinematic);

        // Falling far below the level respawns the player after one step, with no trigger
        // involved.
        lLevel.Player.transform.position = new Vector3(0, -2000, 0);
        Application.Step(0.02f);
        Assert.Equal(new Vector3(5, 1, 5), lLevel.Player.transform.position);
    }

    [Fact]
    public void PreferencesLoadAtStartAndProgressSavesOnANewHighestLevel() {
        Level lLevel = Level.Build(false);
        // The prefs are set after Build but before the first step, and they are read on that step.
        PlayerPrefs.SetFloat("mousesensitivity", 0.25f);
        PlayerPrefs.SetInt("inverseY", 1);
        PlayerPrefs.SetInt("crosshair", 1);
        PlayerPrefs.SetInt("quality", 1);
        PlayerPrefs.SetInt("maxLevel", 2);
        Application.Step(0.02f);
        Assert.Equal(0.25f, lLevel.Player.MouseSensivity);
        Assert.True(lLevel.Player.InverseAxis);
        Assert.True(lLevel.Player.CrossHair.active);
        Assert.Equal(1, QualitySettings.GetQualityLevel());

        // Loading level index 5 leaves maxLevel at 2.
        Application.LoadLevel(5);
        Application.Step(0.02f);
        Assert.Equal(2, PlayerPrefs.GetInt("maxLevel"));
        // The way out of a level loads the next one by name.
        Level.Run(1.2f);
        LoadingLevel lExit = Level.Make("Exit", Vector3.zero, null).AddComponent<LoadingLevel>();
        lExit.Name = "Level4";
        // Leaving through the exit named "Level4" loads that level and raises maxLevel to 3.
        lExit.SendMessage("OnTriggerEnter", lLevel.Player.collider);
        Level.Run(1.2f);
        Assert.Equal(3, PlayerPrefs.GetInt("maxLevel"));
    }
}
