/*
 * Shows a hidden menu after repeated taps on a button and fills a text field with build details
 * and the static settings version.
 */
using UnityEngine;
using UnityEngine.UI;

public class SecretMenu : MonoBehaviour
{
    private int clickCount = 0;
    private int clicksNeeded = 10;
    public GameObject secretMenu;
    public static int settingsVersion = 1;
    public VersionInfo versionInfo;
    public Text versionText;
    public SecretMenu()
    {
    }
    public void SecretButtonClick() {
        // Clicks keep counting while clickCount is at most 10, so the 12th click is the first that
        // opens the menu, and every later click refreshes the text.
        if (clickCount <= clicksNeeded) {
            clickCount += 1;
        } else {
            secretMenu.SetActive(true);
            versionText.text = "Version:\nDate: " + versionInfo.buildDate + " " + versionInfo.buildTime + "\nBuild device:" + versionInfo.buildDevice + "\nBuild number:" + versionInfo.buildCount + "\nSettings version: " + settingsVersion.ToString();
        }
    }
    private void Update(){
        
    }
}
