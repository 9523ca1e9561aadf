/*
 * Replaces a UI Text's content with its localized version, keyed by the text it held at Awake.
 * Because that key is captured once, calling Localize again still looks up the original key, not
 * the translated text.
 */
using UnityEngine.UI;
using UnityEngine;

public class UITextLocalizator : MonoBehaviour {

    string oldText;

    void Awake(){
        oldText = GetComponent<Text>().text;
        Localize();
    }      

    public void Localize(){
        Text localText = GetComponent<Text>();

        LocalizationItem localItem = Utils.GetLocalizedString(oldText);
        // A line spacing of 0 keeps the Text's current spacing.
        localText.lineSpacing = localItem.lineSpacing == 0 ? localText.lineSpacing : localItem.lineSpacing;
        localText.text = localItem.text;

        if(localItem.arial && InitGame.Instance != null) {
            localText.font = InitGame.Instance.arialFont;
        }   
    }

}

public struct LocalizationItem{
	public string text;
	public float lineSpacing;
    public bool arial;
	public LocalizationItem(string pText, float pLineSpace, bool pArial){
		text = pText;
		lineSpacing = pLineSpace;
        arial = pArial;
	}
}
