/*
 * Drives level components with xUnit by building scenes through Level, PlayTests and the Add
 * helper, then calling engine message methods by name with SendMessage instead of waiting for real
 * collisions. Time moves forward through Level.Run or single 0.02 s Application.Step calls. Each
 * test then checks the scene: colours, positions, the clips recorded in AudioSource.played, active
 * flags and whether objects were destroyed. Run lengths are picked so that checks fall inside
 * waits or just past deadlines. Every test begins with Level.Build, PlayTests.Started or
 * Application.Reset, because shared objects such as MusiquePlayer.instance are used throughout.
 */
using UnityEngine;
using System.Collections.Generic;
using Xunit;

// Targets, actions, platforms, surfaces, the ball's power, music and effects.
public class LevelTests {
    /// <summary>
    /// Stands in for a collision: OnCollisionEnter goes straight to the target's GameObject with a
    /// Collision made from pBy, so the target sees pBy as the other body although nothing moved.
    /// </summary>
    static void Hit(Component pTarget, GameObject pBy) {
        pTarget.gameObject.SendMessage("OnCollisionEnter", new Collision(pBy));
    }

    [Fact]
    public void BallHitColoursTheTargetAndFiresItsActionsOnce() {
        Level lLevel = Level.Build(false);
        Level.Run(1.2f);
        // A hit by the floor rather than the ball is expected to leave the target in its idle
        // colour (red 0.2) and the door closed.
        Hit(lLevel.Target, lLevel.Floor);
        Assert.Equal(0.2f, lLevel.Target.renderer.material.color.r);
        Assert.False(lLevel.Door.isActivated);

        // The second ball hit comes while the target is already set off, so the single sound
        // checked below shows that its actions ran once.
        Hit(lLevel.Target, lLevel.Player.CurrentBall);
        Hit(lLevel.Target, lLevel.Player.CurrentBall);
        Level.Run(1);
        Assert.Equal(1, lLevel.Target.renderer.material.color.g);
        Assert.Equal(3, lLevel.Door.transform.position.y, 3);
        Assert.Single(lLevel.Target.audio.played);
    }

    [Fact]
    public void TargetRearmsAfterItsDelayAndTriggerFiresOnThePlayer() {
        Level lLevel = Level.Build(false);
        lLevel.Target.TimeBeforeReactivation = 2;
        Level.Run(0.1f);
        // The first hit is at 0.1 s and the second at 1.1 s, inside the 2 s reactivation delay, so
        // the second hit adds no sound.
        Hit(lLevel.Target, lLevel.Player.CurrentBall);
        Level.Run(1);
        Hit(lLevel.Target, lLevel.Player.CurrentBall);
        Assert.Single(lLevel.Target.audio.played);
        // 1 + 1.1 = 2.1 s after the first hit passes the 2 s delay, so the target is back in its
        // idle colour and the next ball hit counts, giving two sounds.
        Level.Run(1.1f);
        Assert.Equal(0.2f, lLevel.Target.renderer.material.color.r);
        Hit(lLevel.Target, lLevel.Player.CurrentBall);
        Assert.Equal(2, lLevel.Target.audio.played.Count);

        TriggerActivator lTrigger = Level.Make("Trigger", Vector3.zero, null).AddComponent<TriggerActivator>();
        lTrigger.Targets = new List<ActivatorAction> { lLevel.Door };
        lLevel.Door.isActivated = false;
        // Neither the floor entering the trigger nor a ball colliding with it sets the door off;
        // the door is expected to activate only when the player's collider enters.
        lTrigger.gameObject.SendMessage("OnTriggerEnter", lLevel.Floor.collider);
        Hit(lTrigger, lLevel.Player.CurrentBall);
        Assert.False(lLevel.Door.isActivated);
        lTrigger.gameObject.SendMessage("OnTriggerEnter", lLevel.Player.collider);
        Assert.True(lLevel.Door.isActivated);
    }

    static T Add<T>(string pName, Vector3 pPosition) where T : Component {
        return Level.Make(pName, pPosition, null).AddComponent<T>();
    }

    [Fact]
    public void ActionsOpenCloseTurnAndCollapse() {
        Application.Reset();
        ActivatorDoor lDoor = Add<ActivatorDoor>("Door", Vector3.zero);
        Application.Step(0.02f);
        lDoor.Activated();
        // After one 0.02 s step and Activated, a second of frames is expected to lift the door
        // from y 0 to y 2.
        Level.Run(1);
        Assert.Equal(2, lDoor.transform.position.y, 3);

        RealDoorActivator lRealDoor = Add<RealDoorActivator>("RealDoor", Vector3.zero);
        lRealDoor.gameObject.AddComponent<AudioSource>().clip = Level.Clip("door");
        lRealDoor.gameObject.AddComponent<Animation>().clip = new AnimationClip("open", 1);
        AnimationState lState = lRealDoor.animation["open"];
        // Each Activated is expected to toggle the door. With a one-second open clip, 1.2 s later
        // the state sits at its end (1) after an opening and at its start (0) after a closing, and
        // each of the four calls plays one sound.
        float[] lEnds = { 1, 0, 1, 0 };
        foreach(float lEnd in lEnds) {
            lRealDoor.Activated();
            Level.Run(1.2f);
            Assert.Equal(lEnd, lState.normalizedTime, 3);
        }
        Assert.Equal(4, lRealDoor.audio.played.Count);

        RotatePlateform lRotate = Add<RotatePlateform>("Rotate", new Vector3(1, 0, 0));
        lRotate.LocalRotationAxe = Vector3.up;
        lRotate.Angle = 90;
        lRotate.ActivatingSound = Level.Clip("on");
        lRotate.DeactivatingSound = Level.Clip("off");
        Application.Step(0.02f);
        lRotate.Activated();
        // No frames run between the calls, so the 90° turn is expected at once. The second call
        // turns back to identity, and the second sound played is the deactivating one.
        Assert.Equal(90, lRotate.transform.eulerAngles.y, 2);
        lRotate.Activated();
        Assert.True(lRotate.transform.rotation == Quaternion.identity);
        Assert.Equal("off", lRotate.audio.played[1].name);

        FallingBody lFalling = Add<FallingBody>("Falling", Vector3.zero);
        Rigidbody lBody = Add<Rigidbody>("Body", new Vector3(0, 5, 0));
        // The body starts kinematic at y 5. Dropping below y 4 within 0.5 s shows that Activated
        // let it fall, and the looping music is expected to stop while the rumble plays.
        lBody.isKinematic = true;
        lFalling.Bodies = new List<Rigidbody> { lBody };
        lFalling.Ecroulements = new List<AudioSource> { Add<AudioSource>("Rumble", Vector3.zero) };
        lFalling.Ecroulements[0].clip = Level.Clip("rumble");
        MusiquePlayer.instance.audio.clip = Level.Clip("music");
        MusiquePlayer.instance.audio.loop = true;
        MusiquePlayer.instance.audio.Play();
        lFalling.Activated();
        Level.Run(0.5f);
        Assert.True(lBody.transform.position.y < 4);
        Assert.True(lFalling.Ecroulements[0].isPlaying);
        Assert.False(MusiquePlayer.instance.audio.isPlaying);
    }

    static MovingPlateform Plateform(bool pLoop) {
        // Three points 2 apart along x (0, 2, 4) at the platform's height, each with a 0.5 s wait;
        // at speed 2 each leg takes 2 / 2 = 1 s.
        MovingPlateform lPlateform = Level.Box("Plateform", new Vector3(0, -0.25f, 0), new Vector3(4, 0.5f, 4)).AddComponent<MovingPlateform>();
        lPlateform.Speed = 2;
        lPlateform.Loop = pLoop;
        lPlateform.Points = new List<PlateformPoint>();
        for(int i = 0; i < 3; i++) {
            PlateformPoint lPoint = new PlateformPoint();
            lPoint.Position = Level.Make("Point", new Vector3(2 * i, -0.25f, 0), null).transform;
            lPoint.WaitTime = 0.5f;
            lPlateform.Points.Add(lPoint);
        }
        return lPlateform;
    }

    [Fact]
    public void PlatformVisitsItsPointsWaitsAndCarriesThePlayer() {
        Level lLevel = Level.Build(false);
        MovingPlateform lPlateform = Plateform(true);
        Application.Step(0.02f);
        lLevel.Player.SendMessage("OnTriggerEnter", lPlateform.collider);
        // Arrives at 1 s, waits, arrives at the end at 2.5 s, waits, is back at 4 s.
        float[] lXs = { 2, 4, 2 };
        for(int i = 0; i < 3; i++) {
            // Each check falls inside a wait: 1.18 s after the 1 s arrival at x 2, 2.68 s after
            // the 2.5 s arrival at x 4, and 4.18 s after reaching x 2 again at 4 s.
            Level.Run(i == 0 ? 1.18f : 1.5f);
            Assert.Equal(lXs[i], lPlateform.transform.position.x, 2);
        }
        // The player, having entered the platform's trigger, is expected to have ridden along to x
        // 2, and leaving the trigger must leave it with no parent.
        Assert.Equal(2, lLevel.Player.transform.position.x, 1);
        lLevel.Player.SendMessage("OnTriggerExit", lPlateform.collider);
        Assert.Null(lLevel.Player.transform.parent);

        // Its rider turns with it.
        lLevel = Level.Build(false);
        lPlateform = Plateform(false);
        lPlateform.Points[2].Position.rotation = Quaternion.AngleAxis(90, Vector3.up);
        Application.Step(0.02f);
        lLevel.Player.SendMessage("OnTriggerEnter", lPlateform.collider);
        // Six seconds is well past the 2.5 s the route takes to its last point. The non-looping
        // platform is expected to stop there at x 4, turned to that point's 90° yaw, with
        // activated cleared.
        Level.Run(6);
        Assert.Equal(4, lPlateform.transform.position.x, 3);
        Assert.Equal(90, lPlateform.transform.eulerAngles.y, 1);
        Assert.Equal(90, lLevel.Player.transform.eulerAngles.y, 1);
        Assert.False(lPlateform.activated);

        Application.Reset();
        lPlateform = Plateform(false);
        lPlateform.gameObject.AddComponent<PlateformActivator>();
        // With a PlateformActivator on it, the platform is expected to wait at x 0 until
        // Activated; 0.5 s at speed 2 then carries it 1 along x.
        Level.Run(1);
        Assert.Equal(0, lPlateform.transform.position.x);
        lPlateform.GetComponent<PlateformActivator>().Activated();
        Level.Run(0.5f);
        Assert.Equal(1, lPlateform.transform.position.x, 2);
    }

    [Fact]
    public void BouncySurfacePushesALeavingBallAndGrillePushesThePlayer() {
        Level lLevel = PlayTests.Started(false);
        Level.Click(0);
        Rigidbody lBall = lLevel.Player.CurrentBall.rigidbody;
        BouncySurface lBouncy = Add<BouncySurface>("Bouncy", Vector3.zero);
        // The ball moves up at 2 before the exits. After an exit by the floor and then one by the
        // ball, its y speed is expected to be 22.
        lBall.velocity = new Vector3(0, 2, 0);
        lBouncy.SendMessage("OnCollisionExit", new Collision(lLevel.Floor));
        lBouncy.SendMessage("OnCollisionExit", new Collision(lBall.gameObject));
        Assert.Equal(22, lBall.velocity.y, 3);

        GrilleSlide lGrille = Add<GrilleSlide>("Grille", Vector3.zero);
        lGrille.SendMessage("OnTriggerStay", lLevel.Player.collider);
        Assert.Equal(-0.06f, lLevel.Player.transform.position.z, 3);
    }

    [Fact]
    public void PowerEffectRunsItsSixSecondsOnceThenLightsTheProjector() {
        Level lLevel = PlayTests.Started(false);
        GetPowerEffect lPower = Add<GetPowerEffect>("Power", Vector3.zero);
        ParticleSystem lParticles = Add<ParticleSystem>("Particles", new Vector3(0, 0, 5));
        lParticles.gameObject.active = false;
        lParticles.SetParticles(new[] { new ParticleSystem.Particle { lifetime = 100, startLifetime = 1000 } }, 1);
        lPower.PartSys = new List<ParticleSystem> { lParticles };
        lPower.BallSystem = Add<ParticleSystem>("BallSystem", Vector3.zero);
        lPower.Source = lPower.gameObject.AddComponent<AudioSource>();
        lPower.Proj = Level.Make("Projector", Vector3.zero, null);
        lPower.Proj.active = false;
        Projector lProjector = lPower.Proj.AddComponent<Projector>();
        lPower.Proj.AddComponent<ProjectorTurnOn>();
        lPower.SendMessage("OnTriggerEnter", lLevel.Player.collider);
        // The second entry is expected not to start the effect again, so Source ends with a single
        // played sound.
        lPower.SendMessage("OnTriggerEnter", lLevel.Player.collider);
        Level.Run(3);
        Assert.False(lLevel.Player.IsControlable);
        Assert.True(lLevel.Player.CurrentBall.rigidbody.isKinematic);
        ParticleSystem.Particle[] lPulled = new ParticleSystem.Particle[1];
        lParticles.GetParticles(lPulled);
        Assert.True(Vector3.Distance(lPulled[0].position, lLevel.Player.CurrentBall.transform.position) < 0.1f);
        Assert.Equal(11, GameObject.Find("LightBall").light.intensity, 0);
        Assert.Equal(0.5f, lLevel.Ball.MeshObj.renderer.material.GetColor("_diffusecolor").r, 1);
        Level.Run(3.1f);
        // 3 + 3.1 = 6.1 s is past the six seconds, so control returns, the particles are switched
        // off and the camera is back at height 0.6.
        Assert.True(lLevel.Player.IsControlable);
        Assert.False(lParticles.gameObject.active);
        Assert.Equal(new Vector3(0, 0.6f, 0), lLevel.Player.AttachedCamera.transform.localPosition);
        // Flickers for at most 1.2 + 2 + 0.6 s of frames, then stays on.
        Level.Run(4);
        Assert.True(lProjector.enabled);
        Assert.Single(lPower.Source.played);
    }

    /// <summary>
    /// Holds mouse button 1 for one 0.02 s step and checks IsExternVelocityAffected against pFlies.
    /// It then releases the button and runs 2 s before the test goes on.
    /// </summary>
    static void FireTwo(Level pLevel, bool pFlies) {
        Input.SetMouseButton(1, true);
        Application.Step(0.02f);
        Assert.Equal(pFlies, pLevel.Player.IsExternVelocityAffected);
        Input.SetMouseButton(1, false);
        Level.Run(2);
    }

    [Fact]
    public void EnablerSwitchesTheEffectAndPortalResetsTheBall() {
        Level lLevel = PlayTests.Started(true);
        BallEffectEnabler lOff = Add<BallEffectEnabler>("Off", Vector3.zero);
        BallEffectEnabler lOn = Add<BallEffectEnabler>("On", Vector3.zero);
        lOn.EnableEffect = true;
        // Before a first throw, then after one.
        lOff.SendMessage("OnTriggerEnter", lLevel.Player.collider);
        lOn.SendMessage("OnTriggerEnter", lLevel.Player.collider);
        PlayTests.ThrowAndRecord(lLevel);
        lOff.SendMessage("OnTriggerEnter", lLevel.Player.collider);
        Assert.False(lLevel.Player.EnableBallEffect);
        lOn.SendMessage("OnTriggerEnter", lLevel.Player.collider);
        Assert.True(lLevel.Player.EnableBallEffect);
        // Even with the effect switched on, holding button 1 here is expected not to make the
        // player fly.
        FireTwo(lLevel, false);

        // A portal crossed in flight ends it, and the decal goes with the path.
        Level.Box("Wall", new Vector3(0, 3, 5), new Vector3(10, 10, 0.2f));
        PlayTests.ThrowAndRecord(lLevel);
        // Button 1 is held for 0.2 s, long enough for a decal to appear, and is still down when
        // the player enters the portal.
        Input.SetMouseButton(1, true);
        Level.Run(0.2f);
        Assert.NotNull(GameObject.Find("Decal(Clone)"));
        Add<PortalScript>("Portal", Vector3.zero).SendMessage("OnTriggerEnter", lLevel.Player.collider);
        Level.Run(0.1f);
        Input.SetMouseButton(1, false);
        Assert.True(lLevel.Player.IsControlable);
        Assert.Null(GameObject.Find("Decal(Clone)"));
        Level.Run(2);
        // After the portal, holding button 1 makes the player fly again only once ThrowAndRecord
        // has recorded a new throw.
        FireTwo(lLevel, false);
        PlayTests.ThrowAndRecord(lLevel);
        FireTwo(lLevel, true);
    }

    [Fact]
    public void OneMusicPlayerCrossFadesStartsAndSwitchesOnLoading() {
        Level lLevel = PlayTests.Started(false);
        AudioSource lMusic = MusiquePlayer.instance.audio;
        Assert.Equal(lLevel.Player.MusiqueLevel, lMusic.clip);
        Assert.True(lMusic.loop && lMusic.isPlaying);
        MusiquePlayer lCopy = Add<AudioSource>("Copy", Vector3.zero).gameObject.AddComponent<MusiquePlayer>();
        Application.Step(0.02f);
        // The == check, not Assert.Null, is what treats a destroyed component as null, as in
        // Unity. The second MusiquePlayer is expected to remove itself after one step, leaving the
        // first source as the instance.
        Assert.True(lCopy == null);
        Assert.Equal(lMusic, MusiquePlayer.instance.audio);

        CrossFadeMusic lFade = Add<CrossFadeMusic>("Fade", Vector3.zero);
        lFade.TimeToFade = 2;
        lFade.NewMusic = Level.Clip("new music");
        lFade.SendMessage("OnTriggerEnter", lLevel.Player.collider);
        // The second entry comes at 0.9 s while the fade runs. By then the volume is near 0, and
        // by 2.1 s the new clip plays at 0.5.
        Level.Run(0.9f);
        lFade.SendMessage("OnTriggerEnter", lLevel.Player.collider);
        Assert.Equal(0.05f, lMusic.volume, 1);
        Level.Run(1.2f);
        Assert.Equal("new music", lMusic.clip.name);
        Assert.Equal(0.5f, lMusic.volume, 1);

        lMusic.Stop();
        // The floor's collider enters, not the player's, and it is still expected to start the
        // stopped music.
        Add<StartStopMusic>("Start", Vector3.zero).SendMessage("OnTriggerEnter", lLevel.Floor.collider);
        Assert.True(lMusic.isPlaying);

        LoadingLevel lLoading = Add<LoadingLevel>("Loading", Vector3.zero);
        lLoading.Name = "Level2";
        lLoading.LoadingText = Add<GUIText>("Text", Vector3.zero);
        lLoading.restartMusique = true;
        lLoading.MusiqueToStart = Level.Clip("tower music");
        // Holding Level2's streaming at 0.5 keeps the load waiting, so after 1.3 s the veil is
        // dark, the text reads 50 and control is off. At 1, the level loads within 0.2 s and the
        // new music plays at 0.5.
        Application.SetStreamProgress("Level2", 0.5f);
        lLoading.SendMessage("OnTriggerEnter", lLevel.Player.collider);
        lLoading.SendMessage("OnTriggerEnter", lLevel.Player.collider);
        Level.Run(0.3f);
        Assert.Equal(0.2f, lMusic.volume, 1);
        Level.Run(1);
        Assert.Equal(1, lLevel.Player.BlackVeil.color.a, 1);
        Assert.Equal("Loading 50", lLoading.LoadingText.text);
        Assert.False(lLevel.Player.IsControlable);
        Application.SetStreamProgress("Level2", 1);
        Level.Run(0.2f);
        Assert.Equal("Level2", Application.loadedLevelName);
        Assert.Equal("tower music", lMusic.clip.name);
        Assert.Equal(0.5f, lMusic.volume, 1);
        Assert.True(lLevel.Player.IsControlable);
    }

    [Fact]
    public void EffectsFadeShowDustRemoveThemselvesSpiralAndSendMessages() {
        Application.Reset();
        FadeScreen lFade = Add<GUITexture>("Overlay", Vector3.zero).gameObject.AddComponent<FadeScreen>();
        lFade.FadeInTime = 1;
        lFade.Duration = 2;
        lFade.FadeOutTime = 1;
        // The overlay goes from opaque to clear over the 1 s fade-in (alpha 0.5 at 0.5 s) and
        // stays clear through the 2 s duration (0 at 2 s). It darkens over the 1 s fade-out (0.5
        // at 3.5 s), and at 4.1 s it is opaque and switched off.
        float[] lAlphas = { 0.5f, 0, 0.5f };
        for(int i = 0; i < 3; i++) {
            Level.Run(i == 0 ? 0.5f : 1.5f);
            Assert.Equal(lAlphas[i], lFade.guiTexture.color.a, 1);
        }
        Level.Run(0.6f);
        Assert.Equal(1, lFade.guiTexture.color.a, 1);
        Assert.False(lFade.gameObject.active);
        FadeScreen lHold = Add<GUITexture>("Hold", Vector3.zero).gameObject.AddComponent<FadeScreen>();
        // With only Duration set, the overlay is expected to stay clear and then destroy itself,
        // not just switch off, once the second is up.
        lHold.Duration = 1;
        Level.Run(0.5f);
        Assert.Equal(0, lHold.guiTexture.color.a);
        Level.Run(0.6f);
        Assert.True(lHold == null);

        Dust lDust = Add<Dust>("Dust", Vector3.zero);
        lDust.Particles = Level.Make("Particles", Vector3.zero, null);
        lDust.Particles.active = false;
        lDust.ecroulSrc = new List<AudioSource> { Add<AudioSource>("Boom", Vector3.zero) };
        lDust.krrSnd = new List<AudioSource> { Add<AudioSource>("Krr", Vector3.zero) };
        lDust.BoomSnd = Level.Clip("boom");
        // A collider on the Dust's own object enters. This is expected to switch the particles on
        // and play the boom at once, bring the krr sound to 0.5 by 0.5 s, and destroy the Dust by
        // 1.1 s.
        lDust.SendMessage("OnTriggerEnter", lDust.gameObject.AddComponent<BoxCollider>());
        Assert.True(lDust.Particles.active);
        Assert.Equal("boom", lDust.ecroulSrc[0].played[0].name);
        Level.Run(0.5f);
        Assert.Equal(0.5f, lDust.krrSnd[0].volume, 1);
        Level.Run(0.6f);
        Assert.True(lDust == null);

        FrameCountDeleter lDeleter = Add<FrameCountDeleter>("Deleter", Vector3.zero);
        lDeleter.nbFrameBeforeDeletion = 5;
        Level.Run(0.1f + 0.9f);
        Assert.True(lDeleter != null);
        Level.Run(0.2f);
        Assert.True(lDeleter == null);

        ParticulesToGoal lSpiral = Add<ParticulesToGoal>("Spiral", Vector3.zero);
        lSpiral.gameObject.AddComponent<ParticleSystem>().SetParticles(new[] { new ParticleSystem.Particle { velocity = Vector3.right, lifetime = 5, startLifetime = 10 } }, 1);
        lSpiral.Goal = Level.Make("Goal", new Vector3(0, 10, 0), null);
        // After 0.04 s the particle, with half its lifetime left (5 of 10), is expected at y 5,
        // which is half the goal's height of 10. It should sit on a circle of radius 1 about the
        // vertical axis.
        Level.Run(0.04f);
        ParticleSystem.Particle[] lParticle = new ParticleSystem.Particle[1];
        lSpiral.GetComponent<ParticleSystem>().GetParticles(lParticle);
        Assert.Equal(5, lParticle[0].position.y, 1);
        Assert.Equal(1, new Vector3(lParticle[0].position.x, 0, lParticle[0].position.z).magnitude, 1);

        GameObject lRoom = Level.Make("Room", Vector3.zero, null);
        lRoom.AddComponent<StartStopMusic>();
        MessageTrigger lTrigger = Level.Make("Trigger", Vector3.zero, lRoom.transform).AddComponent<MessageTrigger>();
        lTrigger.Function = "StartMusic";
        MusiquePlayer.instance.audio.clip = Level.Clip("music");
        // Room parents the trigger and carries both StartStopMusic and the collider. On the
        // default layer that collider is ignored; once it is on layer 12, the trigger's StartMusic
        // is expected to start the music.
        lTrigger.SendMessage("OnTriggerEnter", lRoom.AddComponent<BoxCollider>());
        Assert.False(MusiquePlayer.instance.audio.isPlaying);
        lRoom.layer = 12;
        lTrigger.SendMessage("OnTriggerEnter", lRoom.collider);
        Assert.True(MusiquePlayer.instance.audio.isPlaying);
    }
}
