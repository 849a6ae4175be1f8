/*
 * Sets the two labels of a score popup, clearing the second when not given.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreNumFX : GameFX
{
    public Text text;
    public Text txt_Q;

    public void ShowText(string txt, string qTxt = "")
    {
        text.text = txt;
        txt_Q.text = qTxt;
    }
}
