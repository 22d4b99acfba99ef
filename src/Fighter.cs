/*
 * Animates and voices one fighter. Public action methods set Animator triggers or integer result
 * parameters, play sound effects, and move the object along z to change its layering.
 * SetSoundManager must be called before any sound-playing method runs. Awake draws a random id
 * used in log lines and precomputes the scale and vertical offset for the tooth objects that
 * HookHit may spawn.
 */
using UnityEngine;

public class Fighter : MonoBehaviour {
	/// <summary>
	/// Depth values written into transform.position.z by Defense, Attack and HookBlock; TOOTH_Z is
	/// given to spawned teeth.
	/// </summary>
	private const int DEFENSE_Z = -1;
	private const int ATTACK_Z = -2;
	private const int BLOCK_Z = -3;
    private const int TOOTH_Z = -4;

    /// <summary>
    /// Tooth width as a fraction of the fighter's rendered width; TOOTH_SPAN_Y is the fraction of
    /// half the fighter's height by which the tooth is offset vertically.
    /// </summary>
    private const float TOOTH_FIGHTER_RATIO = 0.4f;
    private const float TOOTH_SPAN_Y = 0.15f;


    private const string FAINT = "FaintTrigger";
    private const string WINNER = "WinnerTrigger";

    private const string RIGHT_PUNCH = "RightPunchTrigger";
    private const string LEFT_PUNCH = "LeftPunchTrigger";
    private const string HOOK_PUNCH = "HookPunchTrigger";

    private const string LEFT_ONGOING = "LeftOngoingTrigger";
    private const string RIGHT_ONGOING = "RightOngoingTrigger";

    /// <summary>
    /// Integer Animator parameter that resolves the left exchange; left punch and hook outcomes
    /// both write it.
    /// </summary>
    private const string LEFT_ONGOING_RESULT = "LeftOngoingResult";
    private const int LEFT_HIT = 1;
    private const int LEFT_DODGE = 2;
    private const int HOOK_BLOCK = 3;
    private const int HOOK_HIT = 4;

    private const string RIGHT_ONGOING_RESULT = "RightOngoingResult";
    private const int RIGHT_DODGE = 1;
    private const int RIGHT_HIT = 2;

    /// <summary>
    /// Written before each ongoing trigger to clear the previous exchange's result.
    /// </summary>
    private const int EMPTY_VALUE = 0;

	private SoundManager m_soundManager;
    public AudioClip m_punchClip;
    public AudioClip m_hookClip;
    public AudioClip m_punchHitClip;
    public AudioClip m_dodgeClip;
    public AudioClip m_blockClip;
    public AudioClip m_hookHitClip;
    public AudioClip m_faintHitClip;
    public AudioClip m_winnerHitClip;
    public AudioClip m_toothClip;
    public GameObject m_losingTooth;

    private int m_id;
	private Animator m_animator;
    private Vector3 m_toothScale;
    private float m_toothSpanY;

    void Awake() {
        // Random.Range excludes int.MaxValue; the id is not checked for uniqueness and, in this
        // class, appears only in logs and GetID.
        m_id = UnityEngine.Random.Range(0, int.MaxValue);
        m_animator = GetComponent<Animator>();
        // Computed once, so later scale changes to the fighter do not affect tooth size or offset.
        m_toothScale = ComputeToothScale();
        m_toothSpanY = ComputeToothSpanY();
	}

    public int GetID() {
        return m_id;
    }

    public void SetSoundManager(SoundManager soundManager) {
        m_soundManager = soundManager;
    }

    public void RightPunch() {
		Attack();
		Debug.Log("[" + m_id + "] RightPunch");
		m_animator.SetTrigger(RIGHT_PUNCH);
	}

	public void LeftPunch () {
		Attack();
		Debug.Log("[" + m_id + "] LeftPunch");
		m_animator.SetTrigger(LEFT_PUNCH);
	}

	public void HookPunch() {
		Attack();
		Debug.Log("[" + m_id + "] HookPunch");
		m_animator.SetTrigger(HOOK_PUNCH);
	}

	/// <summary>
	/// Opens a left exchange. The result is cleared before the trigger, and LeftHit, LeftDodge,
	/// HookHit or HookBlock later sets it.
	/// </summary>
	public void LeftOngoing() {
		Defense();
		m_animator.SetInteger(LEFT_ONGOING_RESULT, EMPTY_VALUE);
		Debug.Log("[" + m_id + "] LeftOngoing");
		m_animator.SetTrigger(LEFT_ONGOING);
	}

	public void RightOngoing() {
		Defense();
		m_animator.SetInteger(RIGHT_ONGOING_RESULT, EMPTY_VALUE);
		Debug.Log("[" + m_id + "] RightOngoing");
		m_animator.SetTrigger(RIGHT_ONGOING);
	}

	/// <summary>
	/// Outcome setters play their sounds and write the result parameter without firing a trigger.
	/// </summary>
	public void RightHit() {
        m_soundManager.PlayEfxClip(m_punchClip);
        m_soundManager.PlayEfxClip(m_punchHitClip);
        Debug.Log("[" + m_id + "] RightHit");
		m_animator.SetInteger(RIGHT_ONGOING_RESULT, RIGHT_HIT);
	}

	public void LeftHit() {
        m_soundManager.PlayEfxClip(m_punchClip);
        m_soundManager.PlayEfxClip(m_punchHitClip);
        Debug.Log("[" + m_id + "] LeftHit");
		m_animator.SetInteger(LEFT_ONGOING_RESULT, LEFT_HIT);
	}

	public void HookHit() {
        m_soundManager.PlayEfxClip(m_hookClip);
        m_soundManager.PlayEfxClip(m_hookHitClip);
        Debug.Log("[" + m_id + "] HookHit");
		m_animator.SetInteger(LEFT_ONGOING_RESULT, HOOK_HIT);
        // probabilidade de 50% de ejetar o dente
        int random = Random.Range(0,2);
        if(random == 0) {
            m_soundManager.PlayEfxClip(m_toothClip);
            Vector3 euler = this.transform.rotation.eulerAngles;
            euler = new Vector3(euler.x, euler.y, euler.z + 180);
            Quaternion rotation = Quaternion.Euler(euler);
            // euler.z already includes the +180. A fighter at rotation 0 gives 180, which puts the
            // tooth below the fighter; a fighter at 180 gives 360, which puts it above.
            Vector3 position = new Vector3(this.transform.position.x, this.transform.position.y + (euler.z > 179f && euler.z < 181f ? -m_toothSpanY : m_toothSpanY), TOOTH_Z);
            GameObject toothObj = (GameObject)Instantiate(m_losingTooth, position, rotation);
            toothObj.transform.localScale = m_toothScale;
        }
    }

	public void LeftDodge() {
        m_soundManager.PlayEfxClip(m_dodgeClip);
        Debug.Log("[" + m_id + "] LeftDodge");
		m_animator.SetInteger(LEFT_ONGOING_RESULT, LEFT_DODGE);
	}

	public void RightDodge () {
        m_soundManager.PlayEfxClip(m_dodgeClip);
        Debug.Log("[" + m_id + "] RightDodge");
		m_animator.SetInteger(RIGHT_ONGOING_RESULT, RIGHT_DODGE);
	}

	public void HookBlock () {
        m_soundManager.PlayEfxClip(m_hookClip);
        m_soundManager.PlayEfxClip(m_blockClip);
        this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, BLOCK_Z);
		Debug.Log("[" + m_id + "] HookBlock");
		m_animator.SetInteger(LEFT_ONGOING_RESULT, HOOK_BLOCK);
	}

	/// <summary>
	/// A defeated fighter takes the defense depth; a winner takes the attack depth.
	/// </summary>
	public void Defeat() {
        m_soundManager.PlayEfxClip(m_faintHitClip);
        Defense();
		Debug.Log("[" + m_id + "] Defeat");
		m_animator.SetTrigger(FAINT);
	}

	public void Winner() {
        m_soundManager.PlayEfxClip(m_winnerHitClip);
        Attack();
		Debug.Log("[" + m_id + "] Winner");
		m_animator.SetTrigger(WINNER);
	}

	private void Attack () {
		this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, ATTACK_Z);
	}

	private void Defense () {
		this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, DEFENSE_Z);
	}

    /// <summary>
    /// Example: fighter sprite width 2 at scale x 1.5 gives 3; a 1×0.5 tooth gives ratio 2 and a
    /// target of 1.2×0.6. Both factors are then 1.2, and the result is (2.4, 2.4, 0).
    /// </summary>
    private Vector3 ComputeToothScale() {
        Vector3 fighterSize = ScreenUtils.GetSizeFromSprite(this.gameObject);
        float fighterTotalWidth = this.transform.localScale.x * fighterSize.x;

        Vector3 toothSize = ScreenUtils.GetSizeFromSprite(this.m_losingTooth);
        float toothRatio = toothSize.x / toothSize.y;

        float toothTargetWidth = fighterTotalWidth * TOOTH_FIGHTER_RATIO;
        float toothTargetHeight = toothTargetWidth / toothRatio;

        float scaleFactorWidth = toothTargetWidth / toothSize.x;
        float scaleFactorHeight = toothTargetHeight / toothSize.y;

        return new Vector3(scaleFactorWidth * 2, scaleFactorHeight * 2, 0f);
    }

    /// <summary>
    /// Example: sprite height 4 at scale y 1 gives a half-height of 2, so the offset is 0.3.
    /// </summary>
    private float ComputeToothSpanY() {
        Vector3 fighterSize = ScreenUtils.GetSizeFromSprite(this.gameObject);
        float fighterHeight = this.transform.localScale.y * fighterSize.y / 2;
        return TOOTH_SPAN_Y * fighterHeight;
    }
}
