/*
 * Persists one typed setting in PlayerPrefs as a string, converting on every read and write and
 * raising OnChanged after every set, even when the value is unchanged.
 */
using System;
using UnityEngine;

public class PlayerSetting<T> where T : IConvertible
{
    protected string name;
    protected string defaultValue;

    public PlayerSetting(string name, T defaultValue)
    {
        this.name = name;
        this.defaultValue = Convert.ToString(defaultValue);
    }

    public delegate void PlayerSettingChangedAction();
    public event PlayerSettingChangedAction OnChanged;

    public T Value
    {
        get
        {
            // A missing key yields the stored default string, which is converted back to T.
            return (T)Convert.ChangeType(PlayerPrefs.GetString(name, defaultValue), typeof(T));
        }
        set
        {
            PlayerPrefs.SetString(name, Convert.ToString(value));
            PlayerPrefs.Save();
            OnChanged?.Invoke();
        }
    }
}
