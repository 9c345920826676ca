/*
 * Drives the player character that runs between the screen edges. Each Update first moves it
 * sideways and runs its jump curve, then reads taps. Touching an edge flips the direction, raises
 * the speed, scores a point and asks ObsticleManager for new obstacles. An obstacle hit ends the
 * run in one of three ways: a free revive, a paid continue offered through ContinueScript, or a
 * head explosion with GameOverScene loading in the background, where activation waits for
 * AnimationFinished or GameOver. Skull and double-jump pickups are handled in the same trigger
 * callback, and interstitial events switch input off and back on.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using QUADETRA.QUADETRAObjectPooling;
using QUADETRA.QUADETRACockpit;
using QUADETRA.QUADETRAExtendedPlayerPrefs;
using QUADETRA.QUADETRAUtils;
using UnityEngine.SceneManagement;

public class SpikeMovementScript : MonoBehaviour {

    /// <summary>
    /// A free revive, taken from GameDataManager in Awake and used on the first hit.
    /// </summary>
    private bool secondLife = true;
    /// <summary>
    /// The paid continue can be offered at most once per run.
    /// </summary>
    private bool continueAvailable = true;
    /// <summary>
    /// Doubles skull pickups when the saved "CoinDoubler" value is non-zero.
    /// </summary>
    private bool coinDoubler = true;

    private Pool dirtPool;

    private bool inputEnabled = true;
    private bool paused;
    private bool gameStarted;
    /// <summary>
    /// Stays true from a tap until the landing band 40 units above ground, so a new jump can start
    /// just before touching down.
    /// </summary>
    private bool jumping;
    /// <summary>
    /// Stays true until the character drops below ground level; MovementManager runs vertical
    /// motion only while it is set.
    /// </summary>
    private bool jumpinNotEnded;
    private bool jumpingUp;
    /// <summary>
    /// Granted by a pickup, and spent on one mid-air tap or cleared at the next wall touch.
    /// </summary>
    private bool doubleJump;
    private bool gameOver;

    /// <summary>
    /// Limits scoring while dead to one point per death; Revive clears it.
    /// </summary>
    private bool recievedPoint;

    /// <summary>
    /// Lets a tap during game over trigger the explosion early; only EnableHeadExplode sets it.
    /// </summary>
    private bool canExplode;

    private bool backflip;

    private bool highScoreShown;

    private bool pauseAvailable;

    private bool tutorialActive;

    /// <summary>
    /// Prevents the background scene load from being started twice.
    /// </summary>
    private bool loadSceneActivated;

    [SerializeField]
    private AudioSource jumpSFX;

    [SerializeField]
    private AudioSource footstepsSFX;

    [SerializeField]
    private AudioSource hitSpikeSFX;

    [SerializeField]
    private AudioSource wallTouchSFX;

    [SerializeField]
    private AudioSource newHighScoreSFX;

    private AudioSource reviveSFX;
    private AudioSource gameOverSFX;


    private Text scoreLabel;

    private float scaler;

    private int animJump;
    private int animRun;
    private int animFlip;
    private int animBoom;
    private int animHighScore;
    private int animScoreFadeIn;
    private int animScoreFadeOut;

	/// <summary>
	/// Flipped at each edge touch. It chooses the facing rotation (0 for 1, 180 for -1), the sign
	/// of the movement vector, the mirroring of the dirt and the sideways push on the head.
	/// </summary>
	private int direction = 1;

    private ObsticleManager obsticleManager;

    private SkullCounterScript skullCounter;

    private Animator highScorePopUpAnimator;
    private Animator scoreLabelAnimator;
    private Animator tutAnimator;

    private float spikeYPosition;

    private float grassHeight;

    private float jumpStartPosition;

    private Vector3 winSize;

    /// <summary>
    /// The current jump and fall speeds grow together with spikesSpeed in IncreaseSpeed, in
    /// proportion to upSpeedFactor and downSpeedFactor.
    /// </summary>
    private float currentJumpUpSpeed = 200f;
    private float currentFallDownSpeed = 200f;
    private float upSpeedFactor;
    private float downSpeedFactor;

    private float spikesSpeed = 300f;
    public float speedGrowth = 10f;

    public float wallJumpBuffer = 50f;

    public float jumpUpSpeed = 200f;
    public float fallDownSpeed = 200f;
    public float minSpikesSpeed = 50f;
    public float maxSpikesSpeed = 300f;
    public float jumpHeight = 20f;

    public bool wallJumpEnabled = true;

    public int collectedSkullValue = 1;

    private int score;
    private int highScore;

    public GameObject dirt;

    public Sprite flipSprite;

    private AsyncOperation async;

    void Awake() {

        Application.targetFrameRate = 60;
        tutAnimator = GameObject.FindGameObjectWithTag("TutorialContainer").GetComponent<Animator>();
        gameOverSFX = GameObject.FindGameObjectWithTag("GameOverSFX").GetComponent<AudioSource>();
        highScorePopUpAnimator = GameObject.FindGameObjectWithTag("HighScorePopUp").GetComponent<Animator>();
        skullCounter = GameObject.FindGameObjectWithTag("SkullCounter").GetComponent<SkullCounterScript>();
        obsticleManager = GameObject.FindGameObjectWithTag("ObsticleManager").GetComponent<ObsticleManager>();

        winSize = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));

        animJump = Animator.StringToHash("Jump");
        animFlip = Animator.StringToHash("Flip");
        animRun = Animator.StringToHash("Run");
        animHighScore = Animator.StringToHash("HighScore");
        reviveSFX = GameObject.FindGameObjectWithTag("BackgroundHelper").GetComponent<AudioSource>();
        animBoom = Animator.StringToHash("Boom");
        animScoreFadeIn = Animator.StringToHash("FadeIn");
        animScoreFadeOut = Animator.StringToHash("FadeOut");

        spikeYPosition = jumpStartPosition = transform.position.y;

        // Example: on a 1080x1920 portrait screen the scaler is 16/9 × 9/16 = 1. On a wider aspect
        // ratio it grows, and all horizontal speeds grow with it.
        scaler = (16f / 9) * ((float)Screen.width / Screen.height);

        spikesSpeed *= scaler;
        speedGrowth *= scaler;
        maxSpikesSpeed *= scaler;
        minSpikesSpeed *= scaler;

        currentJumpUpSpeed = jumpUpSpeed;
        currentFallDownSpeed = fallDownSpeed;

        // The run starts at the scaled minimum speed.
        spikesSpeed = minSpikesSpeed;

        GameObject obj = GameObject.FindGameObjectWithTag("ScoreLabel");
        DontDestroyOnLoad(obj.transform.root);
        scoreLabel = obj.GetComponent<Text>();
        scoreLabelAnimator = obj.GetComponent<Animator>();

        // Example: with scaler 1 the factor is 200 / 50 = 4, so each +10 of speed adds 40 to the
        // jump speed. Because jumpUpSpeed is not scaled, the factor shrinks as the scaler grows.
        upSpeedFactor = jumpUpSpeed / minSpikesSpeed;
        downSpeedFactor = fallDownSpeed / minSpikesSpeed;

        dirtPool = new Pool(dirt, 2);
        
        // The ground line in world units, used for the start position in Start and for dirt
        // placement in MakeDirt.
        grassHeight = GameObject.FindGameObjectWithTag("Grass").GetComponent<RectTransform>().rect.height - winSize.y;

        highScore = ExtendedPlayerPrefs.GetInt("HighScore", 0);
        GameDataManager.Instance.highScoreReached = false;

        secondLife = GameDataManager.Instance.secodLifeAvailable;
        GetComponent<ReSkinAnimation>().LoadSkinSpriteSheet(GameDataManager.Instance.startSkinIndex);


        coinDoubler = ExtendedPlayerPrefs.GetInt("CoinDoubler", 0) == 0 ? false : true;

        // If an ad is already showing when the scene loads, input stays off until
        // InterstitialDismissed.
        if (AdsManager.Instance.AdIsShowing()) {
            inputEnabled = false;
        }
    }

    void Start() {

        // Places the character a quarter of its collider height plus 10 above the ground line, and
        // makes that height the ground level for jumps.
        transform.position = new Vector3(0, grassHeight + GetComponent<BoxCollider2D>().size.y / 4 + 10, 0);
        spikeYPosition = jumpStartPosition = transform.position.y;

        canExplode = false;

        // Until StartGame runs, gameStarted is false and MovementManager does nothing.
        Invoke("StartGame", 0.5f);

        if (GameDataManager.Instance.ShowTutorial()) {
            tutorialActive = true;
            tutAnimator.SetTrigger(animScoreFadeIn);
        }
    }


    void OnEnable() {
        ContinueScript.ContinueGameEvent += HeadReviveFromContinue;
        ContinueScript.ContinueRefusedEvent += HeadExplode;
        ContinueScript.NoSkullsForContinueEvent += ShowShop;
        AdsManagerEventHandler.InterstitialWillShowSimpleEvent += InterstitialWillShow;
        AdsManagerEventHandler.InterstitialDismissedSimpleEvent += InterstitialDismissed;
    }

    private void InterstitialDismissed() {
        inputEnabled = true;
    }

    /// <summary>
    /// Input is switched off only when the interstitial will really show; dismissal turns it back
    /// on.
    /// </summary>
    private void InterstitialWillShow(bool willShow) {
        if (willShow) {
            inputEnabled = false;
        }
    }

    void OnDisable() {
        ContinueScript.ContinueGameEvent -= HeadReviveFromContinue;
        ContinueScript.ContinueRefusedEvent -= HeadExplode;
        ContinueScript.NoSkullsForContinueEvent -= ShowShop;
        AdsManagerEventHandler.InterstitialWillShowSimpleEvent -= InterstitialWillShow;
        AdsManagerEventHandler.InterstitialDismissedSimpleEvent -= InterstitialDismissed;
    }

    void ShowShop() {
        skullCounter.OpenShopButtonClicked();
    }

    void Update() {

        // Movement keeps running while input is disabled.
        MovementManager();

        if (inputEnabled)
            InputManager();
    }



    private void IncreaseSpeed() {

        // Growth stops once the maximum is reached, and the last step can go over it. Example:
        // with a maximum of 300 and a speed of 295, the speed becomes 305 and then stays there.
        if (spikesSpeed < maxSpikesSpeed) {
            spikesSpeed += speedGrowth;
            currentJumpUpSpeed += speedGrowth * upSpeedFactor;
            currentFallDownSpeed += speedGrowth * downSpeedFactor;
        }
    }

    private void MovementManager() {
        if (gameStarted && !gameOver) {
            // Each edge is tested with a quarter of the collider width. The direction check makes
            // an edge fire once, because the flip below changes the direction.
            if (((transform.position.x - GetComponent<BoxCollider2D>().size.x / 4.0f <= -winSize.x) && direction == 1) ||
                ((transform.position.x + GetComponent<BoxCollider2D>().size.x / 4.0f >= winSize.x) && direction == -1)) {

                direction *= -1;

                float eulerAngle = 180;
                if (direction == 1) eulerAngle = 0;

                transform.rotation = Quaternion.Euler(new Vector3(0, eulerAngle, transform.rotation.eulerAngles.z));

                IncreaseSpeed();

                IncreaseScore(true);

                // An unused double jump is lost at every wall touch.
                doubleJump = false;

                obsticleManager.CreateObsticles(direction, spikesSpeed, score);
            }
            

            // Time.deltaTime × 10 means the speed values are in units per tenth of a second.
            transform.Translate(Vector3.left * spikesSpeed * direction * Time.deltaTime * 10);

            if (jumpinNotEnded) {

                if (jumpingUp) {

                    // The rise has three bands: double speed in the lower third, two-thirds speed
                    // in the middle third and one third at the top, so it slows near the peak.
                    // Example: with jumpHeight 20, the bands change at +6.67 and +13.33.
                    if (transform.position.y <= jumpStartPosition + (jumpHeight / 3)) {

                        transform.Translate(Vector3.up * (currentJumpUpSpeed * 2) * Time.deltaTime * 10);
                    }
                    else if (transform.position.y <= jumpStartPosition + (2 * jumpHeight / 3)) {

                        transform.Translate(Vector3.up * (2 * currentJumpUpSpeed / 3) * Time.deltaTime * 10);
                    }
                    else {

                        transform.Translate(Vector3.up * (currentJumpUpSpeed / 3) * Time.deltaTime * 10);
                    }

                    // Clamps the position to the peak and switches to falling.
                    if (transform.position.y >= jumpStartPosition + jumpHeight) {

                        transform.position = new Vector3(transform.position.x, jumpStartPosition + jumpHeight, transform.position.z);
                        jumpingUp = false;
                    }

                    // Goes from 0 at the start to 1 at the peak, so a backflip turns 0–180° on the
                    // way up and 180–360° on the way down.
                    float percentage = (transform.position.y - jumpStartPosition) / jumpHeight;

                    if (backflip) {
                        transform.rotation = Quaternion.Euler(new Vector3(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, (percentage * 180)));
                    }
                }
                else {

                    // The fall uses the same bands measured from the jump start, so it is slow
                    // near the peak and fast near the ground.
                    if (transform.position.y <= jumpStartPosition + (jumpHeight / 3)) {

                        transform.Translate(Vector3.down * (currentFallDownSpeed * 2) * Time.deltaTime * 10);
                    }
                    else if (transform.position.y <= jumpStartPosition + (2 * jumpHeight / 3)) {

                        transform.Translate(Vector3.down * (2 * currentFallDownSpeed / 3) * Time.deltaTime * 10);
                    }
                    else {

                        transform.Translate(Vector3.down * (currentFallDownSpeed / 3) * Time.deltaTime * 10);
                    }



                    float percentage = (transform.position.y - jumpStartPosition) / jumpHeight;

                    if (backflip) {
                        transform.rotation = Quaternion.Euler(new Vector3(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, 360 - (percentage * 180)));
                    }
                }

                // Landing band: 40 units above ground the rotation and jump animations are reset
                // and jumping clears, while the fall itself continues.
                if (transform.position.y <= spikeYPosition + 40 && jumping && !jumpingUp) {

                    transform.rotation = Quaternion.Euler(new Vector3(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, 0));

                    backflip = false;
                    jumping = false;
                    GetComponent<Animator>().SetBool(animJump, false);
                    GetComponent<Animator>().SetBool(animFlip, false);
                }

                // Below ground the position snaps to ground level, vertical motion ends and dirt
                // is spawned.
                if (transform.position.y < spikeYPosition) {

                    jumpinNotEnded = false;
                    transform.position = new Vector3(transform.position.x, spikeYPosition, transform.position.z);

                    MakeDirt();
                }
            }
        }
    }

    IEnumerator LoadScene() {
        // The scene loads in the background with activation held back. AnimationFinished or
        // GameOver releases it.
        async = SceneManager.LoadSceneAsync("GameOverScene");
        async.allowSceneActivation = false;
        yield return async;
    }

    public void AnimationFinished() {
        async.allowSceneActivation = true;
    }

    /// <summary>
    /// The stored high score is written only when beaten. The score is posted to the main
    /// leaderboard and the prefs are backed up before the scene switch is allowed.
    /// </summary>
    public void GameOver() {

        if (score > highScore) {
            ExtendedPlayerPrefs.SetInt("HighScore", score);
        }

        GameServices.Instance.PostScore(score, AndroidLeaderboards.Main);
        MyPrefsBackup.Backup();

        async.allowSceneActivation = true;
    }

    public void IncreaseScore(bool fromGame) {

        // Calls not from wall touches count only during game over, and recievedPoint limits them
        // to one per death. Example: a later call in the same death returns without scoring.
        if (!fromGame && !gameOver) {
            return;
        }

        if (gameOver) {
            if (recievedPoint) {
                return;
            }
            recievedPoint = true;
        }

        score++;

        if (score > 0) {

            wallTouchSFX.Play();

            scoreLabel.text = score.ToString();

            // The high-score flag is set whenever the stored best is passed. The popup needs an
            // earlier best and a living character, and highScoreShown allows it once per run.
            if (!highScoreShown && score > highScore) {
                GameDataManager.Instance.highScoreReached = true;
                if (highScore > 0 && !gameOver) {
                    highScoreShown = true;
                    highScorePopUpAnimator.SetTrigger(animHighScore);
                    newHighScoreSFX.Play();
                }
            }
        }
    }

    private void MakeDirt() {

        // The footstep sound toggles on each takeoff and landing: stopped if playing, started
        // otherwise.
        if (footstepsSFX.isPlaying) {
            footstepsSFX.Stop();
        }
        else {
            footstepsSFX.Play();
        }

        // Takes dirt from the pool, places it at the ground line and mirrors it with the
        // direction.
        GameObject obj = dirtPool.Object;
        obj.transform.position = new Vector3(transform.position.x, grassHeight - 10, 0);
        obj.transform.localScale = new Vector3(direction, 1, 1);
    }

    private void StartGame() {
        pauseAvailable = true;
        // Only the first call starts the footsteps and calls SetPause(true), the same call Revive
        // makes. The continue path passes false.
        if (!gameStarted) {
            
            if (!footstepsSFX.isPlaying) {
                footstepsSFX.Play();
            }

            obsticleManager.SetPause(true);
        }

        gameStarted = true;
        GetComponent<Animator>().SetTrigger(animRun);
    }

    private void InputManager() {

        // Taps are ignored while SetPauseSpike has paused the character.
        if (Input.GetMouseButtonDown(0) && !paused) {
            if (gameStarted && !gameOver) {

                if (tutorialActive) {
                    tutorialActive = false;
                    tutAnimator.SetTrigger(animScoreFadeOut);
                }

                if (!jumping) {

                    // The int overload returns 0–6, so a jump is a backflip with a chance of 1 in
                    // 7.
                    int randomFlap = Random.Range(0, 7);
                    
                    if (randomFlap == 0) {
                       backflip = true;
                    }

                    jumpSFX.Play();

                    if (backflip) {
                        GetComponent<Animator>().SetBool(animFlip, true);
                    }
                    else {
                        GetComponent<Animator>().SetBool(animJump, true);
                    }

                    jumping = true;
                    jumpinNotEnded = true;
                    jumpingUp = true;

                    // A ground jump always starts from ground level, even when the tap comes in
                    // the landing band.
                    jumpStartPosition = spikeYPosition;
                    MakeDirt();
                }
                else if (doubleJump) {

                    jumpSFX.Play();

                    // A double jump restarts the rise from the current height, so its peak is
                    // jumpHeight above the tap point.
                    jumpStartPosition = transform.position.y;
                    jumpingUp = true;
                    doubleJump = false;
                }
            }
            else if(gameOver && canExplode && IsInvoking("HeadExplode")) {
                // After EnableHeadExplode, a tap skips the rest of the delay on a pending
                // HeadExplode.
                CancelInvoke("HeadExplode");
                HeadExplode();
            }
        }
    }

    public void EnableHeadExplode(bool grass) {
        if (gameOver) {
            canExplode = true;
        }
    }


    /// <summary>
    /// Reached from ContinueRefusedEvent, the 2-second Invoke, a tap, or HeadExplodeNow. The guard
    /// keeps the scene load to a single start.
    /// </summary>
    private void HeadExplode() {

        if (!loadSceneActivated) {
            loadSceneActivated = true;
            StartCoroutine(LoadScene());
        }

        transform.FindChild("Head").GetComponent<HeadScript>().ExplodeHead(animBoom);

        gameOverSFX.Play();
    }

    /// <summary>
    /// Sets the score label's FadeOut trigger before the shared revive effects.
    /// </summary>
    private void HeadReviveFromContinue() {

        scoreLabelAnimator.SetTrigger(animScoreFadeOut);

        HeadRevive();
    }

    /// <summary>
    /// Plays the revive sound, sets the body's "UnBoom" trigger and calls ReturnToSender on the
    /// head. It does not clear gameOver; Revive does that.
    /// </summary>
    private void HeadRevive() {
        reviveSFX.Play();
        transform.FindChild("Body").GetComponent<Animator>().SetTrigger("UnBoom");
        transform.FindChild("Head").GetComponent<HeadScript>().ReturnToSender();
    }

    public void HeadExplodeNow() {
        if (gameOver && IsInvoking("HeadExplode")) {
            CancelInvoke("HeadExplode");
            HeadExplode();
        }
    }

    /// <summary>
    /// Resets the game-over state and turns the root Animator back on after a hit switched it off,
    /// then calls SetPause(true) on the obstacle manager.
    /// </summary>
    public void Revive() {

        if (!footstepsSFX.isPlaying && !jumpinNotEnded) {
            footstepsSFX.Play();
        }

        recievedPoint = false;

        GetComponent<Animator>().enabled = true;
        gameOver = false;
        pauseAvailable = true;

        obsticleManager.SetPause(true);
        canExplode = false;
    }

    void OnTriggerEnter2D(Collider2D coll) {
        if (coll.gameObject.tag == "Obsticle" || coll.gameObject.tag == "ObsticleSpikeBall") {

            // Hits count only while alive, so the run ends once per death.
            if (!gameOver) {

                // First hit with the free life: obstacles are cleared and the head returns after 1
                // second. gameOver stays true until Revive is called.
                if (secondLife) {
                    secondLife = false;
                    gameOver = true;
                    obsticleManager.ClearObsticles();
                    Invoke("HeadRevive", 1.0f);

                }
                else if (!secondLife && continueAvailable && score >= 7) {

                    // The paid continue is offered once per run at a score of 7 or more. Obstacles
                    // get SetPause(false) and are cleared, app-pause handling is turned off, and
                    // ContinueScript receives the score.
                    gameOver = true;
                    continueAvailable = false;
                    pauseAvailable = false;

                    obsticleManager.SetPause(false);
                    obsticleManager.ClearObsticles();

                    GameObject.FindGameObjectWithTag("ReviveContainer").GetComponent<ContinueScript>().ActivateContinue(score);

                    scoreLabelAnimator.SetTrigger(animScoreFadeIn);
                }
                else {

                    // Final death: the head explodes in 2 seconds unless a tap or HeadExplodeNow
                    // calls it sooner. The scene load starts now so it can be ready.
                    gameOver = true;

                    Invoke("HeadExplode", 2.0f);
                    

                    transform.FindChild("Head").GetComponent<HeadScript>().EnableHeadTrigger();

                    scoreLabelAnimator.SetTrigger(animScoreFadeIn);

                    if (!loadSceneActivated) {
                        loadSceneActivated = true;
                        StartCoroutine(LoadScene());
                    }
                }

                // All three paths share the hit sound and the body's Boom animation.
                if (footstepsSFX.isPlaying) {
                    footstepsSFX.Stop();
                }

                hitSpikeSFX.Play();


                transform.FindChild("Body").GetComponent<Animator>().enabled = true;
                transform.FindChild("Body").GetComponent<Animator>().SetTrigger(animBoom);
                // The root Animator is switched off while the body's Animator plays; Revive turns
                // the root back on.
                GetComponent<Animator>().enabled = false;
                transform.FindChild("Head").GetComponent<Rigidbody2D>().AddForce(new Vector2(750 * direction, 2500), ForceMode2D.Impulse);
            }
        }
        else if (coll.gameObject.tag == "CollectibleDJ") {
            // Grants one mid-air jump and returns the pickup to the obstacle manager.
            doubleJump = true;
            coll.GetComponent<DJCollectibleScript>().KillCollectible();
            obsticleManager.RemoveCollectibleDJ(coll.gameObject);
        }
        else if (coll.gameObject.tag == "CollectibleSkull") {
            // Example: a value of 1 with the doubler gives 2 skulls. CollectSkulls does not flush
            // here.
            skullCounter.CollectSkulls(collectedSkullValue * (coinDoubler ? 2 : 1));
            coll.GetComponent<SkullCollectibleScript>().KillCollectible();
            obsticleManager.RemoveCollectibleSkull(coll.gameObject);
        }
    }

    public void SetPauseSpike(bool pause) {
        paused = pause;
    }

    private void OnApplicationPause(bool pause) {
        // pauseAvailable is false while a continue offer is open, and StartGame and Revive set it
        // back to true.
        if (pause && pauseAvailable) {
            obsticleManager.Pause();
        }
    }
}
