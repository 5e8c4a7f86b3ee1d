/*
 * Runs a two-page tutorial overlay that pauses the game. Show opens page one and freezes time,
 * Next switches to page two and the start button, and Close hides the overlay and restores the
 * time scale and the back key.
 */
using UnityEngine;

public class GameStartTutorial : MonoBehaviour {
  private Transform image1;
  private Transform image2;
  private Transform next;
  private Transform start;
  private bool shown;
	// Use this for initialization
	void Awake ()
  {
    // The overlay hides here only if Show has not run, so a Show call that activates the object
    // for the first time is not undone.
    if (! shown) gameObject.SetActive(false);
	}
	
  public void Show()
  {
    shown = true;
    image1 = transform.Find("image1");
    image2 = transform.Find("image2");
    next = transform.Find("NextButton");
    start = transform.Find("GameStart");

    image1.gameObject.SetActive(true);
    image2.gameObject.SetActive(false);
    next.gameObject.SetActive(true);
    start.gameObject.SetActive(false);
    gameObject.SetActive(true);
    Time.timeScale = 0.0f;
    BackKey.instance.onBack = Close;
  }
  public void Close()
  {
    gameObject.SetActive(false);
    Time.timeScale = 1.0f;
    GameManager.instance.isPaused = false;
    BackKey.instance.onBack = null;
  }
  public void Next()
  {
    image1.gameObject.SetActive(false);
    image2.gameObject.SetActive(true);
    next.gameObject.SetActive(false);
    start.gameObject.SetActive(true);
  }
}
