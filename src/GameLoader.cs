/*
 * Builds the fight scene when the camera object wakes. It reads the fight setup from GameState,
 * lays out the ring, health bars, shots bars, fighters and touch controllers from the orthographic
 * camera bounds, and hands them to a new GameManager. A countdown coroutine starts early in Awake
 * and runs alongside the layout. It polls m_ready, which Awake sets only after every step
 * succeeds, and sets m_enabled when the countdown ends. Until then Update and FixedUpdate return
 * at once, so the controllers and the game manager get no ticks before the countdown is over.
 */
using System;
using System.Collections;
using UnityEngine;

public class GameLoader : MonoBehaviour
{

    private const float MUSIC_VOL = 0.5f;
    private const bool AUDIENCE_ENABLED = false;

    private const float RING_POSITION_Z = 10f;
    private const float MIN_RING_MARGIN_Y = 0.25f; // the minimum between the screen top and the ring, expressed as a percentage of half of screen height
    private const float RING_ASPECT_RATIO = 1f; // the ring is scaled as a square, its sides are equal

    private const float AUDIENCE_THRESHOLD_X = 0.7f; // the extra space on the horizontal that will be filled with the audience
    private const float RING_FIGHTER_HEIGH = 0.66666666f; // the percentage of heigh that the fighters must use
    /// <summary>
    /// Gap kept between each fighter and the end of the usable area on its side, as a fraction of
    /// the usable height.
    /// </summary>
    private const float FIGHTER_MARGIN_HEIGH = 0.04f;

    public SoundManager m_soundManager;
    public GameObject m_leftController;
    public GameObject m_rightController;
    public GameObject m_healthBar;
    public GameObject m_shotsBar;

    public GameObject m_preFight;

    public Sprite m_attackFx;
    public Sprite m_defenseFx;

    public AudioClip m_count3Clip;
    public AudioClip m_count2Clip;
    public AudioClip m_count1Clip;
    public AudioClip m_clashClip;
    public AudioClip m_fightMusicClip;

    private Camera m_camera;
    private GameManager m_gameManager;
    private FighterController m_controllerA;
    private FighterController m_controllerB;

    /// <summary>
    /// Set only by PerformPreFight after the countdown; gates Update and FixedUpdate.
    /// </summary>
    private bool m_enabled = false;
    /// <summary>
    /// Set at the end of Awake once every object is built; PerformPreFight waits on it before
    /// counting down.
    /// </summary>
    private bool m_ready = false;

    void Awake()
    {
        // Retrieving initial fight setup
        GameState.FightSetup fightSetup = null;
        try {
            // Resetting to NONE touches no ranking counter. SetCurrentState(GAME) throws unless
            // the current state allows the move and a setup is stored; when it throws,
            // GetFightSetup is skipped and fightSetup stays null.
            GameState.Instance.SetWinner(GameState.Winner.NONE);
            GameState.Instance.SetCurrentState(GameState.State.GAME);
            fightSetup = GameState.Instance.GetFightSetup();
        } catch (GameState.WrongStateException ex)
        {
            ErrorUtils.ErrorOnLoad(ex.Message);
        }
        // If ErrorOnLoad returns after a WrongStateException, fightSetup is still null here, so a
        // second error is reported.
        if (fightSetup == null)
        {
            ErrorUtils.ErrorOnLoad("There is no Fight Setup (fighters, ring)");
            return;
        }
        var fighterObjectA = fightSetup.fighterA;
        var fighterObjectB = fightSetup.fighterB;
        var ringObject = fightSetup.ring;

        // Getting camera reference
        m_camera = GetComponent<Camera>();
        if (m_camera == null)
        {
            ErrorUtils.ErrorOnLoad("Can not get a reference of Camera");
            return;
        }

        try
        {

            // Getting camera bounds and useful bounds
            var cameraBounds = ScreenUtils.OrthographicBounds(m_camera);

            // Ring sizing and positioning
            float minMarginY = MIN_RING_MARGIN_Y * cameraBounds.extents.y;
            // Everything below is sized from usableBounds, which uses the ring aspect ratio and
            // the minimum vertical margin. The strips between its top and bottom edges and the
            // camera edges hold the bars and the controllers.
            var usableBounds = ScreenUtils.UsableBounds(cameraBounds, RING_ASPECT_RATIO, minMarginY);


            // Creating pre-fight logic
            Vector3 preFightPos = new Vector3(cameraBounds.center.x, cameraBounds.center.y, -6); //place it before the ring
            // The countdown object is created and started before the rest of the layout. Its
            // coroutine holds at the m_ready loop, so this order cannot let the fight begin before
            // setup finishes.
            var preFightObject = (GameObject)Instantiate(m_preFight, preFightPos, Quaternion.identity);
            PreFight preFight = preFightObject.GetComponent<PreFight>();
            preFight.ScaleIfNeeded(cameraBounds);
            StartCoroutine(PerformPreFight(preFight));


            // Creating ring
            CreateRing(usableBounds, ringObject);


            float deltaX = Mathf.Abs(cameraBounds.extents.x - usableBounds.extents.x);


            // Health bars sizing and positioning
            var healthSize = ScreenUtils.GetSizeFromSprite(m_healthBar);
            // Health bars span the usable width and keep the sprite's aspect ratio. For a usable
            // width of 8 and a 4 by 1 sprite, the ratio is 4 and the height 2, both factors are 2
            // before doubling, and the local scale is 4 by 4.
            float healthRatio = healthSize.x / healthSize.y;
            float healthWSize = usableBounds.size.x;
            float healthHSize = healthWSize / healthRatio;
            float healthScaleX = healthWSize / healthSize.x;
            float healthScaleY = healthHSize / healthSize.y;
            Vector3 healthScale = new Vector3(healthScaleX * 2, healthScaleY * 2, 0f);

            // Bar A sits just above the usable area, turned 180 degrees toward the top player, and
            // bar B mirrors it below. The y values use usableBounds.extents.y measured from zero,
            // while x uses the camera center.
            Vector3 healthPosA = new Vector3(cameraBounds.center.x, usableBounds.extents.y + healthHSize / 2, -1);
            Quaternion healthRotA = Quaternion.Euler(new Vector3(0, 0, 180));
            var healthA = (GameObject)Instantiate(m_healthBar, healthPosA, healthRotA);
            healthA.transform.localScale = healthScale;

            Vector3 healthPosB = new Vector3(cameraBounds.center.x, -usableBounds.extents.y - healthHSize / 2, -1);
            var healthB = (GameObject)Instantiate(m_healthBar, healthPosB, Quaternion.identity);
            healthB.transform.localScale = healthScale;

            HealthBar healthBarA = healthA.GetComponent<HealthBar>();
            HealthBar healthBarB = healthB.GetComponent<HealthBar>();
            // Layout stops here if a prefab has no HealthBar. m_ready is then never set, so the
            // countdown keeps polling and input stays off.
            if (healthBarA == null || healthBarB == null)
            {
                ErrorUtils.ErrorOnLoad("Health bars are not valid.");
                return;
            }


            // Shots bars sizing and positioning
            var shotsSize = ScreenUtils.GetSizeFromSprite(m_shotsBar);
            float shotsRatio = shotsSize.x / shotsSize.y;
            // Shots bars take the height left between the health bar and the camera edge, and
            // their width follows the sprite ratio. With camera half height 5, usable half height
            // 3 and health height 1, each bar is 1 tall.
            float shotsHSize = cameraBounds.extents.y - usableBounds.extents.y - healthHSize;
            float shotsWSize = shotsRatio * shotsHSize;
            float shotsScaleX = shotsWSize / shotsSize.x;
            float shotsScaleY = shotsHSize / shotsSize.y;
            Vector3 shotsScale = new Vector3(shotsScaleX * 2, shotsScaleY * 2, 0f);

            // Stacked directly outside the health bar on each side, with side A reusing the 180
            // degree rotation.
            Vector3 shotsPosA = new Vector3(cameraBounds.center.x, usableBounds.extents.y + healthHSize + shotsHSize / 2, -1);
            var shotsA = (GameObject)Instantiate(m_shotsBar, shotsPosA, healthRotA);
            shotsA.transform.localScale = shotsScale;

            Vector3 shotsPosB = new Vector3(cameraBounds.center.x, -usableBounds.extents.y - healthHSize - shotsHSize / 2, -1);
            var shotsB = (GameObject)Instantiate(m_shotsBar, shotsPosB, Quaternion.identity);
            shotsB.transform.localScale = shotsScale;

            ShotsBar shotsBarA = shotsA.GetComponent<ShotsBar>();
            ShotsBar shotsBarB = shotsB.GetComponent<ShotsBar>();
            if (shotsBarA == null || shotsBarB == null)
            {
                ErrorUtils.ErrorOnLoad("Shots bars are not valid.");
                return;
            }


            // Fighters sizing and positioning
            var fighterMargin = FIGHTER_MARGIN_HEIGH * usableBounds.size.y;

            // Only fighter A's sprite is measured, and fighter B gets the same scale factors.
            var fighterSize = ScreenUtils.GetSizeFromSprite(fighterObjectA);
            float fighterRatio = fighterSize.x / fighterSize.y;
            // Example: a usable height of 6 gives a fighter height of 4 and a margin of 0.24.
            // Fighter A is then centered at 3 - 2 - 0.24 = 0.76 and fighter B at -0.76, each
            // inside its own end of the ring.
            float fighterHSize = usableBounds.size.y * RING_FIGHTER_HEIGH;
            float fighterWSize = fighterHSize * fighterRatio;
            float fighterScaleX = fighterWSize / fighterSize.x;
            float fighterScaleY = fighterHSize / fighterSize.y;
            Vector3 fighterScale = new Vector3(fighterScaleX * 2, fighterScaleY * 2, 0f);

            Vector3 fighterPosA = new Vector3(cameraBounds.center.x, usableBounds.extents.y - fighterHSize / 2 - fighterMargin, -1);

            var instanceObjectA = (GameObject)Instantiate(fighterObjectA, fighterPosA, healthRotA);
            instanceObjectA.transform.localScale = fighterScale;
            Vector3 fighterPosB = new Vector3(cameraBounds.center.x, -usableBounds.extents.y + fighterHSize / 2 + fighterMargin, -1);
            var instanceObjectB = (GameObject)Instantiate(fighterObjectB, fighterPosB, Quaternion.identity);
            instanceObjectB.transform.localScale = fighterScale;

            Fighter fighterA = instanceObjectA.GetComponent<Fighter>();
            Fighter fighterB = instanceObjectB.GetComponent<Fighter>();
            if (fighterA == null || fighterB == null)
            {
                ErrorUtils.ErrorOnLoad("Fighters are not valid.");
                return;
            }

            fighterA.SetSoundManager(m_soundManager);
            fighterB.SetSoundManager(m_soundManager);

            // Game manager
            m_gameManager = new GameManager(fighterA, fighterB, healthBarA, healthBarB, shotsBarA, shotsBarB, m_soundManager);

            // INPUT CONTROLERS //

            CreateControllers(cameraBounds, usableBounds, fighterA, fighterB, healthHSize);

            // Waiting to start fight
            m_ready = true;
        }
        catch (ArgumentException ex)
        {
            ErrorUtils.ErrorOnLoad(ex.Message);
            return;
        }
    }

    void Update()
    {
        if (!m_enabled)
            return;

        // The controllers are plain objects created with new, so their per-frame tick comes from
        // here.
        m_controllerA.Update();
        m_controllerB.Update();
    }

    void FixedUpdate()
    {
        if (!m_enabled)
            return;

        // Game rules advance on the physics step and time their windows with Time.time.
        m_gameManager.FixedUpdate();
    }

    /// <summary>
    /// Centers the ring in the given bounds at z 10, farther along z than the bars and fighters at
    /// -1 and the countdown at -6. It then stretches the ring to the bounds separately on each
    /// axis.
    /// </summary>
    private void CreateRing(Bounds gameBounds, GameObject ringObject)
    {
        var ringSprite = ScreenUtils.GetSizeFromSprite(ringObject);

        Vector3 ringPos = new Vector3(gameBounds.center.x, gameBounds.center.y, RING_POSITION_Z);
        var instance = (GameObject)Instantiate(ringObject, ringPos, Quaternion.identity);

        // Scaling to fit the Rectangle extent
        var ringScaleX = gameBounds.size.x / ringSprite.x;
        var ringScaleY = gameBounds.size.y / ringSprite.y;
        // The factor of 2 matches the doubling used for every scaled object in this loader.
        Vector3 scale = new Vector3(ringScaleX * 2, ringScaleY * 2, 1f);

        instance.transform.localScale = scale;
    }

    private void CreateAudience(Bounds cameraBound, float deltaX)
    {
    }

    /// <summary>
    /// Places four button sprites and builds one FighterController per side. Each side's touch zone
    /// spans the usable width and is half the camera height tall.
    /// </summary>
    private void CreateControllers(Bounds cameraBound, Bounds gameBounds, Fighter fighterA, Fighter fighterB, float healthHeigh)
    {
        float maxZoneHight = cameraBound.extents.y;
        Vector3 size = new Vector3(gameBounds.size.x, maxZoneHight, gameBounds.size.z);

        var rightControllerSprite = ScreenUtils.GetSizeFromSprite(m_rightController);

        // Same height as the shots bars, so the buttons share that strip. Width follows the right
        // controller sprite's ratio, and both button prefabs use this one scale.
        float controllerHSize = cameraBound.extents.y - gameBounds.extents.y - healthHeigh;
        float controllerWSize = controllerHSize * (rightControllerSprite.x / rightControllerSprite.y);
        float controllerScaleX = controllerWSize / rightControllerSprite.x;
        float controllerScaleY = controllerHSize / rightControllerSprite.y;
        Vector3 controllerScale = new Vector3(controllerScaleX * 2, controllerScaleY * 2, 0f);
        Quaternion controllerRot = Quaternion.Euler(new Vector3(0, 0, 180));

        // Left controller
        Vector3 leftControllerPosA = new Vector3(gameBounds.center.x + gameBounds.extents.x / 2, healthHeigh + gameBounds.extents.y + controllerHSize / 2);
        var leftControllerA = (GameObject)Instantiate(m_leftController, leftControllerPosA, controllerRot);
        leftControllerA.transform.localScale = controllerScale;

        // Right controller
        Vector3 rightControllerPosA = new Vector3(gameBounds.center.x - gameBounds.extents.x / 2, healthHeigh + gameBounds.extents.y + controllerHSize / 2);
        var rightControllerA = (GameObject)Instantiate(m_rightController, rightControllerPosA, controllerRot);
        rightControllerA.transform.localScale = controllerScale;

        // Zone A is centered half a controller height above the usable top edge.
        Vector3 centerControllerPositionA = new Vector3(gameBounds.center.x, gameBounds.extents.y + controllerHSize / 2);
        var boundsA = new Bounds(centerControllerPositionA, size);
        m_controllerA = new FighterController(boundsA, true, m_gameManager, fighterA.GetID(), m_attackFx, m_defenseFx, leftControllerPosA, rightControllerPosA, controllerScale, controllerRot);


        // Side B mirrors side A below the usable area, without rotation.
        Vector3 leftControllerPosB = new Vector3(gameBounds.center.x - gameBounds.extents.x / 2, -healthHeigh - gameBounds.extents.y - controllerHSize / 2);
        var leftControllerB = (GameObject)Instantiate(m_leftController, leftControllerPosB, Quaternion.identity);
        leftControllerB.transform.localScale = controllerScale;

        // Right controller
        Vector3 rightControllerPosB = new Vector3(gameBounds.center.x + gameBounds.extents.x / 2, -healthHeigh - gameBounds.extents.y - controllerHSize / 2);
        var rightControllerB = (GameObject)Instantiate(m_rightController, rightControllerPosB, Quaternion.identity);
        rightControllerB.transform.localScale = controllerScale;

        Vector3 centerControllerPositionB = new Vector3(gameBounds.center.x, -gameBounds.extents.y - controllerHSize / 2);
        var boundsB = new Bounds(centerControllerPositionB, size);
        m_controllerB = new FighterController(boundsB, false, m_gameManager, fighterB.GetID(), m_attackFx, m_defenseFx, leftControllerPosB, rightControllerPosB, controllerScale, Quaternion.identity);
    }

    /// <summary>
    /// Timeline: a 1 s pause, a 2.25 s prompt, a wait for m_ready, three one-second counts with
    /// sounds, then the clash and one final second before the countdown object goes. If setup is
    /// already done, the fight starts about 7.25 s after the coroutine begins.
    /// </summary>
    private IEnumerator PerformPreFight(PreFight preFight)
    {

        yield return new WaitForSeconds(1f);
        preFight.SetText("Are you ready to fight?", 130);
        yield return new WaitForSeconds(2.25f);

        // Polls four times a second. If Awake stopped early, this loop never ends and the fight
        // never starts.
        while (!m_ready)
        {
            yield return new WaitForSeconds(0.25f);
        }

        m_soundManager.PlayEfxClip(m_count3Clip);
        preFight.SetText("3", 300);
        yield return new WaitForSeconds(1f);
        m_soundManager.PlayEfxClip(m_count2Clip);
        preFight.SetText("2", 300);
        yield return new WaitForSeconds(1f);
        m_soundManager.PlayEfxClip(m_count1Clip);
        preFight.SetText("1", 300);
        yield return new WaitForSeconds(1f);

        m_soundManager.PlayEfxClip(m_clashClip);
        preFight.SetText(string.Empty, 1);
        preFight.Finish();
        yield return new WaitForSeconds(1f);
        // Destroy takes effect at the end of the frame, so deactivating first hides the object at
        // once.
        preFight.gameObject.SetActive(false);

        Destroy(preFight.gameObject);

        // Input and game ticks start only now, after the countdown object is gone.
        m_enabled = true;

        m_soundManager.SetMusicVolume(MUSIC_VOL);
        m_soundManager.PlayMusicClip(m_fightMusicClip, true);
    }
}
