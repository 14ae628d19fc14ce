/*
 * Tracks the selected level-select page and shows it in a row of page indicator images. Scrolling
 * moves one page at a time and stops at the first and last page. Selecting a page swaps the
 * indicator sprites and asks LevelSelectPage to relabel its buttons for that page.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelSelectPageSelector : MonoBehaviour
{
    [SerializeField] private LevelSelectPage levelSelectPage;
    [SerializeField] private Sprite buttonSprite;
    [SerializeField] private Sprite buttonSelectedSprite;
    [SerializeField] private List<Image> pageButtons;

    private int selectedPage;

    /// <summary>
    /// The number of pages is set by how many indicator images are assigned.
    /// </summary>
    public int PageCount => pageButtons.Count;

    public void ScrollUp()
    {
        if (selectedPage == 0)
            return;

        SelectPage(selectedPage - 1);
    }

    public void ScrollDown()
    {
        if (selectedPage == pageButtons.Count - 1)
            return;

        SelectPage(selectedPage + 1);
    }

    /// <summary>
    /// This one-argument overload always animates.
    /// </summary>
    public void SelectPage(int index)
    {
        SelectPage(index, true);
    }

    /// <summary>
    /// The index is not range-checked here; only the scroll methods clamp it.
    /// </summary>
    public void SelectPage(int index, bool animated)
    {
        selectedPage = index;
        ResetUI();

        levelSelectPage.ShowPage(selectedPage, animated);
    }

    private void ResetUI()
    {
        for (int i = 0; i < pageButtons.Count; i++)
        {
            if (i == selectedPage)
            {
                pageButtons[i].sprite = buttonSelectedSprite;
            }
            else
            {
                pageButtons[i].sprite = buttonSprite;
            }

            // Resizes each indicator to its sprite's own pixel size, since the selected and normal
            // sprites can differ.
            pageButtons[i].SetNativeSize();
        }
    }
}
