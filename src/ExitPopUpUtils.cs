/*
 * Shows the exit popup on request and quits the application from its confirm button.
 */
using UnityEngine;

public class ExitPopUpUtils : MonoBehaviour
{
    [SerializeField] private GameObject exitPopUp;

    public void ShowExitPopUps()
    {
        exitPopUp.SetActive(true);
    }

    // The popup's confirm button.
    public void ConfirmExit()
    {
        Application.Quit();
    }
}
