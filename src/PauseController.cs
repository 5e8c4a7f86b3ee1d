/*
 * Drives the pause screen. Pause shows an overlay and a banner ad, freezes time on the next frame,
 * blinks the prompt text and waits for a click, which calls UnPause; UnPause shows a sprite
 * countdown, and when it ends UnPauseForce hides everything and restores time. Timing uses real
 * time between Update frames, because Time.timeScale is 0 while paused. The continue and result
 * variants only set the paused flag and freeze time. Losing application focus pauses the game, and
 * other focus changes restart a pending countdown unless unpauseLock is set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using ZucksAd;

public class PauseController : MonoBehaviour
{
	public static PauseController instance;

	public Sprite[] sprites;

	private Transform bg;
	private Image img;
	private Text text;

	private IObservable<float> pauseDeltaTimeObservable;

	private IDisposable blinkStream;
	private IDisposable unPauseStream;

	private ZucksAdNetworkBanner banner;

	public bool unpauseLock = false;

	private void Awake ()
	{
		instance = this;
	}

	void Start ()
	{

		bg = transform.Find("BG");
		img = transform.Find ("Image").GetComponent<Image>();
		text = transform.Find ("Text").GetComponent<Text>();

		Hide ();

		// Buffer(2,1) pairs each frame's real time with the previous frame's; the first frame
		// yields one value and is dropped. Readings of 10.00 then 10.02 emit 0.02.
		pauseDeltaTimeObservable =
			this.UpdateAsObservable ()
			.Select (_=>Time.realtimeSinceStartup)
			.Buffer(2,1)
			.Where(x=>x.Count==2)
			.Select(x=>x[1]-x[0]);

		banner = gameObject.AddComponent<ZucksAdNetworkBanner> ();
		banner.Position = new[] { BannerPosition.MiddleCenter, BannerPosition.TopCenter };
	}

	private void Hide ()
	{
		if(banner) banner.Hide();
		bg.gameObject.SetActive (false);
		img.gameObject.SetActive (false);
		text.gameObject.SetActive (false);
	}

	private void Show ()
	{
		bg.gameObject.SetActive (true);
		img.sprite = sprites [0];
		img.rectTransform.sizeDelta = new Vector2 (sprites[0].rect.width / 2, sprites[0].rect.height / 2);
		img.gameObject.SetActive (true);
		text.enabled = true;
		text.gameObject.SetActive (true);

		if (!NicoNicoUtility.isPublishing) {
			int positionX = 320;
			int positionY = 100;
			//バナー広告を表示
			banner.ShowRelative(positionX, positionY, "YOUR_SPOT_KEY");
		}
	}

	public void Pause (bool unpauseLock = false)
	{
		Debug.Log ("Pause() lock:" + unpauseLock);
		// Stored so OnApplicationFocus can tell whether a regained focus may restart the
		// countdown.
		this.unpauseLock = unpauseLock;
		if (unPauseStream != null) {
			unPauseStream.Dispose ();
			unPauseStream = null;
		}

		Show ();
		GameManager.instance.isPaused = true;
		// Time stops one Update after the call rather than at once.
		this.UpdateAsObservable ().Take (1).Subscribe (_ => {
			Time.timeScale = 0;
		});

		// Clicks during the first 10 frames after pausing are ignored.
		this.UpdateAsObservable ()
			.Skip (10)
			.Where (_ => Input.GetMouseButtonDown (0))
			.Take (1)
			.Subscribe (_ => {
				UnPause ();
			});

		float time = 0;
		// Real time accumulates and each time it passes 0.7 s the text toggles and 0.7 is
		// subtracted, keeping the remainder: 0.72 toggles and leaves 0.02.
		blinkStream = pauseDeltaTimeObservable
			.Do (x => time += x)
			.Where (_=>time > 0.7f)
			.Do (_ => time -= 0.7f)
			.Subscribe (_ => {
				text.enabled = !text.enabled;
			});
	}

	public void PauseForContinue ()
	{
		bg.gameObject.SetActive (true);
		GameManager.instance.isPaused = true;
		this.UpdateAsObservable ().Take (1).Subscribe (_ => {
			Time.timeScale = 0;
		});
	}

	public void PauseForResult ()
	{
		GameManager.instance.isPaused = true;
		this.UpdateAsObservable ().Take (1).Subscribe (_ => {
			Time.timeScale = 0;
		});
	}

	public void UnPause ()
	{
		Debug.Log ("UnPause");

		if (blinkStream != null) {
			blinkStream.Dispose ();
			blinkStream = null;
		}

		img.rectTransform.sizeDelta = new Vector2 (sprites[1].rect.width / 2, sprites[1].rect.height / 2);
		img.sprite = sprites [1];
		img.gameObject.SetActive (true);
		text.enabled = false;

		// Floor of the remaining time gives 3, 2, 1, 0, and DistinctUntilChanged emits each once.
		// The first frame emits 3 (sprites[1], already set above), then 2 shows sprites[2], 1
		// shows sprites[3], and 0 completes the stream after about four seconds; sprites must hold
		// at least four entries.
		float time = 4;
		var countdownObservable = pauseDeltaTimeObservable
			.Do (x => time -= x)
			.Select (x=>Mathf.FloorToInt(time))
			.DistinctUntilChanged()
			.Publish().RefCount();

		// Both subscriptions below share one run of the chain, so time falls once per frame.
		unPauseStream = countdownObservable
			.TakeUntil(countdownObservable.Where(x=>x==0))
			.Subscribe (x => {
				// The guard keeps 0 from indexing sprites[4].
				if(x>0)img.sprite = sprites [4 - x];
			},()=>{
				UnPauseForce();				
			});



	}

	public void UnPauseForce ()
	{
		Hide ();
		GameManager.instance.isPaused = false;
		Time.timeScale = 1;
		// Cleared so a later focus change does not restart a countdown that has already finished.
		unPauseStream = null;
	}

	void OnApplicationFocus (bool hasFocus)
	{
		// An already paused game is not paused again here; it falls through to the countdown
		// restart instead.
		if (!DebugContext.dontSuspendPause && !GameManager.instance.isPaused && !hasFocus) {
			Pause (false);
		} else if (unPauseStream != null && !unpauseLock) {
			unPauseStream.Dispose ();
			unPauseStream = null;
			UnPause ();
		}
	}
}
