/*
 * Static lookup for the manager components on the scene object tagged Managers. The object is
 * found by tag on first use, and each manager is fetched once and cached in its own static field.
 * Unity's null test also treats a destroyed object as null, so a destroyed cached object or
 * component triggers a fresh lookup.
 */
using UnityEngine;

public static class Managers
{
    static GameObject managersObject;

    static GameObject ManagersObject{
        get{
            if(managersObject == null)
            {
                return managersObject = GameObject.FindGameObjectWithTag("Managers");
            }
            return managersObject;
        }
    }

    /// <summary>
    /// Reads only the cached field and never searches, so it stays false until some getter has run
    /// and turns false once that object is destroyed.
    /// </summary>
    public static bool IsActive => managersObject != null;

    /// <summary>
    /// Throws if no object carries the tag, since the search then returns null; yields null if the
    /// object lacks that component.
    /// </summary>
    static T GetManager<T>() where T : MonoBehaviour
    {
        return ManagersObject.GetComponent<T>();
    }

    static PlayerManager playerManager;
    public static PlayerManager PlayerManager{
        get{
            if (playerManager == null)
            {
                // Assigning inside the return caches the component, so later reads skip
                // GetComponent.
                return playerManager = GetManager<PlayerManager>();
            }
            return playerManager;
        }
    }

    static LevelDataManager levelDataManager;
    public static LevelDataManager LevelDataManager
    {
        get
        {
            if (levelDataManager == null)
            {
                return levelDataManager = GetManager<LevelDataManager>();
            }
            return levelDataManager;
        }
    }

    static NavigationManager navigationManager;
    public static NavigationManager NavigationManager
    {
        get
        {
            if (navigationManager == null)
            {
                return navigationManager = GetManager<NavigationManager>();
            }
            return navigationManager;
        }
    }

    static SoundManager soundManager;
    public static SoundManager SoundManager
    {
        get
        {
            if (soundManager == null)
            {
                return soundManager = GetManager<SoundManager>();
            }
            return soundManager;
        }
    }

    static MusicManager musicManager;
    public static MusicManager MusicManager
    {
        get
        {
            if (musicManager == null)
            {
                return musicManager = GetManager<MusicManager>();
            }
            return musicManager;
        }
    }

    static LocalizationManager localizationManager;
    public static LocalizationManager LocalizationManager
    {
        get
        {
            if (localizationManager == null)
            {
                return localizationManager = GetManager<LocalizationManager>();
            }
            return localizationManager;
        }
    }
}
