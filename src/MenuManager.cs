/*
 * Runs the in-session VR menu. Any unified VR input or Escape opens it in front of the camera with
 * a DOTween alpha fade, and Escape closes it. The fade-complete callbacks then update the open
 * flag, the gaze pointer and the controllers, and isMenuTransitioning keeps Update from reacting
 * to input while a fade runs. The menu also drives spiral realignment: StartRealign dims the menu
 * and locks the spiral to the head, and input after a one-second grace period calls FinishRealign,
 * which realigns the spiral and restores the menu. Start ends in the closed state, unless a
 * GeneralManager override disables the menu altogether.
 */
using DG.Tweening;
using UnityEngine;

public class MenuManager : MonoBehaviour
{
	public bool ShouldDrawReticle;
	public Staredown GazerObject;

	private bool isMenuOpen;
	public GameObject MenuGameObject;

	[SerializeField] private GameObject GazerPrefab;

	[SerializeField] private VrUGuiToggle LockSpiralToHeadToggle;
	[SerializeField] private VrUGuiButton RealignButton;
	[SerializeField] private GameObject TapToSetText;
	[SerializeField] private ParticleSystem SpecialHookEffect;

	public float FadeTimeSeconds = 0.5f;
	private CanvasGroup menuFadingCanvasGroup;
	private bool isMenuTransitioning;
	private bool isRealigning;
	private float realignSafetyTime = 1;

	private TorradorVrManager vrManager;

	private float realignSafetyTimer;
	private Vector3 positionOffset;


	// Use this for initialization
	void Start()
	{
		DOTween.Init();

		// The menu's startup offset from the camera; RepositionInFront reapplies it in camera
		// space each time the menu opens.
		positionOffset = transform.position - Camera.main.transform.position;

		GeneralManager generalManager = FindObjectOfType<GeneralManager>();
		QuitSessionOnEscape quitSessionOnEscape = FindObjectOfType<QuitSessionOnEscape>();
		// With the no-menu override the whole menu object is deactivated and QuitSessionOnEscape
		// is told to check input itself; otherwise its check is turned off and Escape is handled
		// here.
		if (generalManager != null && generalManager.overrideIsSet && generalManager.overrideNoMenu)
		{
			gameObject.SetActive(false);
			quitSessionOnEscape.checkInput = true;
			return;
		}

		quitSessionOnEscape.checkInput = false;
		if (GazerObject == null)
		{
			GazerObject = FindObjectOfType<Staredown>();
		}

		if (GazerObject != null)
		{
			GazerObject.SetActive(false);
		}

		if (GetComponent<CardboardMagnetSensor>() != null)
		{
			CardboardMagnetSensor.OnCardboardTrigger += OnCardBoardTrigger;
		}

		int defaultPlayerPrefValue = 0;
		// A stored value above zero means locked to the head; a missing preference reads as 0,
		// which is unlocked.
		int lockSpiralToHead = PlayerPrefs.GetInt(SettingsUiManager.lockSpiralToHeadPrefString, defaultPlayerPrefValue);
		LockSpiralToHeadToggle.IsOn = lockSpiralToHead > 0;

		TorradorVrManager vrManager = FindObjectOfType<TorradorVrManager>();
		// On Daydream the toggle's parent object is hidden, which takes the lock toggle with it.
		if (vrManager && vrManager.CurrentVrPlatform == TorradorVrManager.VrPlatform.DAYDREAM)
		{
			(LockSpiralToHeadToggle.transform.parent).gameObject.SetActive(false);
		}

		if (!SpecialHookEffect)
		{
			SpecialHookEffect = GameObject.FindGameObjectWithTag("Spiral-Lock-Hook")
				.GetComponent<ParticleSystem>();
		}

		//disable menu
		OnMenuClosed();
	}

	void OnEnable()
	{
		if (GazerObject != null)
		{
			GazerObject.SetActive(false);
		}

		// Looked up again on every enable; GetInputUp treats a missing manager as no input, and
		// the controller calls are skipped.
		vrManager = FindObjectOfType<TorradorVrManager>();
	}

	void OnDestroy()
	{
		CardboardMagnetSensor.OnCardboardTrigger -= OnCardBoardTrigger;
	}

	void OnCardBoardTrigger()
	{
		if (!isMenuOpen)
		{
			OpenMenu();
		}
	}

	void Update()
	{
		if (isRealigning)
		{
			// Counted before the transition check, so the realign grace period keeps running
			// during a fade.
			realignSafetyTimer -= Time.deltaTime;
		}

		if (isMenuTransitioning)
		{
			return;
		}

		if (GetInputUp() || Input.GetKeyUp(KeyCode.Escape))
		{
			if (!isMenuOpen)
			{
				OpenMenu();
			}
			else if (isRealigning && realignSafetyTimer < 0)
			{
				// While realigning, the menu is still open, so this branch takes the confirming
				// input; input within realignSafetyTime (1 s) of StartRealign falls through to the
				// Escape check instead.
				FinishRealign();
				return;
			}
			else if (Input.GetKeyUp(KeyCode.Escape))
			{
				CloseMenu();
			}
		}
	}

	private bool GetInputUp()
	{
		if (!vrManager)
		{
			return false;
		}

		return vrManager.GetInput(TorradorVrManager.UnifiedInput.ANY);
	}

	private void OpenMenu()
	{
		isMenuTransitioning = true;

		RepositionInFront();

		CanvasGroup canvasGroup = getCanvasGroupForFading();
		DOTween.To(() => { return canvasGroup.alpha; }, alpha => { canvasGroup.alpha = alpha; }, 1f, FadeTimeSeconds)
			.OnComplete(OnMenuOpened);

		// The fade starts from whatever alpha the canvas group holds, which CloseMenu leaves at 0.
		MenuGameObject.SetActive(true);
	}

	/// <summary>
	/// Parenting to the camera, zeroing the local rotation and applying the saved offset puts the
	/// menu at its startup pose relative to the camera; unparenting then leaves it fixed in the
	/// world rather than following the head.
	/// </summary>
	private void RepositionInFront()
	{
		transform.parent = Camera.main.transform;
		transform.localEulerAngles = Vector3.zero;
		transform.localPosition = positionOffset;
		transform.parent = null;
	}

	private void OnMenuOpened()
	{
		isMenuTransitioning = false;
		getCanvasGroupForFading().blocksRaycasts = true;

		if (GazerObject != null)
		{
			GazerObject.SetActive(true);
		}

		isMenuOpen = true;

		if (vrManager) vrManager.ShowControllers(true);
	}

	public void CloseMenu()
	{
		isMenuTransitioning = true;
		CanvasGroup canvasGroup = getCanvasGroupForFading();
		// Raycasts are cut at the start of the fade, so the menu cannot be clicked while it fades
		// out.
		canvasGroup.blocksRaycasts = false;
		DOTween.To(() => { return canvasGroup.alpha; }, alpha => { canvasGroup.alpha = alpha; }, .0f, FadeTimeSeconds)
			.OnComplete(OnMenuClosed);

		if (GazerObject != null)
		{
			GazerObject.SetActive(false);
		}

		if (vrManager) vrManager.ShowControllers(false);
	}

	private void OnMenuClosed()
	{
		isMenuTransitioning = false;
		if (GazerObject != null)
		{
			GazerObject.SetActive(false);
		}

		MenuGameObject.SetActive(false);
		isMenuOpen = false;
	}

	/// <summary>
	/// Cached on first use: the first CanvasGroup found under MenuGameObject.
	/// </summary>
	private CanvasGroup getCanvasGroupForFading()
	{
		if (menuFadingCanvasGroup == null)
		{
			menuFadingCanvasGroup = MenuGameObject.GetComponentInChildren<CanvasGroup>();
		}

		return menuFadingCanvasGroup;
	}

	/// <summary>
	/// When the toggle is on the spiral stays locked to the head; when it is off the spiral is
	/// realigned once and RealignButton is shown, so the button is visible only while unlocked.
	/// </summary>
	public void UpdateLock()
	{
		FxPositionManager fxPositionManager = FindObjectOfType<FxPositionManager>();
		if (LockSpiralToHeadToggle.IsOn)
		{
			fxPositionManager.LockSpiralToHead();
		}
		else
		{
			fxPositionManager.RealignSpiralToHead();
		}


		RealignButton.gameObject.SetActive(!LockSpiralToHeadToggle.IsOn);
	}

	/// <summary>
	/// Dims the menu to 25% alpha and disables its raycasts, so only the confirming input handled
	/// in Update ends the realign; until then the spiral follows the head and the hook effect
	/// plays.
	/// </summary>
	public void StartRealign()
	{
		CanvasGroup canvasGroup = getCanvasGroupForFading();
		canvasGroup.blocksRaycasts = false;
		canvasGroup.alpha = 0.25f;
		TapToSetText.SetActive(true);
		isRealigning = true;
		realignSafetyTimer = realignSafetyTime;
		FindObjectOfType<FxPositionManager>().LockSpiralToHead();
		SpecialHookEffect.Play();
	}

	void FinishRealign()
	{
		Debug.Log("FinishRealign...");
		CanvasGroup canvasGroup = getCanvasGroupForFading();
		canvasGroup.blocksRaycasts = true;
		canvasGroup.alpha = 1f;
		TapToSetText.SetActive(false);
		isRealigning = false;
		realignSafetyTimer = realignSafetyTime;
		FindObjectOfType<FxPositionManager>().RealignSpiralToHead();
		// StopEmitting lets particles already emitted live out their lifetime instead of clearing
		// them.
		SpecialHookEffect.Stop(true, ParticleSystemStopBehavior.StopEmitting);
	}

	public void OnClickQuit()
	{
		// The menu is dimmed and blocked before the exit request; if no QuitSessionOnEscape exists
		// it stays that way.
		CanvasGroup canvasGroup = getCanvasGroupForFading();
		canvasGroup.blocksRaycasts = false;
		canvasGroup.alpha = 0.25f;
		QuitSessionOnEscape quitSessionOnEscape = FindObjectOfType<QuitSessionOnEscape>();
		if (quitSessionOnEscape) quitSessionOnEscape.ExitSession();
	}

	public void OnClickNextSpiral()
	{
		FindObjectOfType<SpiralChanger>().NextSpiral();
	}

	public void OnClickPrevSpiral()
	{
		FindObjectOfType<SpiralChanger>().PreviousSpiral();
	}
}
