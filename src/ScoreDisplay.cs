/*
 * Only holds the text that HighScoreManager fills with the ranked list; Start and Update are
 * empty.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TwentyTwentyFive
{
    public class ScoreDisplay : MonoBehaviour
{
    public TextMeshProUGUI HighScoreText;

    void Start()
    {
        
    }
    void Update()
    {
        
    }
}
}
