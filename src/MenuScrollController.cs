/*
 * Drives a horizontal menu of map cards. Start finds each card's named child images and buttons,
 * then every frame Update scales and fades the cards by their distance from posCompare, picks the
 * nearest one and, when the scroll is slow or at an end and no drag is active, eases the panel
 * onto it. StartDrag halts snapping, and TouchDown picks a difficulty per card. StartGame stores
 * the nearest card and its mode, then either loads gameplay or first plays the intro story, which
 * Update polls until it finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuScrollController : MonoBehaviour
{

	public static MenuScrollController instance;

	public RectTransform panel;
	public GameObject[] map;
	public RectTransform posCompare;
	public float speedScroll;
	public ScrollRect menuScroll;
	public GameObject TheSun;
	public GameObject theLeaf;
	public GameObject theLeaf2;

	public IntroStoryController intro_story_controller;

	float[] distance;
	bool isDragging, isSnap;
	/// <summary>
	/// mapSpacing is the card pitch taken from the first two cards; nearestMap is the index of the
	/// card closest to posCompare.
	/// </summary>
	int mapSpacing, nearestMap;
	CanvasGroup[] cvButtonPlay;

	/// <summary>
	/// Selected mode per card, 0 to 2; the button and background arrays below are indexed card * 3
	/// + mode, so card 1 with mode 2 is slot 5.
	/// </summary>
	int[] mapModeCur;
	Button[] ButtonMode;
	Button[] ButtonModeNoneActive;
	Image[] panelLock;
	Image[] bgLoaction;
	Image[] bgLoactionMask;

	ParticleSystem SunEff;

	GameObject LeafEffFront;
	GameObject LeafEffFront1;
	GameObject LeafEffBehind;
	GameObject LeafEffBehind1;

	/// <summary>
	/// Set while the intro story plays; Update then polls it and starts the gameplay load once it
	/// finishes.
	/// </summary>
	private bool _is_show_intro_story = false;

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		SunEff = Instantiate(TheSun.GetComponent<ParticleSystem>());
		SunEff.transform.position = new Vector3(0, 0, 0);
		SunEff.Stop(true);
		StartCoroutine(EX_Function.instance.StartEffectSun(SunEff));

		LeafEffFront = Instantiate(theLeaf);
		LeafEffBehind = Instantiate(theLeaf2);

		LeafEffBehind.transform.position = new Vector3(-(Screen.width * 0.05f)/100, LeafEffBehind.transform.position.y, LeafEffBehind.transform.position.z);
		LeafEffFront.transform.position = new Vector3(-(Screen.width * 0.05f)/100, LeafEffFront.transform.position.y, LeafEffFront.transform.position.z);

		LeafEffFront1 = Instantiate(theLeaf);
		LeafEffBehind1 = Instantiate(theLeaf2);
		LeafEffBehind1.transform.position = new Vector3(Screen.width * 0.5f / 100, LeafEffBehind1.transform.position.y, LeafEffBehind1.transform.position.z);
		LeafEffFront1.transform.position = new Vector3(Screen.width * 0.5f / 100, LeafEffFront1.transform.position.y, LeafEffFront1.transform.position.z);

		SunEff.transform.position = new Vector3((Screen.width * 0.55f)/100 , (Screen.height * 0.70f)/100 , 8);

		distance = new float[map.Length];
		cvButtonPlay = new CanvasGroup[map.Length];

		ButtonMode = new Button[map.Length * 3];
		ButtonModeNoneActive = new Button[map.Length * 3];

		bgLoaction = new Image[map.Length * 3];
		panelLock = new Image[map.Length];
		mapModeCur = new int[map.Length];
		bgLoactionMask = new Image[map.Length];


		// Needs at least two cards; every snap target and the distance ratios in Update rely on
		// this single pitch.
		mapSpacing = (int)Mathf.Abs(map[1].GetComponent<RectTransform>().anchoredPosition.x - map[0].GetComponent<RectTransform>().anchoredPosition.x);

		for (int x = 0; x < map.Length; x++) {

			// Children are matched by exact name; a name that is not found leaves its slot null.
			foreach (Image im in map[x].transform.GetComponentsInChildren<Image>()) {
				if (im.name.Equals("Panel")) {
					panelLock [x] = im;
					panelLock [x].raycastTarget = true;
				} else if (im.name.Equals("ImageBGEasy")) {
					bgLoaction[x * 3] = im;
					bgLoaction[x * 3].raycastTarget = false;
				} else if (im.name.Equals("ImageBGMed")) {
					bgLoaction[x * 3 + 1] = im;
					bgLoaction[x * 3 + 1].raycastTarget = false;
				} else if (im.name.Equals("ImageBGHard")) {
					bgLoaction[x * 3 + 2] = im;
					bgLoaction[x * 3 + 2].raycastTarget = false;
				} else if (im.name.Equals ("ImageMask")) {
					bgLoactionMask[x] = im;
					bgLoactionMask[x].raycastTarget = false;
				}
			}

			foreach (Button bt in map[x].transform.GetComponentsInChildren<Button>()) {
				if (bt.name.Equals ("Play")) {
					cvButtonPlay[x] = bt.transform.GetComponent<CanvasGroup>();
				} else if (bt.name.Equals ("Normal")) {
					ButtonMode[x * 3] = bt;
				} else if (bt.name.Equals ("Hard")) {
					ButtonMode[x * 3 + 1] = bt;
				} else if (bt.name.Equals ("Superb")) {
					ButtonMode[x * 3 + 2] = bt;
				} else if (bt.name.Equals ("NormalNoneActive")) {
					ButtonModeNoneActive[x * 3] = bt;
				} else if (bt.name.Equals ("HardNoneActive")) {
					ButtonModeNoneActive[x * 3 + 1] = bt;
				} else if (bt.name.Equals ("SuperbNoneActive")) {
					ButtonModeNoneActive[x * 3 + 2] = bt;
				}
			}

			mapModeCur [x] = 0;
		}
        
		for (int x = 0; x < map.Length; x++) {
			UpdateStatusButtonMode(x, mapModeCur [x]);
		}
	}

	// Update is called once per frame
	void Update()
	{
		for (int i = 0; i < map.Length; i++) {
			distance [i] = Mathf.Abs(posCompare.transform.position.x - map [i].transform.position.x);

			// Distance in card pitches; e.g. 0.5 gives scale 0.9 and play-button alpha 0, while
			// 0.2 gives scale 0.96 and alpha 0.5. Scale bottoms out at 0.8 from one pitch away.
			float spacings = distance [i] / mapSpacing;
			float scaleLoss = spacings * 0.2f;
			if (scaleLoss > 0.2f) {
				scaleLoss = 0.2f;
			}
			map [i].transform.localScale = Vector3.one * (1f - scaleLoss);

			float playAlpha = 1 - (spacings * 2.5f);
			if (playAlpha < 0f) {
				playAlpha = 0f;
			}
			cvButtonPlay [i].alpha = playAlpha;

			Color cl = bgLoactionMask [i].color;
			// The mask alpha follows the distance ratio, so the centred card shows no mask.
			cl.a = spacings;
			if (cl.a < 0f) {
				cl.a = 0f;
			}
			bgLoactionMask [i].color = cl;
		}

		float minButtonDistance = Mathf.Min(distance);

		for (int i = 0; i < distance.Length; i++) {
			// When distances are equal the later index wins; only the nearest card's lock panel
			// has raycasting turned off.
			if (distance [i] == minButtonDistance) {
				nearestMap = i;
				panelLock [i].raycastTarget = false;
			} else {
				panelLock [i].raycastTarget = true;
			}

		}

		if (isSnap) {
			// The target x is the index times the negated pitch, e.g. card 2 at pitch 600 snaps
			// the panel to -1200.
			LerpToButton(nearestMap * -mapSpacing);
		}

		// Snapping starts once horizontal velocity falls below a third of the pitch or the nearest
		// card is the first or last, but never while a drag is active.
		if (Mathf.Abs(menuScroll.velocity.x) < mapSpacing / 3 ||
		     nearestMap <= 0 || nearestMap >= distance.Length - 1) {
			if (!isDragging) {
				isSnap = true;
			}
		}

		if (_is_show_intro_story) {
			if (intro_story_controller.IsFinish()) {
				_is_show_intro_story = false;
				LoadingCotroller.instance.LoadingStart(GameDefineConst.GAME_SCENCE_GAMEPLAY);
			}
		}
	}

	void LerpToButton(float pos)
	{
		// Moves one fifteenth of the remaining gap per frame, so the panel slows as it nears the
		// target: from 150 away it steps 10, then about 9.3.
		float newPos = Mathf.MoveTowards(panel.anchoredPosition.x, pos, Mathf.Abs(panel.anchoredPosition.x - pos) / 15);
		panel.anchoredPosition = new Vector2(newPos, panel.anchoredPosition.y);
	}

	public void StartDrag() {
		// Clearing isSnap stops Update pulling the panel until isDragging is cleared and the snap
		// condition holds again.
		isDragging = true;
		isSnap = false;
	}

	public void EndDrag() {
		isDragging = false;
	}

	public void TouchDown(string id) {
		// id holds two digit characters, card first and then mode; subtracting 48, the code of
		// '0', turns "12" into card 1, mode 2.
		int mapindex = id [0] - 48;
		int modeindex = id [1] - 48;

		if (mapModeCur [mapindex] != modeindex) {

			mapModeCur [mapindex] = modeindex;
			UpdateStatusButtonMode(mapindex, mapModeCur [mapindex]);

			SoundManager.soundManager.PlaySound(GameDefineConst.SFX_BUTTON, 0.7f);
		}
	}

	void UpdateStatusButtonMode(int mapindex, int curindex) {
		// Each call starts a fade for all three modes: in for the chosen one, out for the other
		// two.
		for (int x = 0; x < 3; x++) {
			if (x != curindex) {
				En_DisableButton(false, mapindex, x);
				StartCoroutine(EffectFadeLocationBG(mapindex, x, false));
			} else {
				En_DisableButton(true, mapindex, x);
				StartCoroutine(EffectFadeLocationBG(mapindex, x, true));
			}
		}
	}

	void En_DisableButton(bool enable, int mapindex, int index) {
		if (enable) {
			// Crossfades the active and inactive buttons through their CanvasGroups; only the
			// inactive button's interactable is toggled, so the chosen mode's inactive button
			// takes no clicks.
			ButtonMode [mapindex * 3 + index].GetComponent<CanvasGroup>().alpha = 1f;
			ButtonModeNoneActive [mapindex * 3 + index].GetComponent<CanvasGroup>().alpha = 0f;
		} else {
			ButtonMode [mapindex * 3 + index].GetComponent<CanvasGroup>().alpha = 0f;
			ButtonModeNoneActive [mapindex * 3 + index].GetComponent<CanvasGroup>().alpha = 1f;
		}
		ButtonModeNoneActive [mapindex * 3 + index].interactable = !enable;
	}

	public void StartGame() {
		if (nearestMap >= 0) {
			// gameLevel and gameMode on EX_Function.instance carry the choice out of this menu;
			// LogPlayEvent reads them back, so they must be set before it runs.
			EX_Function.instance.gameLevel = nearestMap;
			EX_Function.instance.gameMode = mapModeCur [nearestMap];


			LogPlayEvent();

			SoundManager.soundManager.PlaySound(GameDefineConst.SFX_BUTTON, 0.7f);
			// On the first play the intro is shown and the shown flag is saved at once; Update
			// loads gameplay when the intro finishes.
			if (SaveDataController.instance.saveDetail._has_show_intro_story) {
				LoadingCotroller.instance.LoadingStart(GameDefineConst.GAME_SCENCE_GAMEPLAY);
			} else {
				_is_show_intro_story = true;
				intro_story_controller.StartIntro();

				// Luu data vao save
				SaveDataController.instance.saveDetail._has_show_intro_story = true;
				SaveDataController.instance.DataSave();
			}

		}
	}

	public void LogPlayEvent(){
		string mode_string = string.Empty;
		string level_string = string.Empty;

		// A code outside these cases leaves its label empty, and the event is still logged.
		switch (EX_Function.instance.gameMode) {
		//easy
		case 0:
			mode_string = "EASY";
			break;
			//nomal
		case 1:
			mode_string = "NORMAL";
			break;
			//hard
		case 2:
			mode_string = "HARD";
			break;
		}

		switch (EX_Function.instance.gameLevel) {
		//sapa
		case 0:
			level_string = "SAPA";
			break;
			//mekong
		case 1:
			level_string = "MEKONG";
			break;
			//halong
		case 2:
			level_string = "HALONG";
			break;
			//hanoi
		case 3:
			level_string = "HANOI";
			break;
			//hochiminh
		case 4:
			level_string = "HOCHIMINH";
			break;
		}

		Pine.Unity.FirebaseManager._this.LogEvent ("PLAY", mode_string, level_string);
	}

	/// <summary>
	/// Steps alpha by 0.06 per frame, about 17 frames for a full fade. A fade stops early once its
	/// mode is chosen again or left, so the fade that the last choice started wins.
	/// </summary>
	IEnumerator EffectFadeLocationBG(int map, int mode, bool fadein) {
		if (fadein) {
			Color cl = bgLoaction[map * 3 + mode].color;
			while (cl.a < 1f && mapModeCur[map] == mode) {
				cl.a += 0.06f;
				if (cl.a >= 1f) {
					cl.a = 1f;
				}
				bgLoaction [map * 3 + mode].color = cl;
				yield return null;
			}
		} else {
			Color cl = bgLoaction[map * 3 + mode].color;
			while (cl.a > 0f && mapModeCur[map] != mode) {
				cl.a += -0.06f;
				if (cl.a <= 0f) {
					cl.a = 0f;
				}
				bgLoaction [map * 3 + mode].color = cl;
				yield return null;
			}
		}
		yield return null;
	}

	public int GetModeCurrent(int map) {
		return mapModeCur[map];
	}
}
