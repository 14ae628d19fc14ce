/*
 * Drives the menu screens. Every switch fades the current screen and its background elements out,
 * then fades the next screen in, with a raycast blocker active for the whole transition.
 * currentScreen names the screen being shown and is null while no menu is up, which the Escape
 * handler and the pause hook take to mean a level is running. HideMenu also fades out the
 * background, and ShowMenuScreen fades it back in when it finds it inactive.
 */
using DG.Tweening;
using UnityEngine;

public class NavigationManager : MonoBehaviour
{
    [SerializeField] MenuBackground menuBackground;
    [SerializeField] GameObject menuRaycastBlock;
    [SerializeField] MenuScreen mainMenuScreen;
    [SerializeField] MenuScreen levelSelectScreen;
    [SerializeField] MenuScreen shopScreen;
    [SerializeField] InstructionsOverlay instructionsOverlay;

    /// <summary>
    /// Set as soon as a show starts, not when it ends; null before the first screen and after
    /// HideMenu completes.
    /// </summary>
    MenuScreen currentScreen;

    /// <summary>
    /// Turns every screen off, so the first navigation has nothing to hide; the background starts
    /// active, so its main menu elements animate in without a background fade-in.
    /// </summary>
    void Start()
    {
        menuBackground.gameObject.SetActive(true);
        menuRaycastBlock.SetActive(false);
        mainMenuScreen.gameObject.SetActive(false);
        levelSelectScreen.gameObject.SetActive(false);
        shopScreen.gameObject.SetActive(false);
        NavigateToMainMenu();

        Managers.MusicManager.PlayMenuMusic();
    }

    public void NavigateToMainMenu()
    {
        NavigateToScreen(mainMenuScreen);
    }

    public void NavigateToLevelSelect()
    {
        NavigateToScreen(levelSelectScreen);
    }

    public void NavigateToShop()
    {
        NavigateToScreen(shopScreen);
    }

    void NavigateToScreen(MenuScreen nextScreen)
    {
        // Stays active until the show sequence completes, so menu taps are stopped during the
        // transition.
        menuRaycastBlock.SetActive(true);
        // Passing false keeps the background up and animates out only the leaving screen's
        // elements.
        var hideSeq = HideCurrentMenuScreen(false);
        // The show is built only after the hide completes, so the two screens never fade at the
        // same time.
        hideSeq.OnComplete(()=>{
            var showSeq = ShowMenuScreen(nextScreen);
            showSeq.OnComplete(()=>{
                menuRaycastBlock.SetActive(false);
            });
        });
    }

    Sequence ShowMenuScreen(MenuScreen nextScreen)
    {
        Sequence showSeq = DOTween.Sequence();

        currentScreen = nextScreen;

        // Read before anything changes: it tells the element tweens whether the background was
        // already up, and an inactive background is switched on and faded in first.
        bool menuBackgroundActive = menuBackground.gameObject.activeSelf;
        if (!menuBackgroundActive)
        {
            showSeq.AppendCallback(()=>{
                menuBackground.gameObject.SetActive(true);
            })
            .Append(menuBackground.FadeIn());
        }

        // Each branch inserts at time 0, so the background elements and the screen fade run
        // together, alongside any background fade appended above; any other screen gets only the
        // background part.
        if (nextScreen == mainMenuScreen)
        {
            showSeq.Insert(0, menuBackground.ShowMainMenuElements(menuBackgroundActive))
                .Insert(0, DOTween.Sequence().AppendCallback(()=>{
                    mainMenuScreen.gameObject.SetActive(true);
                }).Append(mainMenuScreen.FadeIn()));
        }
        else if (nextScreen == levelSelectScreen)
        {
            showSeq.Insert(0, menuBackground.ShowLevelSelectElements(menuBackgroundActive))
                .Insert(0, DOTween.Sequence().AppendCallback(()=>{
                levelSelectScreen.gameObject.SetActive(true);
                    }).Append(levelSelectScreen.FadeIn()));
        }
        else if (nextScreen == shopScreen)
        {
            showSeq.Insert(0, menuBackground.ShowShopElements(menuBackgroundActive))
                 .Insert(0, DOTween.Sequence().AppendCallback(()=>{
                shopScreen.gameObject.SetActive(true);
                     }).Append(shopScreen.FadeIn()));
        }

        return showSeq;
    }

    public void HideMenu()
    {
        var hideSeq = HideCurrentMenuScreen(true);
        hideSeq.OnComplete(()=>{
            currentScreen = null;
        });
    }

    Sequence HideCurrentMenuScreen(bool hideBackground)
    {
        Sequence hideSeq = DOTween.Sequence();

        // With no current screen, the empty sequence's OnComplete still runs, so the caller moves
        // straight on to showing.
        if (currentScreen == null)
        {
            return hideSeq;
        }

        if (currentScreen == mainMenuScreen)
        {
            hideSeq.Append(mainMenuScreen.FadeOut()).AppendCallback(()=>{
                mainMenuScreen.gameObject.SetActive(false);
            });
        }
        else if (currentScreen == levelSelectScreen)
        {
            hideSeq.Append(levelSelectScreen.FadeOut()).AppendCallback(()=>{
                levelSelectScreen.gameObject.SetActive(false);
            });
        }
        else if (currentScreen == shopScreen)
        {
            hideSeq.Append(shopScreen.FadeOut()).AppendCallback(()=>{
                shopScreen.gameObject.SetActive(false);
            });
        }

        // Hiding the background takes the place of the per-screen element hide; otherwise only the
        // leaving screen's elements animate out.
        if (hideBackground)
        {
            hideSeq.Insert(0, menuBackground.FadeOut().AppendCallback(()=>{
                menuBackground.gameObject.SetActive(false);
            }));
        }
        else if (currentScreen == mainMenuScreen)
        {
            hideSeq.Insert(0, menuBackground.HideMainMenuElements());
        }
        else if (currentScreen == levelSelectScreen)
        {
            hideSeq.Insert(0, menuBackground.HideLevelSelectElements());
        }
        else if (currentScreen == shopScreen)
        {
            hideSeq.Insert(0, menuBackground.HideShopElements());
        }

        return hideSeq;
    }

    void OnApplicationPause(bool pause)
    {
        // Pausing the app pauses the level only while no menu screen is up.
        if (pause && currentScreen == null)
        {
            LevelController.Instance.Pause(false); 
        }
    }

    private void Update()
    {
        // Escape, which is also the Android back button, closes the instructions or quits from the
        // main menu, returns to the main menu from level select or shop, and goes to the level
        // controller when no screen is shown.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (currentScreen == mainMenuScreen)
            {
                if (instructionsOverlay.IsShown)
                {
                    instructionsOverlay.AnimateHide();
                }
                else
                {
                    QuitApplication();
                }
            }
            else if (currentScreen == shopScreen || currentScreen == levelSelectScreen)
            {
                NavigateToMainMenu();
            }
            else if (currentScreen == null)
            {
                LevelController.Instance.HandleBackButton();
            }
        }
    }

    void QuitApplication()
    {
        Application.Quit();
    }
}
