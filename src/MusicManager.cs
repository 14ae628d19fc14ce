/*
 * Switches menu and gameplay music on one AudioSource, fading out before changing clips, and keeps
 * playback in step with the player's music setting.
 */
using UnityEngine;
using DG.Tweening;

public class MusicManager : MonoBehaviour
{
    [SerializeField] AudioSource audioSource;
    [SerializeField] AudioClip menuClip;
    [SerializeField] AudioClip gameplayClip;

    public void PlayMenuMusic()
    {
        PlayClip(menuClip);
    }

    public void PlayGameplayMusic()
    {
        PlayClip(gameplayClip);
    }

    private void OnEnable()
    {
        // Subscribes first, so later changes to the setting start or stop playback.
        Managers.PlayerManager.musicOn.OnChanged += ResetMusic;
        ResetMusic();
    }

    private void OnDisable()
    {
        // Skips the unsubscribe when the Managers object is gone or not yet cached, which avoids a
        // tag search during teardown.
        if (Managers.IsActive)
        {
            Managers.PlayerManager.musicOn.OnChanged -= ResetMusic;
        }
    }

    void ResetMusic()
    {
        bool musicOn = Managers.PlayerManager.musicOn.Value;
        if(musicOn && !audioSource.isPlaying)
        {
            audioSource.Play();
        }
        else if(!musicOn && audioSource.isPlaying)
        {
            audioSource.Stop();
        }
    }

    void PlayClip(AudioClip clip)
    {
        // Requesting the clip already assigned does nothing, so no fade restarts it.
        if(audioSource.clip == clip)
        {
            return;
        }
        // Read when the fade starts, so a change during the half-second fade is not seen by this
        // callback.
        bool musicOn = Managers.PlayerManager.musicOn.Value;
        audioSource.DOFade(0f, 0.5f).OnComplete(()=>{
            audioSource.clip = clip;
            audioSource.volume = 1f;
            if (musicOn)
            {
                audioSource.Play();
            }
        });
    }
}
