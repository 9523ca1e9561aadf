/*
 * Runs the level win screen. Start pools bone pieces, and _InitWinPanel works out the skull count,
 * medal and sound from the LevelController result, logs analytics and picks the border. A chain of
 * Invoke calls then shows the skulls one at a time (_StartSculls, _ShowSecondScull,
 * _ShowThirdScull, _ShowMedal), each with a panel shake and a burst of pooled pieces. On
 * eliminator levels each step also moves collected bombs onto the shown total. A tap or click
 * after the skip delay cancels pending steps and shows the end state at once, and each button acts
 * once, then destroys this component, whose OnDestroy saves.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;

public class WinPanelController : PanelBase {

	/// <summary>
	/// Delays in seconds: scull1's is counted from init, scull2's from the first skull, scull3's
	/// from the second, and the medal's from the third.
	/// </summary>
	public float pauseBeforeScull1 = 1.2f;
	public float pauseBeforeScull2 = 3f;
	public float pauseBeforeScull3 = 1f;
	public float pauseBeforeMedal = 1.12f;
	public float pauseBeforeMedalBoss = 1.3f;

	public RectTransform scull1;
	public RectTransform scull2;
	public RectTransform scull3;
	public RectTransform medal;
	public RectTransform medalEliminator;

	public GameObject[] pieces;
	public GameObject commonBorder;
	public GameObject bossBorder;
	public GameObject eliminatorBorder;
	public GameObject posterPanel;
	public GameObject[] posters;

	public Text numLevel;
	public Text eliminatorBombs;
	public Image eliminatorBombsIMG;

	private string _numLevel;

	/// <summary>
	/// Skulls earned, 1 to 3; a medal is tracked by _isNeedMedal and logged as 4 in analytics.
	/// </summary>
	private int _scullCount;
	private bool _isNeedMedal;
	/// <summary>
	/// Turned on just before the first skull and off once a skip runs, so a tap or click skips only
	/// once.
	/// </summary>
	private bool _canSkipWinProcess;
	private bool _shakedForMedal;

	/// <summary>
	/// Guards the three button handlers so only the first press acts; nothing sets it back to true.
	/// </summary>
	private bool canInteract = true;

	private Vector3 _oldMedalScale;
	private Image _medalImage;

	private int _tempSortingOrder;

	public GameObject nextLevelButton;
	private bool shakingNextLevelButton;

	public AudioSource audioSourceForSounds;

	public AudioClip common_scull1_clip;
	public AudioClip common_scull2_clip;
	public AudioClip common_scull3_clip;
	public AudioClip common_medal_clip;

	public AudioClip boss_scull1_clip;
	public AudioClip boss_scull2_clip;
	public AudioClip boss_scull3_clip;
	public AudioClip boss_medal_clip;

	/// <summary>
	/// Eliminator counters: totalBombs is the shown figure, tempBombs the collected bombs not yet
	/// moved onto it, totalBombsForSkip the figure shown when skipping.
	/// </summary>
	private int totalBombs;
	private int tempBombs;
	private float _oldBombCountLabelScale;
	private int totalBombsForSkip;

	/// <summary>
	/// Pool of pieces built in Start; bonesPointer is the first unused index, and each skull burst
	/// takes the next block.
	/// </summary>
	private PieceController[] bonesArray;
	private int bonesPointer;

	void Start () {
		InitPanel(null);

		_InitWinPanel();

		GameManager.Instance.SyncOrInitGP();

		if (GameManager.Instance.isLowDevice) {
			// 60 and 150 are exactly three bursts of 20 or 50, the sizes _ShowScullWithEffect
			// picks on the same device flag, so three skulls use up the pool without reuse.
			bonesArray = new PieceController[60];
		} else {
			bonesArray = new PieceController[150];
		}

		for (int i = 0; i < bonesArray.Length; i++) {
			GameObject _tempGO = GameObject.Instantiate(pieces[UnityEngine.Random.Range(0, pieces.Length)]);
			PieceController _tempPC = _tempGO.GetComponent<PieceController>();
			_tempPC.InitPiece();
			_tempPC._rendererPiece.sortingOrder = _tempSortingOrder;
			// Force, torque and offset are drawn once per piece here, so a burst only applies
			// stored values.
			_tempPC.preBakedVectorOfForce = new Vector2(UnityEngine.Random.Range(-6f, 6f), UnityEngine.Random.Range(-7f, 7f));
			_tempPC.prebakedTorque = UnityEngine.Random.Range(-0.1f, 0.1f);
			_tempPC.prebakedDeltaPosition = new Vector3(UnityEngine.Random.Range(-0.8f, 0.8f), UnityEngine.Random.Range(-0.8f, 0.8f));
			_tempGO.SetActive(false);
			bonesArray[i] = _tempPC;
		}
	}

	private void _InitWinPanel() {
		_oldBombCountLabelScale = eliminatorBombs.rectTransform.localScale.x;

		_numLevel = SceneManager.GetActiveScene().name;
		numLevel.text = _numLevel;
		medalEliminator.gameObject.SetActive(false);

		// Without a LevelController nothing below runs: skulls and medal are not hidden and no
		// reveal or skip timer is scheduled.
		if (!LevelController.levelController) {
			return;
		}

		int bombsShots = LevelController.levelController.GetShotedBombs();
		Analytics.CustomEvent("Shoted Bombs", new Dictionary<string, object> {
			{ "bombs", bombsShots }
		});
		Analytics.CustomEvent("Killed Monsters", new Dictionary<string, object> {
			{ "monsters", LevelController.levelController.totalMonstersOnTheLevel }
		});

		_scullCount = 1;

		if (LevelController.levelController.eliminatorLevel) {

			numLevel.enabled = false;
			eliminatorBombs.enabled = true;
			eliminatorBombsIMG.enabled = true;
			// A stored value of 1 under this key hides the bomb counter again.
			if (PlayerPrefs.GetInt("HAS_ERROR_BUG_KEY") == 1) {
				eliminatorBombs.enabled = false;
				eliminatorBombsIMG.enabled = false;
			}

			//bombs
			bombsShots = LevelController.levelController.GetCollectedBombs();

			// The shown total starts at the stored count minus this level's collected bombs,
			// clamped at zero, and the skull steps add the collected bombs back.
			totalBombs = PlayerPrefs.GetInt("SYSTEM_ORAND_ARRAY_KEY") - bombsShots;
			Analytics.CustomEvent("Collected Bombs", new Dictionary<string, object> {
				{ "bombs", bombsShots }
			});

			totalBombsForSkip = PlayerPrefs.GetInt("SYSTEM_ORAND_ARRAY_KEY");

			if (totalBombs < 0) {
				totalBombs = 0;
			}
			eliminatorBombs.text = totalBombs.ToString();
			tempBombs = bombsShots;

			int _currentLevelEliminatorNumber = PlayerPrefs.GetInt("currentLevelEliminatorKey");

			// Eliminator results come from the earned level state; any state other than PASSED_2
			// to PASSED_4 keeps one skull.
			LevelState lvlState = LevelController.levelController.earnedLevelState;
			_scullCount = 1;
			audioSourceForSounds.clip = common_scull1_clip;

			if (lvlState == LevelState.PASSED_2) {
				_scullCount = 2;
				audioSourceForSounds.clip = common_scull2_clip;

			} else if (lvlState == LevelState.PASSED_3) {
				_scullCount = 3;
				audioSourceForSounds.clip = common_scull3_clip;

			} else if (lvlState == LevelState.PASSED_4) {
				_scullCount = 3;
				_isNeedMedal = true;
				audioSourceForSounds.clip = common_medal_clip;
			}

			int platinCount = _scullCount;
			if (_isNeedMedal) {
				platinCount = 4;
			}

			// From here medal points at medalEliminator, so the scale and Image read below and
			// every later medal step use the eliminator medal.
			Destroy(medal.gameObject);
			medal = medalEliminator;
			medalEliminator.gameObject.SetActive(false);

			Analytics.CustomEvent("Win Eliminator Level", new Dictionary<string, object> {
				{ "level", _currentLevelEliminatorNumber },
				{ "sculls", platinCount }
			});

		} else {

			eliminatorBombs.enabled = false;
			eliminatorBombsIMG.enabled = false;
        
			audioSourceForSounds.clip = LevelController.levelController.bossLevel ? boss_scull1_clip : common_scull1_clip;
       
			// Thresholds nest, so each tier needs the one before: with bombs2Sculls 5,
			// bombs3Sculls 3, bombsMedal 1 and 2 shots, the result is three skulls and no medal.
			if (bombsShots <= LevelController.levelController.bombs2Sculls) { // SS

				_scullCount = 2;
				audioSourceForSounds.clip = LevelController.levelController.bossLevel ? boss_scull2_clip : common_scull2_clip;

				if (bombsShots <= LevelController.levelController.bombs3Sculls) { // SSS

					_scullCount = 3;
					audioSourceForSounds.clip = LevelController.levelController.bossLevel ? boss_scull3_clip : common_scull3_clip;

					if (bombsShots <= LevelController.levelController.bombsMedal) { // MSSS

						_isNeedMedal = true;
						audioSourceForSounds.clip = LevelController.levelController.bossLevel ? boss_medal_clip : common_medal_clip;
					}
				}
			}

			int platinCount = _scullCount;
			if (_isNeedMedal) {
				platinCount = 4;
			}

			Analytics.CustomEvent("Win Cannon Level", new Dictionary<string, object> {
				{ "level", PlayerPrefs.GetInt("currentRoom") + "-" + PlayerPrefs.GetInt("currentLevelKey") },
				{ "sculls", platinCount }
			});
		}

        _oldMedalScale = medal.localScale;
        _medalImage = medal.GetComponent<Image>();

        scull1.GetComponent<ReattachSpriteForObject>().Init();
		scull2.GetComponent<ReattachSpriteForObject>().Init();
		scull3.GetComponent<ReattachSpriteForObject>().Init();

		scull1.gameObject.SetActive(false);
		scull2.gameObject.SetActive(false);
		scull3.gameObject.SetActive(false);
		medal.gameObject.SetActive(false);

		// Skip opens just before the first skull, e.g. after 1.08 s for the default 1.2 s delay.
		Invoke("_CanSkipSculls", pauseBeforeScull1 * 0.9f);

		//border
		if (LevelController.levelController.bossLevel) {
			//boss
			Destroy(commonBorder);
			Destroy(eliminatorBorder);

			posterPanel.SetActive(true);
			// currentRoom is 1-based here, so room 1 shows posters[0].
			posters[PlayerPrefs.GetInt("currentRoom") - 1].SetActive(true);

			numLevel.enabled = false;
		} else {
			//common
			Destroy(bossBorder);

			if (LevelController.levelController.eliminatorLevel) {
				//eliminator
				Destroy(commonBorder);
			} else {
				Destroy(eliminatorBorder);
			}
		}

		LevelController.levelController.CheckSpecialAchievements();

		// The clip chosen above matches the final tier and is played once here, before any skull
		// appears.
		GameManager.Instance.PlaySound(audioSourceForSounds);

		Invoke("_StartSculls", pauseBeforeScull1);
	}

	private void _CanSkipSculls() {
		_canSkipWinProcess = true;
	}

	private void EffectAddingBombs() {

		// Stopping the named tween first lets a new pop restart from double size rather than run
		// against an older one.
		iTween.Stop(eliminatorBombs.gameObject, "scaleToLabel");

		Vector3 _popScale = eliminatorBombs.rectTransform.localScale;
		_popScale.x = 2 * _oldBombCountLabelScale;
		_popScale.y = 2 * _oldBombCountLabelScale;
		eliminatorBombs.rectTransform.localScale = _popScale;

		// Shrinks back to the stored scale over one second, unaffected by Time.timeScale.
		iTween.ScaleTo(eliminatorBombs.gameObject, iTween.Hash ("name", "scaleToLabel","scale", new Vector3(_oldBombCountLabelScale, _oldBombCountLabelScale, _oldBombCountLabelScale), "time", 1, "ignoretimescale", true));
	}

	private void _StartSculls() {
		if (!LevelController.levelController) {
			return;
		}

		if (LevelController.levelController.eliminatorLevel) {
			// Moves bombs1Sculls onto the shown total, or everything left if the remainder would
			// fall below bombs2Sculls: with tempBombs 10, bombs1Sculls 3, bombs2Sculls 4, it moves
			// 3, leaving 7.
			int tempScullVal = LevelController.levelController.bombs1Sculls;

			if (tempBombs - tempScullVal < LevelController.levelController.bombs2Sculls) {
				tempScullVal = tempBombs;
			}

			tempBombs -= tempScullVal;
			totalBombs += tempScullVal;
			eliminatorBombs.text = totalBombs.ToString();

			if (tempScullVal > 0) {
				EffectAddingBombs();
			}

		}

		_ShowScullWithEffect(scull1);
		// Each step schedules the next only if the result earned it, so a one-skull result stops
		// here.
		if (_scullCount > 1) {
			Invoke("_ShowSecondScull", pauseBeforeScull2);
		}
	}

	private void _ShowSecondScull() {
		if (!LevelController.levelController) {
			return;
		}

		_ShowScullWithEffect(scull2);

		if (LevelController.levelController.eliminatorLevel) {
			int tempScullVal = LevelController.levelController.bombs2Sculls;

			// Same rule one tier up: if what would remain is under bombs3Sculls, all of it is
			// moved now.
			if (tempBombs - tempScullVal < LevelController.levelController.bombs3Sculls) {
				tempScullVal = tempBombs;
			}

			tempBombs -= tempScullVal;
			totalBombs += tempScullVal;
			eliminatorBombs.text = totalBombs.ToString();

			if (tempScullVal > 0) {
				EffectAddingBombs();
			}

		}

		if (_scullCount > 2) {
			Invoke("_ShowThirdScull", pauseBeforeScull3);
		}
	}

	private void _ShowThirdScull() {
		if (!LevelController.levelController) {
			return;
		}

		_ShowScullWithEffect(scull3);

		if (LevelController.levelController.eliminatorLevel) {
			int tempScullVal = LevelController.levelController.bombs3Sculls;

			// Last tier: a remainder under bombsMedal is moved in full; otherwise bombs3Sculls
			// moves and the rest stays in tempBombs.
			if (tempBombs - tempScullVal < LevelController.levelController.bombsMedal) {
				tempScullVal = tempBombs;
			}

			tempBombs -= tempScullVal;
			totalBombs += tempScullVal;
			eliminatorBombs.text = totalBombs.ToString();

			if (tempScullVal > 0) {
				EffectAddingBombs();
			}

		}

		if (_isNeedMedal) {
			if (LevelController.levelController.bossLevel) {
				Invoke("_ShowMedal", pauseBeforeMedalBoss);
			} else {
				Invoke("_ShowMedal", pauseBeforeMedal);
			}
		}
	}

	private void _ShowMedal() {
		medal.gameObject.SetActive(true);
		// Starts at ten times size and shrinks to the stored scale in 0.15 s; the tween then calls
		// _ShakePanelMedal by name on this object.
		medal.localScale = new Vector3(10f, 10f, 1f);

		iTween.ScaleTo(medal.gameObject, iTween.Hash ("name", "scaleMedalTween","scale", new Vector3(_oldMedalScale.x, _oldMedalScale.y, 1), "time", 0.15f, "easetype", iTween.EaseType.easeInOutExpo, "oncompletetarget", this.gameObject, "oncomplete", "_ShakePanelMedal"));
	}

	private void _ShakePanelMedal() {
		if (!LevelController.levelController) {
			return;
		}

		iTween.ShakeRotation(parentForMove.gameObject, new Vector3(0f, 0f, 8.5f), 0.32f);

		if (LevelController.levelController.eliminatorLevel) {
			// The medal adds bombsMedal on top of the total, apart from tempBombs.
			totalBombs += LevelController.levelController.bombsMedal;
			eliminatorBombs.text = totalBombs.ToString();

			if (LevelController.levelController.bombsMedal > 0) {
				EffectAddingBombs();
			}
		}
	}

	private void _ShakePanel() {
		iTween.ShakeRotation(parentForMove.gameObject, new Vector3(0f, 0f, 8.5f), 0.32f);
	}

	private void _ShowScullWithEffect(RectTransform __scull) {
		_ShakePanel();

		__scull.gameObject.SetActive(true);

		int _bonesMaximums = 20;

		if (!GameManager.Instance.isLowDevice) {
			_bonesMaximums = 50;
		}

		Vector3 _posForBoom = __scull.transform.position;

		// Each burst uses the next unused block of the pool, then bonesPointer moves past it.
		for (int i = bonesPointer; i < bonesPointer + _bonesMaximums; i++) {
			PieceController _tempPC = bonesArray[i];
			_tempPC.LivePiece();
			_tempPC.gameObject.SetActive(true);
			_tempPC.transform.position = _posForBoom + _tempPC.prebakedDeltaPosition;
			_tempPC.rb.AddForce(_tempPC.preBakedVectorOfForce, ForceMode2D.Impulse);
			_tempPC.rb.AddTorque(_tempPC.prebakedTorque, ForceMode2D.Impulse);
		}
		bonesPointer += _bonesMaximums;
	}

	private void _SkipScullsProcess() {
		audioSourceForSounds.Stop();

		_canSkipWinProcess = false;
		// Cancelling every pending step stops a later Invoke from replaying a skull or medal burst
		// after the end state is shown.
		CancelInvoke("_StartSculls");
		CancelInvoke("_ShowSecondScull");
		CancelInvoke("_ShowThirdScull");
		CancelInvoke("_ShowMedal");

		scull1.gameObject.SetActive(true);

		if (LevelController.levelController.eliminatorLevel) {
			// Shows the stored count directly instead of finishing the step-by-step additions.
			eliminatorBombs.text = totalBombsForSkip.ToString();
		}

		if (_scullCount > 1) {
			scull2.gameObject.SetActive(true);
			if (_scullCount > 2) {
				scull3.gameObject.SetActive(true);
				if (_isNeedMedal) {
					medal.localScale = _oldMedalScale;
					medal.gameObject.SetActive(true);
				}
			}
		}

		Analytics.CustomEvent ("Skip Sculls Animation");
	}

	private void ShakeNextButton() {
		// Runs at most once and only when GameManager reports an improved result; the shake then
		// loops in local space, unaffected by time scale.
		if (shakingNextLevelButton || !GameManager.Instance.resultWasImproved) {
			return;
		}

		shakingNextLevelButton = true;
		iTween.ShakeRotation(nextLevelButton, iTween.Hash("name", "shakePlusTween", "amount", new Vector3(0, 0, 9), "islocal", true, "looptype", iTween.LoopType.loop, "time", 1, "ignoretimescale", true));
	}

	/// UI methods

	public void ResetPressed() {
		if (!LevelController.levelController) {
			return;
		}

		if (!canInteract) {
			return;
		}
		canInteract = false;

		string levelName = "reset cannon level " + PlayerPrefs.GetInt("currentRoom") + "-" + PlayerPrefs.GetInt("currentLevelKey");
		if (LevelController.levelController.eliminatorLevel) {
			levelName = "reset eliminator level " + PlayerPrefs.GetInt("currentLevelEliminatorKey");
		}

		Analytics.CustomEvent("Reset Level in win screen", new Dictionary<string, object>
			{
				{ "level", levelName }
			});

		InitGame.Instance.PlayUISound(UISoundType.ButtonClick);

		LevelController.levelController.ResetLevelHandlerFromWinScreen();

		// Removes only this component, not the panel object, which triggers OnDestroy.
		Destroy(this);
	}

	public void BackToTheLevelsPressed() {
		if (!LevelController.levelController) {
			return;
		}

		if (!canInteract) {
			return;
		}
		canInteract = false;

		InitGame.Instance.PlayUISound(UISoundType.ButtonClick);

		if (!LevelController.levelController.eliminatorLevel) {
			NotificationCenter.getI.postNotification("BACK_TO_LEVEL_SELECTOR_FROM_LEVEL", this.gameObject);
		} else {
			InitGame.Instance.FadeInFadeOutAndLoadScene("_levelsEliminatorSelector", null);
		}

		Destroy(this);
	}

	public void NextLevelPressed() {
		if (!LevelController.levelController) {
			return;
		}

		if (!canInteract) {
			return;
		}
		canInteract = false;

		InitGame.Instance.PlayUISound(UISoundType.ButtonClick);
		// Skipping first cancels pending reveal steps and shows the earned skulls before moving
		// on.
		_SkipScullsProcess();
		NotificationCenter.getI.postNotification("NEXT_LEVEL_NOTIFY", this.gameObject);
		Destroy(this);
	}

	void Update () {
		if (_canSkipWinProcess) {
			// On Android and iOS a skip needs the first touch to end; elsewhere a left mouse
			// button release.
			if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
				if (Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Ended) {
					_SkipScullsProcess();
				}
			} else if (Input.GetMouseButtonUp (0)) {
				_SkipScullsProcess();
			}
		}
	}

	private void OnDestroy() {
		// Writes the device save dictionary as a string to PlayerPrefs, then asks GameManager for
		// a cloud bomb sync, each time this component is destroyed.
		PlayerPrefs.SetString("ICLOUD_SAVES_KEY", Utils.GetStringFromDict(GameManager.Instance.deviceDataSaves));
		GameManager.Instance.HandleCloudBombsSync(true);
	}

}
