/*
 * Plays sound effects looked up by key in a dictionary filled in the inspector. It also mutes or
 * unmutes the background music from the saved settings, which are read again on every play and
 * every frame.
 */
using UnityEngine;
using com.spacepuppy.Collections;
using System;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour
{
    [Serializable]public class LocalDictionary:SerializableDictionaryBase<SFX, AudioSource>{}

    [SerializeField] private LocalDictionary SFXSounds;
    public LocalDictionary Dictionary
    { 
        get
        {
            return SFXSounds;
        }
    }
    public void PlaySFX(SFX _sfx)
    {
        // Mute is set from the saved flag before each play, so a changed setting takes effect on
        // the next sound.
        SFXSounds[_sfx].mute = !DataSaveClass.dataclass.SFXSound;
        SFXSounds[_sfx].Play();
    }
    public void OPENSFX()
    {
        SFXSounds[SFX.OPEN].mute = !DataSaveClass.dataclass.SFXSound;
        SFXSounds[SFX.OPEN].Play();
    }
    public void CLOSESFX()
    {
        SFXSounds[SFX.CLOSE].mute = !DataSaveClass.dataclass.SFXSound;
        SFXSounds[SFX.CLOSE].Play();
    }

    public AudioSource bgm;

    void Awake()
    {
        bgm.mute = !DataSaveClass.dataclass.BGMSound;
    }

    void Update()
    {
        bgm.mute = !DataSaveClass.dataclass.BGMSound;
    }
}
