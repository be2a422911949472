/*
 * Displays a current-over-maximum stat as a progress bar fill, plus an optional label that shows
 * either a number or a formatted time.
 */
using UnityEngine;

public class StatusBarWidget : MonoBehaviour
{
    UIProgressBar _progressBar;
    [SerializeField]
    UILabel statValueDisplay;
    
    /// <summary>
    /// Fetched from the same GameObject on first use and then cached.
    /// </summary>
    public UIProgressBar progressBar
    {
        get
        {
            if (_progressBar == null)
            {
                _progressBar = GetComponent<UIProgressBar>();
            }
            return _progressBar;
        }
    }

    public bool time;

    public void SetValue(float currentStatusValue, float maxStatusValue)
    {
        // The ratio is clamped to 0 to 1; for example, 150 of 100 fills the bar fully while the
        // label still shows 150.
        progressBar.value = Mathf.Clamp01(currentStatusValue / maxStatusValue);

        if (statValueDisplay != null)
        {
            
            // The time flag switches the label from a rounded number to GameConfig.FormatTime
            // output.
            if (!time)
            {
                statValueDisplay.text = Mathf.RoundToInt(currentStatusValue).ToString();
            }
            else
            {
                statValueDisplay.text = GameConfig.FormatTime(currentStatusValue, true);
            }
        }
    }
}
