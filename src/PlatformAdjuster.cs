/*
 * Shows the tablet layout only on Android or iOS screens with a diagonal over 6.5 inches, and the
 * phone layout everywhere else.
 */
using UnityEngine;

public class PlatformAdjuster : MonoBehaviour
{
    public GameObject phoneSetup, tabletSetup;

    void Start()
    {
        bool isMobile = Application.platform == RuntimePlatform.Android ||
                        Application.platform == RuntimePlatform.IPhonePlayer;

        bool shouldActivateTablet = isMobile && DeviceDiagonalSizeInInches() > 6.5f;


        if (shouldActivateTablet)
        {
            tabletSetup.SetActive(shouldActivateTablet);
            phoneSetup.SetActive(!shouldActivateTablet);
        }
        else
        {
            tabletSetup.SetActive(shouldActivateTablet);
            phoneSetup.SetActive(!shouldActivateTablet);
        }
    }

    /// <summary>
    /// Diagonal from pixel size over dpi by Pythagoras; 1080 by 1920 at 400 dpi gives 2.7 by 4.8
    /// inches, about 5.5.
    /// </summary>
    public static float DeviceDiagonalSizeInInches()
    {
        float screenWidth = Screen.width / Screen.dpi;
        float screenHeight = Screen.height / Screen.dpi;
        float diagonalInches = Mathf.Sqrt(Mathf.Pow(screenWidth, 2) + Mathf.Pow(screenHeight, 2));

        Debug.Log("Getting device inches: " + diagonalInches);

        return diagonalInches;
    }
}
