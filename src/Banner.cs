using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Level screen banner: the score and one star mark for each required score.
/// </summary>
public class Banner : MonoBehaviour
{
    [SerializeField] private Text scoreText;
    [SerializeField] private List<Image> starImages;
    [SerializeField] private Sprite starOffSprite;
    [SerializeField] private Sprite starOnSprite;

    private List<int> requiredScores = new List<int>();
    private int shownScore;
    private Tween countTween;

    public void Init(List<int> requiredScores)
    {
        this.requiredScores = requiredScores;
        countTween?.Kill();
        for (int i = 0; i < starImages.Count; i++)
        {
            starImages[i].gameObject.SetActive(i < requiredScores.Count);
            starImages[i].sprite = starOffSprite;
        }
        ShowScore(0);
    }

    /// <summary>
    /// Animated updates count up from the shown score over 0.3 s; stars light at once.
    /// </summary>
    public void UpdateScore(int score, bool animated)
    {
        countTween?.Kill();
        if (animated)
            countTween = DOTween.To(x => ShowScore(Mathf.RoundToInt(x)), shownScore, score, 0.3f);
        else
            ShowScore(score);

        for (int i = 0; i < starImages.Count && i < requiredScores.Count; i++)
            starImages[i].sprite = score >= requiredScores[i] ? starOnSprite : starOffSprite;
    }

    private void ShowScore(int score)
    {
        shownScore = score;
        scoreText.text = score.Formatted();
    }
}
