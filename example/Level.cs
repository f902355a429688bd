/*
 * Builds a one-room test level in code and supplies the helpers a driver needs to play it frame by
 * frame. Build resets the engine world, then creates the floor, spawn point, ball prefab, a fully
 * wired player and a target that drives a door, and returns them all in a Level so the caller can
 * read them back. Make, Box, Prefab and Clip are the small factories Build relies on. Run, Click
 * and Press push time and input through Application.Step in 0.02 second frames, so every call
 * advances the whole world.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One small level as a scene would hold it: a floor, a spawn point, the player with its camera, ball
/// attach point, veil, crosshair and sounds, the ball prefab, and a target wired to a door.
/// </summary>
public class Level {
    public GameObject       Floor;
    public SpawnPoint       Spawn;
    public PlayerController Player;
    public GameObject       BallPrefab;
    public TargetActivator  Target;
    public ActivatorDoor    Door;
    /// <summary>
    /// The floor renders with this instance, and the grass SurfaceSound names the same instance as
    /// its TargetMaterial, so change both together.
    /// </summary>
    public Material         Grass = new Material("Grass");

    /// <summary>
    /// This gives the ball the player holds at the moment of the call, not the prefab, so its value
    /// follows CurrentBall as that changes.
    /// </summary>
    public TrajectoryBall Ball {
        get { return Player.CurrentBall.GetComponent<TrajectoryBall>(); }
    }

    /// <summary>
    /// The parent is set before localPosition, so the position is measured from the parent; with a
    /// null parent it is a world position.
    /// </summary>
    public static GameObject Make(string pName, Vector3 pPosition, Transform pParent) {
        GameObject lGo = new GameObject(pName);
        lGo.transform.parent = pParent;
        lGo.transform.localPosition = pPosition;
        return lGo;
    }

    /// <summary>
    /// The box is always a root object, so pPosition is in world space and the collider size is the
    /// full extent; the floor's 60 by 1 by 60 box centred at y -0.5 leaves its top at y 0.
    /// </summary>
    public static GameObject Box(string pName, Vector3 pPosition, Vector3 pSize) {
        GameObject lGo = Make(pName, pPosition, null);
        lGo.AddComponent<BoxCollider>().size = pSize;
        return lGo;
    }

    public static GameObject Prefab(string pName) {
        GameObject lGo = new GameObject(pName);
        lGo.isPrefab = true;
        return lGo;
    }

    /// <summary>
    /// Every clip made here lasts 0.5 seconds, so a source playing one reports isPlaying for half a
    /// second; the 120 second level music is built directly instead.
    /// </summary>
    public static AudioClip Clip(string pName) {
        return new AudioClip(pName, 0.5f);
    }

    /// <summary>
    /// Whole 0.02 second frames are stepped while the running total stays below pSeconds less a
    /// millisecond. The margin stops float drift from adding a frame, so Run(1) gives 50 steps and
    /// Run(0.3f) gives 15; any duration above 0.001 runs at least one frame.
    /// </summary>
    public static void Run(float pSeconds) {
        for(float lTime = 0; lTime < pSeconds - 0.001f; lTime += 0.02f) {
            Application.Step(0.02f);
        }
    }

    /// <summary>
    /// Reset runs first, so any world built earlier is marked destroyed and cleared, and the scene
    /// list assigned next replaces Reset's default one; pBallEffect goes straight to the player's
    /// EnableBallEffect.
    /// </summary>
    public static Level Build(bool pBallEffect) {
        Application.Reset();
        Application.levelNames = new string[] { "Title", "Menu", "Credits", "Story", "Level1", "Level2", "Level3", "Level4", "Level5", "End" };
        Level lLevel = new Level();

        lLevel.Floor = Box("Floor", new Vector3(0, -0.5f, 0), new Vector3(60, 1, 60));
        lLevel.Floor.AddComponent<MeshRenderer>().sharedMaterial = lLevel.Grass;
        lLevel.Spawn = Make("Spawn", new Vector3(0, 1, 0), null).AddComponent<SpawnPoint>();

        // The ball prefab: rigidbody, collider, a mesh child, a decal and a preview marker.
        lLevel.BallPrefab = Prefab("Ball");
        lLevel.BallPrefab.layer = 9;
        lLevel.BallPrefab.AddComponent<Rigidbody>().isKinematic = true;
        lLevel.BallPrefab.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.2f);
        TrajectoryBall lBall = lLevel.BallPrefab.AddComponent<TrajectoryBall>();
        lBall.MeshObj = Make("BallMesh", Vector3.zero, lLevel.BallPrefab.transform);
        lBall.MeshObj.AddComponent<MeshRenderer>().sharedMaterial = new Material("Ball");
        lBall.mDecalPortal = Prefab("Decal");
        lBall.mPrefabParticulePreview = Prefab("Marker");
        lBall.mPrefabParticulePreview.AddComponent<PreviewTrajectoryMover>();
        lBall.mLineMaterial = new Material("Line");
        lBall.mBallToLineMat = new Material("BallToLine");
        lBall.FadeFactor = 1;
        lBall.LimitTime = 2;
        lBall.FlyingSound = new List<AudioClip> { Clip("flying") };
        lBall.OffTrajectory = Clip("off trajectory");
        SurfaceSound lGrassSound = new SurfaceSound();
        lGrassSound.TargetMaterial = lLevel.Grass;
        lGrassSound.SoundsList = new List<AudioClip> { Clip("grass impact") };
        lBall.SurfacesSounds = new List<SurfaceSound> { lGrassSound };

        // The player: its audio source also carries the flying and death sounds.
        GameObject lPlayer = Make("Player", new Vector3(0, 1, 0), null);
        lPlayer.layer = 12;
        lPlayer.AddComponent<AudioSource>();
        PlayerController lCtrl = lPlayer.AddComponent<PlayerController>();
        lCtrl.AttachedCamera = Make("Camera", new Vector3(0, 0.6f, 0), lPlayer.transform).AddComponent<Camera>();
        // Because the attach point is parented to the camera, it follows where the view turns, not
        // just the body.
        lCtrl.BallAttachPoint = Make("BallAttachPoint", new Vector3(0.4f, -0.3f, 0.6f), lCtrl.AttachedCamera.transform).transform;
        lCtrl.BlackVeil = Make("Veil", Vector3.zero, null).AddComponent<GUITexture>();
        lCtrl.BlackVeil.color = new Color(0, 0, 0, 1);
        lCtrl.CrossHair = Make("Crosshair", Vector3.zero, lPlayer.transform);
        lCtrl.CrossHair.AddComponent<GUITexture>();
        lCtrl.LaunchingAudioSource = Make("LaunchSound", Vector3.zero, lPlayer.transform);
        lCtrl.LaunchingAudioSource.AddComponent<AudioSource>();
        // FlyingSource is the player's own AudioSource added above, while launch sounds go to the
        // separate LaunchSound child's source.
        lCtrl.FlyingSource = lPlayer.audio;
        lCtrl.launchingSounds = new List<AudioClip> { Clip("launch") };
        lCtrl.stepSounds = new List<AudioClip> { Clip("step") };
        lCtrl.DeathClip = Clip("death");
        lCtrl.MusiqueLevel = new AudioClip("level music", 120);
        lCtrl.BaseBallPrefab = lLevel.BallPrefab;
        lCtrl.Speed = 5;
        lCtrl.MouseSensivity = 0.5f;
        lCtrl.DeltaBeforeFalling = 0.3f;
        lCtrl.HasBall = true;
        lCtrl.EnableBallEffect = pBallEffect;
        lLevel.Player = lCtrl;
        // As the level starts, the engine reports the player inside the spawn point's trigger.
        lLevel.Spawn.SendMessage("OnTriggerEnter", lPlayer.collider);

        // A target wired to a door.
        lLevel.Door = Box("Door", new Vector3(3, 1, 10), new Vector3(2, 2, 0.2f)).AddComponent<ActivatorDoor>();
        GameObject lTarget = Box("Target", new Vector3(0, 2, 10), new Vector3(1, 1, 0.2f));
        lTarget.AddComponent<MeshRenderer>().sharedMaterial = new Material("Target");
        lTarget.AddComponent<AudioSource>();
        lLevel.Target = lTarget.AddComponent<TargetActivator>();
        // The target gets its own AudioSource and MeshRenderer above, and Program reads these back
        // as audio and renderer after a hit.
        lLevel.Target.Targets = new List<ActivatorAction> { lLevel.Door };
        lLevel.Target.Sound = Clip("target");
        lLevel.Target.ColorInactivated = new Color(0.2f, 0.2f, 0.2f);
        lLevel.Target.ColorActivated = new Color(0, 1, 0);
        return lLevel;
    }

    // Held down for one frame, then released for one.
    public static void Click(int pButton) {
        // Input.EndFrame at the end of each Step copies the held state, so GetMouseButtonDown is
        // true only during the first step and GetMouseButtonUp only during the second; each call
        // costs 0.04 seconds of game time.
        Input.SetMouseButton(pButton, true);
        Application.Step(0.02f);
        Input.SetMouseButton(pButton, false);
        Application.Step(0.02f);
    }

    public static void Press(KeyCode pKey) {
        // This uses the same two-frame pattern as Click: GetKeyDown reports the key in the first
        // step only, and the second step leaves it released.
        Input.SetKey(pKey, true);
        Application.Step(0.02f);
        Input.SetKey(pKey, false);
        Application.Step(0.02f);
    }
}
