/*
 * Gives callers the game's message text, sprite names, data paths, audio clips and prefabs through
 * one object. Fixed assets come as properties, while textures, store items and hats are looked up
 * by name. The interface extends IDisposable, so whoever holds it should dispose it when finished.
 */
using System;
using UnityEngine;

namespace Lanvania.Mercury
{
    public interface IAssetLoader : IDisposable
    {
        string WelcomeMessage { get; }
        string ClickHereMessage { get; }
        string MonkeyTutorialMessage { get; }
        string StoreTutorialMessage { get; }
        string TimeWarningMessage { get; }
        string ClickLetsGoMessage { get; }
        /// <summary>
        /// Sprite names for each ButtonState, one property per state.
        /// </summary>
        string ActiveStateButtonSpriteName { get; }
        string InactiveStateButtonSpriteName { get; }
        string PressedStateButtonSpriteName { get; }
        string HighlightStateButtonSpriteName { get; }
        /// <summary>
        /// String paths to data and camera assets; DeserializeLocalFile also takes a path string.
        /// </summary>
        string PlacementOptionsPath { get; }
        string MonkeyOptionsPath { get; }
        string HatStoreDataPath { get; }
        string JungleHabitatStoreDataPath { get; }
        string ILEActivityCameraPath { get; }



        /// <summary>
        /// Fixed clips for buttons, prompts, tutorials, music, ambience, props and piano sounds.
        /// </summary>
        AudioClip ButtonPressAudioClip { get; }
        AudioClip ClickLetsGoAudioClip { get; }
        AudioClip TimerWarningAudioClip { get; }
        AudioClip LightsOut1AudioClip { get; }
        AudioClip LightsOut2AudioClip { get; }
        AudioClip LightsOut3AudioClip { get; }
        AudioClip LightsOut4AudioClip { get; }
        AudioClip BananapultPull { get; }
        AudioClip BananapultLaunch { get; }
        AudioClip Bongos { get; }
        AudioClip TireSwingAudioClip { get; }
        AudioClip VenusFlytrapAudioClip { get; }
        AudioClip WelcomeAudioClip { get; }
        AudioClip MonkeyTutorialAudioClip { get; }
        AudioClip StoreTutorialAudioClip { get; }
        AudioClip MusicAudioClip { get; }
        AudioClip AmbientAudioClip { get; }
        AudioClip VolcanoEruptAudioClip { get; }
		AudioClip PianoChopsticks { get; }
		AudioClip PianoScales { get; }
		AudioClip PianoSlam { get; }




        /// <summary>
        /// Prefab GameObjects for the monkey, customizer, UI, store, tutorial and placement pieces.
        /// </summary>
        GameObject MonkeyPrefab { get; }
        GameObject MonkeyCustomizerWidgetPrefab { get; }
        GameObject MonkeyCustomizerColorButtonPrefab { get; }
        GameObject MonkeyCustomizerHatButtonPrefab { get; }
        GameObject MonkeyCustomizerColorPickerPrefab { get; }
        GameObject JungleHabitatUIStorePrefab { get; }
        GameObject JungleHabitatSellBackConfirmUIPrefab { get; }
        GameObject UIRootPrefab { get; }
        GameObject NavMenuUIPrefab { get; }
        GameObject AdminMenuUIPrefab { get; }
        GameObject AdminPasswordMenuUIPrefab { get; }
        GameObject StoreButtonPrefab { get; }
        GameObject ThrowableBananaPrefab { get; }
        GameObject SandCastlePrefab { get; }
        GameObject SandMonsterPrefab { get; }
        GameObject TutorialArrow2DPrefab { get; }
        GameObject TutorialArrow3DPrefab { get; }
        GameObject PlacementIndicatorPrefab { get; }
        
        /// <summary>
        /// Unlike the fixed properties above, these look an asset up by the name passed in.
        /// </summary>
        Texture2D MonkeyCustomizerSkinColorTexture(string textureName);
        GameObject StoreItem(string prefabName);
        GameObject Hat(string prefabName);
        /// <summary>
        /// Reads the local file at path and deserializes it into T; the caller picks T to match the
        /// file's contents.
        /// </summary>
        T DeserializeLocalFile<T>(string path);
    }
}
