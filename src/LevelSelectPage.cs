/*
 * Builds the level-select grid once and relabels it for each page. InitLayoutIfNeeded instantiates
 * a columnCount × rowCount grid of buttons, scaled so the grid fits the page rect. It runs from
 * Start or from the first ShowPage, whichever comes first. ShowPage then gives each button the
 * level id for its slot on the requested page.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelSelectPage : MonoBehaviour
{
    [SerializeField] private LevelButton levelButtonPrefab;

    private int rowCount = 5;
    private int columnCount = 4;

    private List<LevelButton> levelButtons;

    private RectTransform rectTransform;

    private bool initialized;

    private void Awake()
    {
        rectTransform = transform as RectTransform;
    }

    private void Start()
    {
        InitLayoutIfNeeded();
    }

    private void InitLayoutIfNeeded()
    {
        if (initialized)
            return;

        var size = rectTransform.rect.size;
        var levelButtonSize = (levelButtonPrefab.transform as RectTransform).rect.size;

        // The scale is the smaller of the two fits, so the grid fits both ways. For an 800 × 1000
        // rect and 200 × 200 buttons, the fits are 800/4/200 = 1 and 1000/5/200 = 1, so the scale
        // is 1.
        var scale = Mathf.Min(
            size.x / columnCount / levelButtonSize.x,
            size.y / rowCount / levelButtonSize.y);

        var scaledLevelButtonSize = levelButtonSize * scale;

        levelButtons = new List<LevelButton>();

        for (int i = 0; i < rowCount * columnCount; i++)
        {
            // Columns and rows are spread evenly from the page's top-left corner, so the first and
            // last column or row sit at the edges. Column i % 4 uses t = (i % 4)/3, and row i / 4
            // uses t = (i / 4)/4, moving downward.
            var elementPositionX = Mathf.Lerp(0, size.x - scaledLevelButtonSize.x, (float)(i % columnCount) / (columnCount - 1));
            var elementPositionY = Mathf.Lerp(0, -(size.y - scaledLevelButtonSize.y), (float)(i / columnCount) / (rowCount - 1));

            var button = Instantiate(levelButtonPrefab, rectTransform);
            button.rectTransform.localScale = new Vector3(scale, scale, 1);
            button.rectTransform.anchoredPosition = new Vector2(elementPositionX, elementPositionY);

            levelButtons.Add(button);
        }

        initialized = true;
    }

    public void ShowPage(int index, bool animated = true)
    {
        InitLayoutIfNeeded();

        for (int i = 0; i < levelButtons.Count; i++)
        {
            // Page 2 with 20 buttons gives level ids 40–59.
            levelButtons[i].Init(i + index * levelButtons.Count, animated);
        }
    }
}
