/*
 * Drives a setup screen where fighter A, fighter B and a ring are each picked by cycling left or
 * right through inspector arrays and confirmed with a select button. Awake resets GameState to
 * SETUP and derives three screen positions and one shared icon scale from the orthographic camera
 * bounds. It then restores indices from any earlier fight setup, draws the current icons and
 * hidden selection markers, and wires the buttons. Button handlers only change indices and
 * selected references. Update mirrors those references onto the markers each frame and, once all
 * three are set, stores the fight setup once and starts a coroutine that waits for sound effects
 * before loading the next scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;

public class FightSetupWizard : MonoBehaviour {
	/// <summary>
	/// StartGame loads NEXT_SCENE_FIRST_TIME instead of NEXT_SCENE when
	/// GameState.Instance.ShowHelp() returns true.
	/// </summary>
	private const string NEXT_SCENE = "Main";
    private const string NEXT_SCENE_FIRST_TIME = "HelpScene";

	private const int ELEMENT_POSITION_Z = 0;
    /// <summary>
    /// Fraction of camera height used to pull the fighter icon centers in from ±extents.y; with a
    /// view 10 units tall, A sits at y 3.5 and B at y -3.5.
    /// </summary>
    private const float MARGIN_HEIGH = 0.15f;
    /// <summary>
    /// Target icon width as a fraction of camera width, before Awake doubles the resulting scale.
    /// </summary>
    private const float ICON_WIDTH = 0.485f;

	public Sprite m_selectedIcon;
	public FighterDescriptor[] m_fighters;
	public RingDescriptor[] m_rings;
	public Button m_leftButtonA;
	public Button m_rightButtonA;
    public Button m_leftButtonRing;
    public Button m_rightButtonRing;
	public Button m_leftButtonB;
	public Button m_rightButtonB;
	public Button m_selectFighterButtonA;
	public Button m_selectFighterButtonB;
    public Button m_selectRingButton;
	public SoundManager m_soundManager;
    public AudioClip m_selectionClip;
    public AudioClip m_musicClip;

    private Camera m_camera;
	private GameObject m_currentFighterIconA;
	private GameObject m_currentFighterIconB;
	private GameObject m_currentRingIcon;
	/// <summary>
	/// Non-null means the player confirmed the entry at the current index; every left or right
	/// press clears the matching field.
	/// </summary>
	private GameObject m_selectedFighterA = null;
	private GameObject m_selectedFighterB = null;
	private GameObject m_selectedRing = null;
	private Vector2 m_fighterACenter;
	private Vector2 m_fighterBCenter;
	private Vector2 m_ringCenter;
	private Vector2 m_iconScale;
	/// <summary>
	/// Positions in m_fighters and m_rings; the left and right handlers wrap them at both ends.
	/// </summary>
	private int m_fighterAIndex = 0;
	private int m_fighterBIndex = 0;
	private int m_ringIndex = 0;
	/// <summary>
	/// Marker objects built in Awake, shown by Update only while the matching selection is set.
	/// </summary>
	private GameObject m_fighterASelectedIcon;
	private GameObject m_fighterBSelectedIcon;
	private GameObject m_ringSelectedIcon;
	/// <summary>
	/// Set when all three choices are made, so the setup is stored and StartGame started only once.
	/// </summary>
	private bool m_finished = false;

	/// <summary>
	/// Inspector entry pairing a fighter prefab with its carousel icon and the winner and loser
	/// icons passed into GameState.FightSetup.
	/// </summary>
	[System.Serializable]
	public class FighterDescriptor {
		public Sprite icon;
		public GameObject gameObject;
		public Sprite winnerIcon;
		public Sprite loserIcon;
	}

	/// <summary>
	/// Inspector entry pairing a ring prefab with its carousel icon.
	/// </summary>
	[System.Serializable]
	public class RingDescriptor {
		public Sprite icon;
		public GameObject gameObject;
	}

    void Awake() {
        // If GameState rejects the move to SETUP, the error is reported and all remaining setup is
        // skipped, including the button wiring.
        try {
            GameState.Instance.SetWinner(GameState.Winner.NONE);
            GameState.Instance.SetCurrentState(GameState.State.SETUP);
        } catch(GameState.WrongStateException ex) {
            ErrorUtils.ErrorOnLoad(ex.Message);
            return;
        }
        m_camera = GetComponent<Camera>();

        if(m_camera == null) {
            ErrorUtils.ErrorOnLoad("Can not get a reference of Camera");
        } else {
            Bounds cameraBounds = ScreenUtils.OrthographicBounds(m_camera);
            float fighterACenterY = cameraBounds.extents.y - (cameraBounds.size.y * MARGIN_HEIGH);
            m_fighterACenter = new Vector3(cameraBounds.center.x, fighterACenterY, ELEMENT_POSITION_Z);
            float fighterBCenterY = -cameraBounds.extents.y + (cameraBounds.size.y * MARGIN_HEIGH);
            m_fighterBCenter = new Vector3(cameraBounds.center.x, fighterBCenterY, ELEMENT_POSITION_Z);
            float ringCenterY = cameraBounds.center.y;
            m_ringCenter = new Vector3(cameraBounds.center.x, ringCenterY, ELEMENT_POSITION_Z);

            // The scale comes from the first fighter's icon only and is reused for every fighter,
            // ring and marker icon, so sprites of another size render at another width; an empty
            // m_fighters throws here.
            float fighterIconWidth = ICON_WIDTH * cameraBounds.size.x;
            Sprite fighterIconSprite = m_fighters[0].icon;
            Vector2 scale = ScreenUtils.GetScaleForSprite(fighterIconSprite, fighterIconWidth, fighterIconWidth);
            m_iconScale = scale*2;

            // get current setups
            GameState.FightSetup fightSetup = GameState.Instance.GetFightSetup();
            // Restores earlier choices by matching prefab references. The fighter loop has no
            // break, so a prefab listed twice resolves to its last entry, and unmatched slots keep
            // index 0.
            if(fightSetup != null) {
                for(int i = 0; i < m_fighters.Length; i++) {
                    if(fightSetup.fighterA == m_fighters[i].gameObject) {
                        m_fighterAIndex = i;
                    }
                    if(fightSetup.fighterB == m_fighters[i].gameObject) {
                        m_fighterBIndex = i;
                    }
                }
                for(int i = 0; i < m_rings.Length; i++) {
                    if(fightSetup.ring == m_rings[i].gameObject) {
                        m_ringIndex = i;
                        break;
                    }
                }
            }
            // With no earlier setup, A stays at index 0 and B starts at index 1 when at least two
            // fighters exist.
            if(fightSetup == null) {
                if(m_fighters.Length > 1) {
                    m_fighterBIndex = 1;
                }
            }

            // Initial icons appear without fade-in; CleanIcon ignores the null previous icons on
            // this first call.
            RefreshFighterA(false);
            RefreshFighterB(false);
            RefreshRing(false);

            // icone de selected
            Quaternion flipRotation = Quaternion.Euler(new Vector3(0f, 0f, 180f));

            m_fighterASelectedIcon = new GameObject("fighterASelectedIcon");
            m_fighterASelectedIcon.transform.position = m_fighterACenter;
            m_fighterASelectedIcon.transform.rotation = flipRotation;
            m_fighterASelectedIcon.transform.localScale = m_iconScale;
            SpriteRenderer renderer = m_fighterASelectedIcon.AddComponent<SpriteRenderer>();
            renderer.sprite = m_selectedIcon;

            m_fighterBSelectedIcon = new GameObject("fighterBSelectedIcon");
            m_fighterBSelectedIcon.transform.position = m_fighterBCenter;
            m_fighterBSelectedIcon.transform.rotation = Quaternion.identity;
            m_fighterBSelectedIcon.transform.localScale = m_iconScale;
            renderer = m_fighterBSelectedIcon.AddComponent<SpriteRenderer>();
            renderer.sprite = m_selectedIcon;

            m_ringSelectedIcon = new GameObject("ringSelectedIcon");
            m_ringSelectedIcon.transform.position = m_ringCenter;
            m_ringSelectedIcon.transform.rotation = Quaternion.identity;
            m_ringSelectedIcon.transform.localScale = m_iconScale;
            renderer = m_ringSelectedIcon.AddComponent<SpriteRenderer>();
            renderer.sprite = m_selectedIcon;

            // Markers start hidden; checkSelectedIcon shows them from Update.
            m_fighterASelectedIcon.SetActive(false);
            m_fighterBSelectedIcon.SetActive(false);
            m_ringSelectedIcon.SetActive(false);

            // selection events
            m_selectFighterButtonA.onClick.AddListener(() => ClickSelectButtonA());
            m_selectFighterButtonB.onClick.AddListener(() => ClickSelectButtonB());
            m_selectRingButton.onClick.AddListener(() => ClickSelectRingButton());

            // left and right events
            m_leftButtonA.onClick.AddListener(() => ClickLeftButtonA());
            m_rightButtonA.onClick.AddListener(() => ClickRightButtonA());
            m_leftButtonRing.onClick.AddListener(() => ClickLeftButtonRing());
            m_rightButtonRing.onClick.AddListener(() => ClickRightButtonRing());
            m_leftButtonB.onClick.AddListener(() => ClickLeftButtonB());
            m_rightButtonB.onClick.AddListener(() => ClickRightButtonB());
        }
    }

	void Start() {
        m_soundManager.PlayMusicClip(m_musicClip, true);
    }

	/// <summary>
	/// Acts as a toggle: pressing while a fighter is selected clears it silently; otherwise it
	/// records the prefab at the current index and plays the selection clip.
	/// </summary>
	private void ClickSelectButtonA() {
		if(m_selectedFighterA != null) {
			m_selectedFighterA = null;
			return;
		}
		m_selectedFighterA = m_fighters[m_fighterAIndex].gameObject;
        m_soundManager.PlayEfxClip(m_selectionClip);
    }

	private void ClickSelectButtonB () {
		if(m_selectedFighterB != null) {
			m_selectedFighterB = null;
			return;
		}
		m_selectedFighterB = m_fighters[m_fighterBIndex].gameObject;
        m_soundManager.PlayEfxClip(m_selectionClip);
    }

	/// <summary>
	/// Same toggle as the fighter buttons, for the ring.
	/// </summary>
	private void ClickSelectRingButton () {
		if(m_selectedRing != null) {
			m_selectedRing = null;
			return;
		}
		m_selectedRing = m_rings[m_ringIndex].gameObject;
        m_soundManager.PlayEfxClip(m_selectionClip);
    }

	/// <summary>
	/// Moving the carousel drops any confirmed choice for that slot; with 3 fighters, index 0 moves
	/// to 2.
	/// </summary>
	private void ClickLeftButtonA() {
		m_selectedFighterA = null;
		m_fighterAIndex -= 1;
		if(m_fighterAIndex < 0) {
			m_fighterAIndex = m_fighters.Length - 1;
		}
		RefreshFighterA(true);
	}

	/// <summary>
	/// Wraps forward: with 3 fighters, index 2 moves to 0.
	/// </summary>
	private void ClickRightButtonA () {
		m_selectedFighterA = null;
		m_fighterAIndex += 1;
		if(m_fighterAIndex >= m_fighters.Length) {
			m_fighterAIndex = 0;
		}
		RefreshFighterA(true);
	}

	/// <summary>
	/// Ring version of the left handler; index 0 wraps to the last ring.
	/// </summary>
	private void ClickLeftButtonRing() {
		m_selectedRing = null;
		m_ringIndex -= 1;
		if(m_ringIndex < 0) {
			m_ringIndex = m_rings.Length - 1;
		}
		RefreshRing(true);
	}

	/// <summary>
	/// Ring version of the right handler; the last ring wraps to index 0.
	/// </summary>
	private void ClickRightButtonRing() {
		m_selectedRing = null;
		m_ringIndex += 1;
		if(m_ringIndex >= m_rings.Length) {
			m_ringIndex = 0;
		}
		RefreshRing(true);
	}

	/// <summary>
	/// Same wrap-and-clear rule for fighter B.
	/// </summary>
	private void ClickLeftButtonB () {
		m_selectedFighterB = null;
		m_fighterBIndex -= 1;
		if(m_fighterBIndex < 0) {
			m_fighterBIndex = m_fighters.Length - 1;
		}
		RefreshFighterB(true);
	}

	private void ClickRightButtonB () {
		m_selectedFighterB = null;
		m_fighterBIndex += 1;
		if(m_fighterBIndex >= m_fighters.Length) {
			m_fighterBIndex = 0;
		}
		RefreshFighterB(true);		
	}

	void Update() {
		if(m_finished) {
			return;
		}
		checkSelectedIcon(m_fighterASelectedIcon, m_selectedFighterA);
		checkSelectedIcon(m_fighterBSelectedIcon, m_selectedFighterB);
		checkSelectedIcon(m_ringSelectedIcon, m_selectedRing);
		// The winner and loser icons come from the descriptors at the current indices. These match
		// the selected prefabs because any index change clears the selection.
		if(m_selectedFighterA != null && m_selectedFighterB != null && m_selectedRing != null) {
			m_finished = true;

            GameState.Instance.SetFightSetup(new GameState.FightSetup(m_selectedRing, m_selectedFighterA, m_fighters[m_fighterAIndex].winnerIcon, m_fighters[m_fighterAIndex].loserIcon,
                                                            m_selectedFighterB, m_fighters[m_fighterBIndex].winnerIcon, m_fighters[m_fighterBIndex].loserIcon));

            StartCoroutine(StartGame());
        }
	}

    /// <summary>
    /// Waits for playing sound effects, such as the selection clip, to finish before switching
    /// scenes.
    /// </summary>
    IEnumerator StartGame() {
        yield return m_soundManager.WaitFinishEfx();
        if(GameState.Instance.ShowHelp()) {
            SceneManager.LoadScene(NEXT_SCENE_FIRST_TIME);
        } else {
            SceneManager.LoadScene(NEXT_SCENE);
        }
    }

    /// <summary>
    /// Calls SetActive only when the marker's visibility has to change.
    /// </summary>
    private void checkSelectedIcon(GameObject selectedIcon, GameObject selectedObject) {
		bool shouldBe = selectedObject != null;
		bool currentState = selectedIcon.activeSelf;
		if(shouldBe && !currentState) {
			selectedIcon.SetActive(true);
		} else if(!shouldBe && currentState) {
			selectedIcon.SetActive(false);
		}
	}

    private IEnumerator DelayedDestroy(float waitForSeconds, GameObject gameObject) {
        yield return new WaitForSeconds(waitForSeconds);
        Destroy(gameObject);
    }

	/// <summary>
	/// Fades the old icon out and destroys it 0.5 s later; a null icon is ignored.
	/// </summary>
	private void CleanIcon(GameObject iconObject) {
		if(iconObject != null) {
            StartCoroutine(ScreenUtils.FadeOut(iconObject.GetComponent<SpriteRenderer>(), 0.05f));
            StartCoroutine(DelayedDestroy(0.5f, iconObject));
        }
	}

	/// <summary>
	/// Replaces the shown icon with one for the current index. The old icon fades out while the new
	/// one fades in, but only when fade is true.
	/// </summary>
	private void RefreshFighterA(bool fade) {
		CleanIcon(m_currentFighterIconA);
		m_currentFighterIconA = null;

		Quaternion flipRotation = Quaternion.Euler(new Vector3(0f, 0f, 180f));

		m_currentFighterIconA = new GameObject("FighterIconA");
		m_currentFighterIconA.transform.position = m_fighterACenter;
		m_currentFighterIconA.transform.rotation = flipRotation;
		m_currentFighterIconA.transform.localScale = m_iconScale;
		SpriteRenderer renderer = m_currentFighterIconA.AddComponent<SpriteRenderer>();
		renderer.sprite = m_fighters[m_fighterAIndex].icon;
        if(fade) {
            StartCoroutine(ScreenUtils.FadeIn(renderer, 0.05f));
        }
    }

	/// <summary>
	/// Same as RefreshFighterA, but for the bottom slot and without the 180 degree turn.
	/// </summary>
	private void RefreshFighterB(bool fade) {
		CleanIcon(m_currentFighterIconB);
		m_currentFighterIconB = null;
		m_currentFighterIconB = new GameObject("FighterIconB");
		m_currentFighterIconB.transform.position = m_fighterBCenter;
		m_currentFighterIconB.transform.rotation = Quaternion.identity;
		m_currentFighterIconB.transform.localScale = m_iconScale;
		SpriteRenderer renderer = m_currentFighterIconB.AddComponent<SpriteRenderer>();
		renderer.sprite = m_fighters[m_fighterBIndex].icon;
        if(fade) {
            StartCoroutine(ScreenUtils.FadeIn(renderer, 0.05f));
        }
    }

	/// <summary>
	/// Same replacement for the ring icon at the screen center.
	/// </summary>
	private void RefreshRing(bool fade) {
        CleanIcon(m_currentRingIcon);
		m_currentRingIcon = null;
		m_currentRingIcon = new GameObject("RingIcon");
		m_currentRingIcon.transform.position = m_ringCenter;
		m_currentRingIcon.transform.rotation = Quaternion.identity;
		m_currentRingIcon.transform.localScale = m_iconScale;
		SpriteRenderer renderer = m_currentRingIcon.AddComponent<SpriteRenderer>();
		renderer.sprite = m_rings[m_ringIndex].icon;
        if(fade) {
            StartCoroutine(ScreenUtils.FadeIn(renderer, 0.05f));
        }
    }
}
