/*
 * Keeps local settings in a LocalArchive and persists them on each change. Every Reflesh method
 * returns at once when Archive is null. Otherwise it writes one setting, stores the changed
 * category in NotifyOptionsSubType, calls Notify, then saves the archive under SaveKey with
 * App.SaveArchive. SetResolution is separate: it maps the stored graphics quality through the
 * nested Resolution tables to a width and height and applies them full screen.
 */
using UnityEngine;
using Base;
/// <summary>
/// 本地存档数据
/// 包括:设置等
/// </summary>
public partial class LocalData : Data
{
    /// <summary>
    /// The persisted settings record; it must be assigned before any Reflesh call has an effect and
    /// before SetResolution, which reads it without a null check.
    /// </summary>
    public LocalArchive Archive;
    /// <summary>
    /// Storage key passed to App.SaveArchive on every settings change.
    /// </summary>
    public string SaveKey = "local";
    /// <summary>
    /// Passes the static ID to the base Data constructor.
    /// </summary>
    public LocalData() : base(ID) { }

    public static int ID = 702317388;

    /// <summary>
    /// 刷新通知类别
    /// </summary>
    public OptionsSubType NotifyOptionsSubType;

    /// <summary>
    /// 刷新音量
    /// </summary>
    public void RefleshAutioTotal(bool mute, float volume)
    {
        // With no archive nothing is changed, notified or saved.
        if (Archive == null)
            return;
        Archive.AudioTotalMute = mute;
        Archive.AudioTotalVolume = volume;
        // Set before Notify so the notification reports AudioTotal as the changed group.
        NotifyOptionsSubType = OptionsSubType.AudioTotal;
        Notify();
        // Saves after notifying, on every call, even when the values are unchanged.
        App.SaveArchive(SaveKey, Archive);
    }

    /// <summary>
    /// 刷新音效
    /// </summary>
    public void RefleshAutioSFX(bool mute, float volume)
    {
        if (Archive == null)
            return;
        Archive.AudioSFXMute = mute;
        Archive.AudioSFXVolume = volume;
        NotifyOptionsSubType = OptionsSubType.AudioSFX;
        Notify();
        App.SaveArchive(SaveKey, Archive);
    }

    /// <summary>
    /// 刷新音乐
    /// </summary>
    public void RefleshAutioMusic(bool mute, float volume)
    {
        if (Archive == null)
            return;
        Archive.AudioMusicMute = mute;
        Archive.AudioMusicVolume = volume;
        NotifyOptionsSubType = OptionsSubType.AudioMusic;
        Notify();
        App.SaveArchive(SaveKey, Archive);
    }
    /// <summary>
    /// 刷新画面质量
    /// </summary>
    public void RefleshGraphics(int resolution, int quality)
    {
        if (Archive == null)
            return;
        // SetResolution reads this value: 0 and 1 pick the smaller table sizes, and 2 or any other
        // value leaves the 1920x1080 default.
        Archive.GraphicsQuality = quality;
        NotifyOptionsSubType = OptionsSubType.Graphics;
        Notify();
        App.SaveArchive(SaveKey, Archive);
    }

    /// <summary>
    /// 刷新操作 0:陀螺仪 1:屏幕滑动
    /// </summary>
    public void RefleshControl(int index)
    {
        if (Archive == null)
            return;
        Archive.ControlType = index;
        NotifyOptionsSubType = OptionsSubType.Control;
        Notify();
        App.SaveArchive(SaveKey, Archive);
    }
    /// <summary>
    /// 刷新语言
    /// </summary>
    public void RefleshLanguage(LocalizationCfg.Key language)
    {
        if (Archive == null)
            return;
        Archive.Language = language;
        NotifyOptionsSubType = OptionsSubType.Language;
        Notify();
        App.SaveArchive(SaveKey, Archive);
    }
    /// <summary>
    /// Options数据刷新类别
    /// </summary>
    public enum OptionsSubType
    {
        AudioTotal,
        AudioSFX,
        AudioMusic,
        Graphics,
        Control,
        Language,
    }
}

public partial class LocalData
{
    /// <summary>
    /// Fixed sizes per quality level and aspect ratio; the fields are static and not readonly, so
    /// other code could change them at runtime.
    /// </summary>
    public static class Resolution
    {
        public static class Quality0
        {
            public static int Width_16x9 =1024;
            public static int Height_16x9 = 576;
            public static int Width_4x3 = 1024;
            public static int Height_4x3 = 768;
           
        }
        public static class Quality1
        {
            public static int Width_16x9 = 1280;
            public static int Height_16x9 = 720;
            public static int Width_4x3 = 1280;
            public static int Height_4x3 = 1024;
        }
        public static class QualityDefault
        {
            /// <summary>
            /// SetResolution checks whether this value lies within 0.1 of 1.778 or 1.333 to choose
            /// between the 16x9 and 4x3 sizes.
            /// </summary>
            public static float Radio =1.778f;
            public static int Width = 1920;
            public static int Height = 1080;
        }
    }
    public  void SetResolution()
    {
        // Any value other than 0, 1 or 2 matches no branch below and keeps the defaults.
        int quality = Archive.GraphicsQuality;
        int width = LocalData.Resolution.QualityDefault.Width;
        int height = LocalData.Resolution.QualityDefault.Height;
        // With Radio at 1.778 this branch is taken; for example quality 1 gives 1280x720.
        if (Mathf.Abs(Resolution.QualityDefault.Radio - 1.778f) < 0.1f)
        {
            if (quality==0)
            {
                width = Resolution.Quality0.Width_16x9;
                height = Resolution.Quality0.Height_16x9;
            }
            else if (quality == 1)
            {
                width = Resolution.Quality1.Width_16x9;
                height = Resolution.Quality1.Height_16x9;
            }
            else if (quality == 2)
            {
                width = Resolution.QualityDefault.Width;
                height = Resolution.QualityDefault.Height;
            }
        }
        else if (Mathf.Abs(Resolution.QualityDefault.Radio - 1.333f) < 0.1f)
        {
            if (quality == 0)
            {
                width = Resolution.Quality0.Width_4x3;
                height = Resolution.Quality0.Height_4x3;
            }
            else if (quality == 1)
            {
                width = Resolution.Quality1.Width_4x3;
                height = Resolution.Quality1.Height_4x3;
            }
            else if (quality == 2)
            {
                width = Resolution.QualityDefault.Width;
                height = Resolution.QualityDefault.Height;
            }
                }
        else
        {
            // Any other ratio falls back to the 16x9 sizes.
            if (quality == 0)
            {
                width = Resolution.Quality0.Width_16x9;
                height = Resolution.Quality0.Height_16x9;
            }
            else if (quality == 1)
            {
                width = Resolution.Quality1.Width_16x9;
                height = Resolution.Quality1.Height_16x9;
            }
            else if (quality == 2)
            {
                width = Resolution.QualityDefault.Width;
                height = Resolution.QualityDefault.Height;
            }
        }

        // The third argument requests full screen; nothing is saved here.
        Screen.SetResolution(width, height, true);
    }
}
