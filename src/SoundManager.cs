/*
 * Plays named sound effects through one AudioSource, skipping all of them while the player's sound
 * setting is off.
 */
using UnityEngine;

/// <summary>
/// Plays sound effects.
/// </summary>
public class SoundManager : MonoBehaviour
{
  [SerializeField] private AudioSource audioSource;
  [SerializeField] private AudioClip buttonClip;
  [SerializeField] private AudioClip starClip;
  [SerializeField] private AudioClip match3Clip;
  [SerializeField] private AudioClip failClip;
  [SerializeField] private AudioClip successClip;
  [SerializeField] private AudioClip fireClip;
  [SerializeField] private AudioClip obstacleHitClip;
  
  public void PlayButtonClip() => PlayClip(buttonClip);
  public void PlayStarClip() => PlayClip(starClip);
  public void PlayMatch3Clip() => PlayClip(match3Clip);
  public void PlayFailClip() => PlayClip(failClip);
  public void PlaySuccessClip() => PlayClip(successClip);
  public void PlayFireClip() => PlayClip(fireClip);
  public void PlayObstacleHitClip() => PlayClip(obstacleHitClip);

  private void PlayClip(AudioClip clip)
  {
    if (!Managers.PlayerManager.soundsOn.Value)
      return;

    // The button click is dropped while the source is playing anything, so rapid taps do not pile
    // up; other clips still overlap through PlayOneShot.
    if (audioSource.isPlaying && clip == buttonClip)
      return;
    
    audioSource.PlayOneShot(clip);
  }
}
