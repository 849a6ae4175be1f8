/*
 * Puts localized strings into the Text component on the same object. Start waits one frame at a
 * time until LocalizationManager is ready, then shows the value for key. If SetText was called
 * before that, the stored text and vars are applied afterwards, so they replace the key's value.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LocalizedText : MonoBehaviour
{
    private Text text; //某物件上的文字

    private string[] targetVars; // 替代文本
    internal string targetText;
    public string key;
    public void SetText(string inputText, string[] vars = null)
    {
        // Applies at once only when the table is loaded and Start has already found the Text
        // component; otherwise it stores the request for Start.
        if (LocalizationManager.instance.IsReady() && text != null) //內圈指向 Text 文本 onj 、外圈為地區語言表
        {
            text.text = LocalizationManager.instance.GetLocalizedValue(inputText, vars);
        }
        else
        {
            targetText = inputText;
            targetVars = vars;
        }
    }

    private IEnumerator Start()
    {
        text = GetComponent<Text>();
        while (!LocalizationManager.instance.IsReady()) { yield return null; } // 確保 Text onj、地區表確實存在
        // An unset or unknown key shows the manager's missing-text message, which a stored SetText
        // request then overwrites.
        text.text = LocalizationManager.instance.GetLocalizedValue(key); 
        if (targetText != null) text.text = LocalizationManager.instance.GetLocalizedValue(targetText, targetVars);
    }
}
