/*
 * When the screen starts, it opens the page that holds the first unlocked, unplayed level, with no
 * animation.
 */
using UnityEngine;

public class LevelSelectScreen : MonoBehaviour
{
    [SerializeField] private LevelSelectPageSelector pageSelector;

    private void Start()
    {
        var selectedPrevLevel = -1;

        // 20 matches LevelSelectPage's 4 × 5 grid. If the first status-0 level is 27, the screen
        // opens page 1.
        for (int i = 0; i < 20 * pageSelector.PageCount; i++)
        {
            if (Managers.PlayerManager.levelStatuses[i].Value == 0)
            {
                selectedPrevLevel = i;
                break;
            }
        }

        if (selectedPrevLevel == -1)
        {
            // When no level has status 0, the last page opens.
            selectedPrevLevel = 20 * pageSelector.PageCount - 1;
        }

        int targetPage = selectedPrevLevel / 20;
        
        pageSelector.SelectPage(targetPage, false);
    }
}
