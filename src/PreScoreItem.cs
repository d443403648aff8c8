/*
 * A score popup that shows "+" and the score, then destroys itself one second later.
 */
using UnityEngine;
using UnityEngine.UI;

public class PreScoreItem : MonoBehaviour
{
    public Text numberText;

    public void ShowScore(int score)
    {
        numberText.text = "+" + score.ToString();
        Destroy(gameObject, 1f);
    }
}
