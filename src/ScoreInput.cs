/*
 * Holds the name field and submit button that HighScoreManager reads; the listener added here does
 * nothing, so HighScoreManager's own submit listener does the work.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TwentyTwentyFive
{
    public class ScoreInput : MonoBehaviour
    {
    public Button SubmitButton;
    private TextMeshProUGUI buttonText;
    
    public TMP_InputField NameInput;

    void Start()
    {
        SubmitButton.onClick.AddListener(OnButtonClick);
    }

    void OnButtonClick()
    {

    }
    }
    
}
