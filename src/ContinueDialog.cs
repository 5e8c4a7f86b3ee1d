/*
 * Holds a single dialog instance that offers to continue or end the game and shows the current and
 * high scores. Awake registers the instance and Start hides the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContinueDialog : MonoBehaviour {
  public static ContinueDialog instance;

  void Awake()
  {
    instance = this;
  }

	// Use this for initialization
	void Start () 
	{
    gameObject.SetActive(false);
	}
  public void Show()
  {
    transform.Find("Score").GetComponent<Text>().text = Scorer.instance.GetScore().ToString();
    transform.Find("HighScore").GetComponent<Text>().text = Scorer.instance.GetHighScore().ToString();
    gameObject.SetActive(true);
  }
  public void OnEnd()
  {
    GameManager.instance.ExitToResult();
    gameObject.SetActive(false);
  }
  public void OnContinue()
  {
    // Continues without an ad, then hides the dialog.
    GameManager.instance.Continue(playAd:false);
    gameObject.SetActive(false);
  }
}
