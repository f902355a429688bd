/*
 * Controles:
 *              WASD       : Movement
 *              MOUSE      : Vision
 *              SPACE      : Jump
 *              CLICK DOWN : Ball Launch
 *              E          : Toggle trajectory
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Singleton-style player; Start fills the static instance so other scripts can reach the active
/// player.
/// </summary>
[RequireComponent(typeof(CharacterController))]
public class PlayerController : MonoBehaviour {
    public  static PlayerController instance;

    public  Camera                   AttachedCamera;            // Link to the main camera

    public  float                    Speed;                     // Forward speed
    public  float                    MouseSensivity;            // Multiply necessary to rotate
    public  Transform                BallAttachPoint;           // Where the ball is attached
    public  GameObject               BaseBallPrefab;            // Link to the prefab of a ball.
    public  GUITexture               BlackVeil;                 // The veil letting the player unveil the level
    public  AudioClip                MusiqueLevel;              // The music of the current level
    public  float                    DeltaBeforeFalling;        // Delta time of contact for falling down trajectory graphic
    public  GameObject               LaunchingAudioSource;      // The different launch sounds
    public  List<AudioClip>          launchingSounds;           // Sounds of the launch
    public  List<AudioClip>          stepSounds;                // Manage steps on diff. ground
    public  AudioSource              FlyingSource;              // Manage sounds of the ball projectile movement
    public  AudioClip                DeathClip;                 // The death sound

    public  bool                     HasBall;                            // Ball hold behind your back
    public  bool                     EnableBallEffect         = false;   // Can the ball use effect
    public  bool                     InverseAxis              = false;   // Check if camera must be reverse
    public  GameObject               CrossHair                = null;    // Crosshair

    [HideInInspector]
    public  SpawnPoint               SpawnClosest;              // Closest spawn point
    [HideInInspector]
    public  CharacterController      mController;               // Character controller
    [HideInInspector]
    public  bool                     IsControlable;             // You can press button, but it isn't effective
    [HideInInspector]
    public  bool                     IsGravityAffected;         // Gravity affect player momentum
    [HideInInspector]
    public  bool                     IsExternVelocityAffected;  // Used for external velocity that can be modify
    [HideInInspector]
    public  Vector3                  mExternVelocity;           // Speed apply by external component
    [HideInInspector]
    public  Vector3                  mInertia;                  // The inertia of the player (append when you jump on moving plateforme)
    [HideInInspector]
    public  MovingPlateform          mMovingPlateform;          // Plateforme on which you are
    [HideInInspector]
    public  int                      mMaxLevel;                 // Level reference for saving

    /// <summary>
    /// Launch angle in degrees above the camera's forward axis, 0 to 90.
    /// </summary>
    public  SliderValue              Angle        = new SliderValue(0, 90, 0);  // Angle of launch
    /// <summary>
    /// Percentage applied to the launch force: 100 keeps 500, 200 gives 1000.
    /// </summary>
    public  SliderValue              ForceMultiplier = new SliderValue(0, 500, 100);     // Multiplier for the force

    private float                    mRotationY;                // Camera rotation delta
    private Vector3                  mVelocity;                 // Delta velocity of this frame
    private float                    mLastGroundTime;           // Reference to the last ground time to allow double jump
    private bool                     mBallSpawned;              // Is ball on ground ?
    private GameObject               mCurrentBall;              // Current ball
    private Vector3                  mLaunchVector;             // Launch vector
    private float                    mLaunchForce;              // Magnitude of the launch vector
    private float                    mTimeSinceLastContact;     // Compteur
    private bool                     launchButtonPressed;       // If left mouse button is pressed
    private bool                     trajectoryButtonPressed;   // If right mouse button is pressed
    private bool                     mWasGrounded;              // Wasgrounded precedent loop
    private GameObject               mLastObjectTouched;        // Object reference of the last grounded object

    public GameObject CurrentBall {
        get { return mCurrentBall; }
    }

    public bool isTrajectoryPressed {
        get { return trajectoryButtonPressed; }
    }

    // Use this for initialization
    void Start() {
        // The crosshair starts hidden, then saved options are read so sensitivity, axis inversion
        // and crosshair state apply before the first frame.
        if(CrossHair != null) {
            CrossHair.active = false;
        }
        LoadPref();

        if(CrossHair != null) {
            // Unparented and placed at (0.5, 0.5) so it sits at the screen centre in viewport
            // units.
            CrossHair.transform.parent = null;
            CrossHair.transform.position = new Vector3(0.5f, 0.5f, 0);
        }

        instance = this;

        MusiquePlayer lMusiquePlayer = MusiquePlayer.instance;
        // Restarts the music only when the level clip differs, so a track carried over between
        // levels keeps playing.
        if(lMusiquePlayer.audio.clip != MusiqueLevel) {
            lMusiquePlayer.audio.volume = .5f;
            lMusiquePlayer.audio.clip = MusiqueLevel;
            lMusiquePlayer.audio.Play();
        }

        mController = GetComponent<CharacterController>();
        mRotationY =        0;
        mVelocity =         Vector3.zero;
        mBallSpawned =      false;
        mInertia =          Vector3.zero;

        if(HasBall) {
            // The held ball is parented to the attach point so it follows the player until
            // launched.
            mCurrentBall = Instantiate(BaseBallPrefab, BallAttachPoint.position, Quaternion.identity) as GameObject;
            mCurrentBall.transform.parent = BallAttachPoint;
            
            if(!EnableBallEffect) {
                mCurrentBall.GetComponent<ABall>().EffectEnable = false;
            }
            else {
                mCurrentBall.GetComponent<TrajectoryBall>().MeshObj.renderer.material.SetColor("_diffusecolor", Color.white);
                GameObject lightball = new GameObject("LightBall");
                lightball.AddComponent<Light>().type = LightType.Point;
                lightball.transform.parent = mCurrentBall.transform;
                lightball.transform.localPosition = Vector3.zero;
                lightball.light.intensity = 0.8f;
            }
        }
        else {
            mCurrentBall = null;
        }

        // Direction is normalized, so only mLaunchForce sets the magnitude.
        mLaunchVector =     new Vector3(0.0f, 0.7f, 1.0f);
        mLaunchVector.Normalize();
        mLaunchForce = 500.0f;

        // Input stays off until Unveil has faded the black veil out.
        IsControlable = false;
        IsGravityAffected = true;
        StartCoroutine(Unveil());
    }


    /// <summary>
    /// Fades the veil alpha by deltaTime per frame, so a full fade from alpha 1 takes about one
    /// second, then gives control back.
    /// </summary>
    IEnumerator Unveil() {
        while(BlackVeil.color.a > 0) {
            Color lCol = BlackVeil.color;
            lCol.a -= Time.deltaTime;
            BlackVeil.color = lCol;
            yield return null;
        }
        IsControlable = true;
    }

	// Update is called once per frame
	void Update () {
        if (transform.position.y < -1000) {
            Respawn();
        }

        // Horizontal velocity restarts each frame from the inertia carried off a moving platform;
        // keyboard input is added later.
        mVelocity.x = mInertia.x;
        mVelocity.z = mInertia.z;
        // Subtracting gravity (negative y) raises inertia.y each frame; it is zeroed once
        // grounded.
        mInertia -= Time.deltaTime * Physics.gravity;

        // test if inertia is not too small
        if (mInertia.sqrMagnitude < 0.0001f) {
            mInertia = Vector3.zero;
        }

        Vector3 lMovingVelocityDelta = Vector3.zero;

        if (IsGravityAffected) {
            ApplyGravity();
        }
        else {
            mVelocity.y = 0;
        }

        if (mController.isGrounded) {
            // A small constant downward push keeps the CharacterController reporting grounded on
            // the next frame.
            mVelocity.y = -1;
            // Recorded for the 0.2 s jump grace window in HandleKeyboardMovement.
            mLastGroundTime = Time.time;
            mInertia = Vector3.zero;
        }
        else {
            mLastObjectTouched = null;
        }

        if (transform.position.y < -5000) {
            Respawn();
        }

        HandleMouseLook();

        if (IsControlable) {
            HandleKeyboardMovement();
            HandlePlayerInput();
        }

        if (Input.GetMouseButtonDown(1)) {
            trajectoryButtonPressed = true;
        }
        else if (Input.GetMouseButtonUp(1)) {
            trajectoryButtonPressed = false;
        }

        // apply moving plateform movement only if player is on the plateform
        if(mMovingPlateform) {
            Debug.Log(mController.isGrounded);
            if(mController.isGrounded) {
                mVelocity.y = 0;
            }
            lMovingVelocityDelta += mMovingPlateform.mVelocity;
        }

        if (IsExternVelocityAffected) {
            // External velocity is applied as a raw displacement, not scaled by deltaTime, and
            // consumed once.
            mController.Move(mExternVelocity + lMovingVelocityDelta);
            mExternVelocity = Vector3.zero;
        }
        else
        {
            // Platform delta is already a displacement, so only the player's own velocity is
            // scaled by deltaTime.
            mController.Move(mVelocity * Time.deltaTime + lMovingVelocityDelta);
        }

        if(mMovingPlateform) {
            // Keeps the player from sinking below a parent platform's local origin.
            if(transform.localPosition.y < 0) {
                transform.localPosition = new Vector3(transform.localPosition.x, 0, transform.localPosition.z);
            }
        }

        // Plays a step sound only on the frame the controller first touches ground after being
        // airborne.
        if((mController.collisionFlags & CollisionFlags.Below) != 0 && !mWasGrounded) {
            mLastObjectTouched = gameObject;
            audio.volume = .4f;
            audio.Stop();
            audio.PlayOneShot(stepSounds[Random.Range(0, stepSounds.Count)]);
        }
        else if((mController.collisionFlags & (CollisionFlags.CollidedSides | CollisionFlags.CollidedAbove)) != 0 && IsExternVelocityAffected) {
            // Time spent pressed against walls or ceiling during a flight; past DeltaBeforeFalling
            // the flight is switched off with a sound.
            mTimeSinceLastContact += Time.deltaTime;
            if(mTimeSinceLastContact > DeltaBeforeFalling) {
                FlyingSource.audio.PlayOneShot(mCurrentBall.GetComponent<TrajectoryBall>().OffTrajectory);
                trajectoryButtonPressed = false;
            }
        }
        else {
            mTimeSinceLastContact = 0;
            mLastObjectTouched = null;
        }

        mWasGrounded = mController.isGrounded;
    }

    void HandleMouseLook() {
        float rotationX = transform.localEulerAngles.y + Input.GetAxis("Mouse X") * 15 * MouseSensivity;
        mRotationY += Input.GetAxis("Mouse Y") * 15 * MouseSensivity * (InverseAxis ? -1 : 1);

        // Upper pitch limit shrinks as the launch angle grows, so camera pitch plus launch angle
        // never exceeds 90 degrees.
        mRotationY = Mathf.Clamp(mRotationY, -60, (90 - Angle.Current));

        transform.localEulerAngles = new Vector3(0, rotationX, 0);
        AttachedCamera.transform.localEulerAngles = new Vector3(-mRotationY, 0, 0);
    }

    void HandleKeyboardMovement() {
        Vector3 moveAmount = Vector3.zero;

        moveAmount += Input.GetAxis("Vertical") * transform.forward * Speed;
        moveAmount += Input.GetAxis("Horizontal") * transform.right * Speed;

        if(moveAmount.sqrMagnitude > Speed * Speed) {
            moveAmount = moveAmount.normalized * Speed;
        }

        // Jump is allowed only within 0.2 s of last being grounded.
        if (Input.GetKey(KeyCode.Space) && (Time.time - mLastGroundTime) < 0.2f)
        {
            // Scaled by the fixed time step, not the frame time, so the jump is the same at any frame
            // rate.
            mVelocity.y = -Physics.gravity.y * 5.5f * Time.fixedDeltaTime;
        }

        mVelocity += moveAmount;
    }

    void HandlePlayerInput() {
        // Mouse click or the Fire1 axis; launchButtonPressed makes a held axis fire only once
        // until it returns to zero.
        if(Input.GetMouseButtonDown(0) || (Input.GetAxis("Fire1") > 0f && !launchButtonPressed)) {
            launchButtonPressed = true;
            Screen.lockCursor = true;

            if(mCurrentBall != null) {
                // The same button launches a held ball and recalls a ball already thrown.
                if(!mBallSpawned) {
                    LaunchBall();
                }
                else {
                    RecallBall();
                }
            }
        } else if(Input.GetAxis("Fire1") == 0f) {
            launchButtonPressed = false;
        }

        if(Input.GetMouseButtonDown(1) || (Input.GetAxis("Fire2") > 0f && !trajectoryButtonPressed)) {
            trajectoryButtonPressed = true;
            Screen.lockCursor = true;
            if(mCurrentBall != null && !mBallSpawned && EnableBallEffect) {
                ApplyBallEffect();
            }
        }
        else if(Input.GetMouseButtonUp(1) || (Input.GetAxis("Fire2") <= 0)) {
            trajectoryButtonPressed = false;
        }

        if(Input.GetKeyDown(KeyCode.Escape)) {
            // Each Escape press adds another OptionsScreen component to this object.
            gameObject.AddComponent<OptionsScreen>().mController = this;
        }

        if(Input.GetKeyDown(KeyCode.F12))
        {
            gameObject.AddComponent<DevScreen>().mController = this;
        }

        if(Input.GetKeyDown(KeyCode.E) && mCurrentBall != null) {
            TrajectoryBall tjBall = mCurrentBall.GetComponent<TrajectoryBall>();
            if(tjBall != null) {
                tjBall.enableTrajectory = !tjBall.enableTrajectory;
            }
        }
    }

    public void DeleteTrajectoryBall() {
        if(mCurrentBall != null) {
            TrajectoryBall tjBall = mCurrentBall.GetComponent<TrajectoryBall>();
            if(tjBall != null) {
                tjBall.DeleteTrajectory();
            }
        }
    }

    void ApplyGravity()
    {
        mVelocity += Physics.gravity * Time.deltaTime;
    }

    public void LaunchBall() {
        // The ball itself can veto a launch; nothing changes in that case.
        if(!mCurrentBall.GetComponent<ABall>().mIsLaunchable) {
            return;
        }

        LaunchingAudioSource.audio.volume = .2f;
        LaunchingAudioSource.audio.PlayOneShot(launchingSounds[Random.Range(0, launchingSounds.Count)]);

        mBallSpawned = true;
        mCurrentBall.rigidbody.isKinematic = false;
        mCurrentBall.transform.parent = null;

        ABall lBall = mCurrentBall.GetComponent<ABall>();

        Vector3 lVector = Vector3.forward;
        // Tilts forward upward by the launch angle, then it is turned into camera space.
        lVector = Quaternion.AngleAxis(-Angle.Current, Vector3.right) * lVector;
        
        lBall.EffectEnable = EnableBallEffect;
        // Force is 500 times ForceMultiplier percent: at 100, the ball is launched with 500.
        lBall.Spawned(this, AttachedCamera.transform.TransformDirection(lVector) * mLaunchForce * (ForceMultiplier.Current*.01f));
    }

    public void RecallBall() {
        mBallSpawned = false;
        mCurrentBall.rigidbody.isKinematic = true;

        ABall lBall = mCurrentBall.GetComponent<ABall>();
        lBall.Unspawned();
    }

    public void Respawn() {
        mVelocity = Vector3.zero;
        mInertia = Vector3.zero;
        // Ends a flight in progress, so it does not pull the player back onto its path.
        IsExternVelocityAffected = false;
        
        // Parents to the spawn point's parent to copy its local position, then detaches, so it
        // lands at the spawn point's world position.
        transform.parent = SpawnClosest.transform.parent;
        transform.localPosition = SpawnClosest.transform.localPosition;
        transform.parent = null;

        // sound
        FlyingSource.clip = DeathClip;
        FlyingSource.volume = 1f;
        FlyingSource.Play();
    }
    
    void ApplyBallEffect() {
        ABall ball = mCurrentBall.GetComponent<ABall>();
        ball.ApplyEffect();
    }

    public void ResetBall() {
        ABall ball = mCurrentBall.GetComponent<ABall>();
        ball.ResetBall();
    }

    void OnTriggerEnter(Collider other) {
        // Layer 8 marks moving platform triggers; parenting makes the player ride along.
        if(other.gameObject.layer == 8) {
            Debug.Log("Entering moving palteforme");
            transform.parent =      other.transform;
        }
    }

    void OnTriggerExit(Collider other) {
        if(other.gameObject.layer == 8) {
            transform.parent =      null;
        }
    }

    void OnLevelWasLoaded(int level) {
        LoadPref();

        // Level indices are offset by 4 in the saved progress; it is saved only when a new maximum
        // is reached.
        if(level - 4 > mMaxLevel) {
            mMaxLevel = level - 4;
            SavePref();
        }
    }

    public void LoadPref() {
        MouseSensivity =        PlayerPrefs.GetFloat("mousesensitivity", MouseSensivity);
        InverseAxis =           PlayerPrefs.GetInt("inverseY", InverseAxis ? 1 : 0) == 1;
        // Defaults to 4 when no progress has been saved.
        mMaxLevel =             PlayerPrefs.GetInt("maxLevel", 4);
        if(CrossHair != null) {
            CrossHair.active =  PlayerPrefs.GetInt("crosshair", CrossHair.active ? 1 : 0) == 1;
        }
        QualitySettings.SetQualityLevel(PlayerPrefs.GetInt("quality", QualitySettings.GetQualityLevel()), true);
    }

    /// <summary>
    /// Writes every option and flushes to disk at once.
    /// </summary>
    public void SavePref() {
        PlayerPrefs.SetFloat("mousesensitivity", MouseSensivity);
        PlayerPrefs.SetInt("inverseY", InverseAxis ? 1 : 0);
        PlayerPrefs.SetInt("quality", QualitySettings.GetQualityLevel());
        PlayerPrefs.SetInt("maxLevel", mMaxLevel);
        if(CrossHair != null) {
            PlayerPrefs.SetInt("crosshair", CrossHair.active ? 1 : 0);
        }
        PlayerPrefs.Save();
    }
}
