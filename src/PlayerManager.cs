/*
 * Keeps the player's persisted settings as PlayerSetting objects under string keys: diamonds, the
 * active skin, four skin purchase flags, and the music and sound switches. Level statuses and
 * ability counts are created on first access and then cached.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Manages player data
/// </summary>
public class PlayerManager : MonoBehaviour
{
  public LevelStatuses levelStatuses = new LevelStatuses();
  public AbilityCounts abilityCounts = new AbilityCounts();
  public PlayerSetting<int> diamondCount = new PlayerSetting<int>("diamonds", 0);
  public PlayerSetting<int> activeSkinId = new PlayerSetting<int>("activeSkin", 0);
  /// <summary>
  /// Four purchase flags, keyed purchasedSkin[0] to purchasedSkin[3]; only skin 0 starts as
  /// purchased.
  /// </summary>
  public List<PlayerSetting<bool>> purchasedSkins = Enumerable.Range(0, 4).Select(id => new PlayerSetting<bool>($"purchasedSkin[{id}]", id == 0)).ToList();
  public PlayerSetting<bool> musicOn = new PlayerSetting<bool>("musicOn", true);
  public PlayerSetting<bool> soundsOn = new PlayerSetting<bool>("soundsOn", true);

  public class LevelStatuses
  {
    private List<PlayerSetting<int>> data = new List<PlayerSetting<int>>();
    
    private string GetName(int id) => $"levelStatus[{id}]";

    private void PopulateUntil(int id)
    {
      // Fills every missing index up to id, e.g. on an empty list this[2] adds levelStatus[0] with
      // default 0 and levelStatus[1] and [2] with default -1.
      while (data.Count < id + 1)
      {
        data.Add(new PlayerSetting<int>(GetName(data.Count), data.Count == 0 ? 0 : -1));
      }
    }
    
    public PlayerSetting<int> this[int id]
    {
      get
      {
        PopulateUntil(id);
        return data[id];
      }
    }
  }

  public class AbilityCounts
  {
    private Dictionary<BallType, PlayerSetting<int>> data = new Dictionary<BallType, PlayerSetting<int>>();

    private string GetName(BallType ballType) => $"ability[{ballType}]";
    
    public PlayerSetting<int> this[BallType ballType]
    {
      get
      {
        // Each ability's setting is created on first request with a default count of 2 and then
        // reused.
        if (!data.ContainsKey(ballType))
        {
          data.Add(ballType, new PlayerSetting<int>(GetName(ballType), 2));
        }
        return data[ballType];
      }
    }
  }
}
