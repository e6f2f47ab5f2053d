/*
 * Tracks which main-menu screen is active and drives the scene Animator's MainMenuAnimationState,
 * 0 for the main page and 1 for the upgrade page. Other screens only change the tracked state.
 * Escape goes back from the upgrade page, quits from the main page and is ignored elsewhere. A
 * separate flag allows only one in-app panel to be open at a time.
 */
using UnityEngine;
using Assets.Scripts;

public class MenuSwithcer : MonoBehaviour, IMenuSwithcer
{
	public GameObject Scene;
	private bool _moveToUpgrade = false;
	private Animator _animator;
	private string MainMenuAnimationState = "MainMenuAnimationState";
	private static MenuSwithcer _menuSwithcer = null;
	private MainMenuState MainMenuState;
	private MainMenuState PreviousMainMenuState;
	public GameObject InApp;
	bool _isInAppOpened = false;

	void Awake()
	{
		MainMenuState = MainMenuState.MainPage;
	}
	// Use this for initialization
	void Start ()
	{
		// The animator is only assigned here, so OpenUpgradeMenu and OpenMainMenu throw if called
		// before Start.
		_animator = Scene.GetComponent<Animator>();
		_animator.SetInteger(MainMenuAnimationState, 0);
	}

	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (MainMenuState == MainMenuState.UpgradePage)
			{
				OpenMainMenu();
			}
			else if (MainMenuState == MainMenuState.MainPage)
			{
				Application.Quit();
			}
		}
	}

	public void OpenUpgradeMenu()
	{
		MainMenuState = MainMenuState.UpgradePage;
		_animator.SetInteger(MainMenuAnimationState, 1);
	}

	public void OpenMainMenu()
	{
		MainMenuState = MainMenuState.MainPage;
		_animator.SetInteger(MainMenuAnimationState, 0);
	}

	public static MenuSwithcer GetInstance()
	{
		// Cached after the first lookup; Unity's null check on a destroyed instance makes it
		// search again for the MainCamera-tagged object.
		if (_menuSwithcer == null)
		{
			_menuSwithcer = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<MenuSwithcer>();
		}
		return _menuSwithcer;
	}

	/// <summary>
	/// Changes state without animation, so Escape does nothing while the upgrade panel is active.
	/// </summary>
	public void SwitchStateToUpgradePanel()
	{
		MainMenuState = MainMenuState.UpgradePanel;
	}

	public bool CanSwitchStateToUpgradePanel()
	{
		return true;
	}

	public void SwitchStateToUpgradePage()
	{
		MainMenuState = MainMenuState.UpgradePage;
	}

	public bool CanOpenInApp()
	{
		return !_isInAppOpened;
	}

	/// <summary>
	/// InAppManager.ClosePanel calls CloseInApp, which clears this flag again.
	/// </summary>
	public void OpenInApp()
	{
		_isInAppOpened = true;
	}

	public void CloseInApp()
	{
		_isInAppOpened = false;
	}

	public bool CanOpenSettings()
	{
		return true;
	}

	public void OpenSettings()
	{
		MainMenuState = MainMenuState.SettingsMenu;
	}

	public void CloseSettings()
	{
		MainMenuState = MainMenuState.MainPage;
	}

	public void CloseHistory()
	{
		MainMenuState = MainMenuState.MainPage;
	}

	public void CloseEnemyInfo()
	{
		MainMenuState = MainMenuState.MainPage;
	}

	public bool CanStartBattle()
	{
		return true;
	}

	public bool CanOpenHistory()
	{
		return true;
	}

	public bool CanOpenMoreGames()
	{
		return true;
	}

	public bool CanOpenEnemyInfo()
	{
		return true;
	}

	public void OpenHistory()
	{
		MainMenuState = MainMenuState.History;
	}

	public void OpenMoreGames()
	{
		MainMenuState = MainMenuState.MoreGames;
	}

	public void OpenEnemyInfo()
	{
		MainMenuState = MainMenuState.EnemyInfo;
	}
}
