/*
 * Steps through a three-panel tutorial, showing one panel at a time and restarting at panel 1
 * whenever it is enabled. The button label reads "Play" on the last panel. Pressing it again
 * closes the tutorial through the PopUpHandler on the same object.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialHandler : MonoBehaviour {

	// Use this for initialization
    public GameObject firstPanel;
    public GameObject secondPanel;
    public GameObject thirdPanel;

    public Text buttonText;

    /// <summary>
    /// 1-based index of the visible panel; 1 to 3 each show one panel, and 4 triggers closing.
    /// </summary>
    int currentPanel = 1;

	private void OnEnable () {
        currentPanel = 1;
        buttonText.text = "Next";
        DefaultSettings();
	}

    private void DefaultSettings()
    {
        firstPanel.SetActive(currentPanel == 1 ? true : false);
        secondPanel.SetActive(currentPanel == 2 ? true : false);
        thirdPanel.SetActive(currentPanel == 3 ? true : false);
    }

    public void NextButtonAction()
    {
        currentPanel++;
        // For example, pressing on panel 3 raises the counter to 4, so the popup closes instead of
        // showing a panel; the next OnEnable resets it to 1.
        if (currentPanel >3)
            this.GetComponent<PopUpHandler>().CloseButtonAction();
        else
        {
            if(currentPanel == 3)
            {
                buttonText.text = "Play";
            }
            else
                buttonText.text = "Next";
            DefaultSettings();
        }
    }
}
