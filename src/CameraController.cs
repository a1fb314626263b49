/*
 * Sizes the orthographic camera on Awake so the world width on screen stays fixed, then moves it
 * each frame in two steps. CameraFixedUpdate follows the player vertically and, while the game is
 * normal and scrolling, advances horizontally at the player's speed. CameraUpdate compares the
 * current camera-to-player x gap with the gap captured on the first scrolling frame and nudges the
 * player's RunSpeedScale to close it. A large drift pauses the game and starts the lose effect.
 * CameraInit must run first, because it sets the target that CameraFixedUpdate reads.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
	private Vector2 velocity;

	public float camScrollSpeed;

	public static CameraController camControl;

	public float smoothMax;

	public float smoothTimeY;

	private float Offesetx;

	private float OffesetConst;

	private float OffsetYConst;

	public float DEFINE_SCREEN_WIDTH = 1334f;

	public float DEFINE_LIMIT_MIN = -2f;

	public float DEFINE_LIMIT_MAX = 2f;

	private float cameraTargetY;

	[SerializeField]
	private float xMax;

	[SerializeField]
	private float yMax;

	[SerializeField]
	private float xMin;

	[SerializeField]
	private float yMin;

	private Transform target;

	private void Awake()
	{
		camControl = this;
		// For a 1334x750 screen this gives 1334/1334*750/2/100 = 3.75, so the view is always 13.34
		// units wide at any resolution.
		GetComponent<Camera>().orthographicSize = DEFINE_SCREEN_WIDTH / Screen.width * Screen.height / 2f / 100f;
	}

	public void CameraInit()
	{
		OffesetConst = 0f;
		Offesetx = 0f;
		OffsetYConst = 2.4f;
		cameraTargetY = 0f;
		base.transform.position = new Vector3(base.transform.position.x, cameraTargetY, base.transform.position.z);
		// CameraFixedUpdate reads target on every call, so calling it before this line fails.
		target = PlayerController.player.transform;
	}

	public void CameraFixedUpdate()
	{
		if (PlayerController.player.GetGameStatus() == (int)PlayerController.enumgameState.GAME_STATE_NORMAL && PlayerController.player.HasCameraScroll())
		{
			float speed = PlayerController.player.GetSpeed();
			float targetX = base.transform.position.x + speed * Time.deltaTime * 0.915f;
			// Mathf.Lerp clamps t to 1, so at a deltaTime of 0.02 (t = 1.83) x snaps to targetX.
			// For y, a player at y = 2 gives 1.85 before the clamp.
			base.transform.position = new Vector3(Mathf.Lerp(base.transform.position.x, targetX, Time.deltaTime * 91.5f), Mathf.Clamp(target.position.y * 0.8f + 0.25f, yMin, yMax), base.transform.position.z);
		}
		else
		{
			base.transform.position = new Vector3(base.transform.position.x, Mathf.Clamp(target.position.y * 0.8f + 0.25f, yMin, yMax), base.transform.position.z);
		}
	}

	public void CameraUpdate()
	{
		if (PlayerController.player.GetGameStatus() != (int)PlayerController.enumgameState.GAME_STATE_NORMAL || !PlayerController.player.HasCameraScroll())
		{
			return;
		}
		// Zero means "not yet captured". CameraInit resets it, so each run records a fresh
		// reference gap.
		if (OffesetConst == 0f)
		{
			OffesetConst = base.transform.position.x - PlayerController.player.transform.position.x;
		}
		Offesetx = base.transform.position.x - PlayerController.player.transform.position.x;
		float offsetDelta = Mathf.Abs(OffesetConst - Offesetx);
		float speedScale = PlayerController.player.RunSpeedScale;
		// Inside this 0.08 dead zone the scale eases back toward 1 by 5% per call, for example 0.9
		// becomes 0.945, and it snaps to exactly 1 when it crosses.
		if (offsetDelta <= 0.08f)
		{
			if (speedScale < 1f)
			{
				speedScale *= 1.05f;
				if (speedScale >= 1f)
				{
					speedScale = 1f;
				}
			}
			else if (speedScale > 1f)
			{
				speedScale *= 0.95f;
				if (speedScale <= 1f)
				{
					speedScale = 1f;
				}
			}
		}
		else
		{
			// A camera lagging behind its reference gap slows the player, and one ahead speeds the
			// player up. Both skip while the player is hit.
			if (Offesetx < OffesetConst)
			{
				if (!PlayerController.player.IsHit())
				{
					speedScale *= 0.95f;
				}
			}
			else if (Offesetx > OffesetConst && !PlayerController.player.IsHit())
			{
				speedScale *= 1.05f;
			}
			// A drift of 3.5 or more ends the run: the game pauses and the lose effect starts.
			if (offsetDelta >= 3.5f)
			{
				PlayerController.player.SetGameState((int)PlayerController.enumgameState.GAME_STATE_PAUSE);
				EffectManager.effectManage.SetEffectType((int)EffectManager.enumEffectType.EFFECT_TYPE_YOU_LOSE);
			}
		}
		// The scale stays within 0.9 to 1.8, so 1.75 * 1.05 = 1.8375 is stored as 1.8.
		if (speedScale > 1.8f)
		{
			speedScale = 1.8f;
		}
		if (speedScale < 0.9f)
		{
			speedScale = 0.9f;
		}
		PlayerController.player.RunSpeedScale = speedScale;
	}
}
