/*
 * Fades a black full-screen image, and optionally a localized label, to cover or reveal the
 * screen. FadeClose covers and then calls its action, and FadeOpen reveals and then calls its
 * action. FadeCloseOpenScene covers with the label, loads a scene asynchronously, waits half a
 * second and reveals before calling its action. Each entry point stops running coroutines first,
 * so a new request replaces one in progress; the pending action and scene name are shared fields.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingScreenController : MonoBehaviour 
{
	public Text label;

	public Image background;

	private string tempSceneName;
	private System.Action tempAction;

	/// <summary>
	/// Starts transparent and disabled, so nothing shows until a fade is requested.
	/// </summary>
	void Awake()
	{
		Color background_new_color = Color.black;
		background_new_color.a = 0f;

		background.color = background_new_color;
		background.enabled = false;
		
		Color label_new_color = label.color;
		label_new_color.a = 0f;

		label.color = label_new_color;
		label.enabled = false;
	}

	void Start()
	{
		label.GetComponent<UITextLocalizator>().Localize();
	}

	public void FadeClose(System.Action pAction)
	{
		StopAllCoroutines ();
		this.tempAction = pAction;
		label.enabled = false;

		background.enabled = true;

		StartCoroutine(FadeInBackground());
	}

	IEnumerator FadeInBackground()
	{
		// Alpha rises by 0.1 each frame, about ten frames from transparent to opaque.
		while (background.color.a < 1.0f)
		{
			Color col = background.color;
			col.a += 0.1f;

			background.color = col;

			yield return new WaitForEndOfFrame();
		}

		if(tempAction != null)
		{
			tempAction.Invoke();
		}
	}

	public void FadeOpen(System.Action pAction)
	{
		StopAllCoroutines();
		this.tempAction = pAction;

		StartCoroutine(FadeOutBackground());
	}

	IEnumerator FadeOutBackground()
	{
		while(background.color.a > 0.0f)
		{
			Color col = background.color;
			col.a -= 0.1f;

			background.color = col;
			
			yield return new WaitForEndOfFrame();
		}

		// The label is hidden here too, although this path does not fade it.
		label.enabled = false;
		background.enabled = false;

		if(tempAction != null)
		{
			tempAction.Invoke();
		}
	}

	public void FadeCloseOpenScene(string sceneName, System.Action pAfter)
	{
		StopAllCoroutines();
		// Cancels a fade-out still pending from an earlier scene load.
		CancelInvoke("ContinueFadeCloseOpenScene2");

		this.tempSceneName = sceneName;
		this.tempAction = pAfter;

		label.enabled = true;

		background.enabled = true;

		label.GetComponent<UITextLocalizator>().Localize();

		StartCoroutine(FadeInBackgroundAndLabel());
	}

	IEnumerator FadeInBackgroundAndLabel()
	{
		while (background.color.a < 1.0f)
		{
			Color col = background.color;
			col.a += 0.1f;

			background.color = col;

			col = label.color;
			col.a += 0.1f;
			
			label.color = col;
			yield return new WaitForEndOfFrame();
		}

		// Loading starts only after the screen is fully covered.
		StartCoroutine(AsyncSceneLoading());
	}

	IEnumerator AsyncSceneLoading()
	{
		yield return new WaitForEndOfFrame();

		AsyncOperation async = SceneManager.LoadSceneAsync(this.tempSceneName);

		// Polled once per frame; the coroutine continues only as long as this object survives the
		// scene change.
		while (!async.isDone)
		{
			yield return null;
		}

		// Half a second passes before the new scene is revealed.
		Invoke("ContinueFadeCloseOpenScene2", 0.5f);
	}

	void ContinueFadeCloseOpenScene2()
	{
		StartCoroutine(FadeOutBackgroundAndLabel());
	}

	IEnumerator FadeOutBackgroundAndLabel()
	{
		while(background.color.a > 0.0f)
		{
			Color col = background.color;
			col.a -= 0.1f;

			background.color = col;
			
			col = label.color;
			col.a -= 0.1f;
			
			label.color = col;
			yield return new WaitForEndOfFrame();
		}

		background.enabled = false;
		label.enabled = false;
		
		if(tempAction != null)
		{
			tempAction.Invoke();
		}
	}
}
