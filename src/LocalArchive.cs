/*
 * Serializable local settings for audio volumes and mutes, graphics quality, control type and
 * language, defaulting to full volume, muted music and English.
 */
using System;
using System.Xml.Serialization;
using LitJson;
using Base;

[Serializable]
public class LocalArchive
{
    public float AudioTotalVolume = 1f;
    public float AudioSFXVolume = 1.0f;
    public bool AudioMusicMute = true;
    public float AudioMusicVolume = 1.0f;
    public bool AudioTotalMute = false;
    public bool AudioSFXMute = false;
    public int GraphicsQuality = 0;
    public int ControlType = 0;
    public LocalizationCfg.Key Language = LocalizationCfg.Key.English;
}
