/*
 * Checks that clicking an activated tutorial TV raises its OnShowTutorial event. It builds a level
 * scene, wires the loader's components while the TV is inactive, then enables and clicks the TV,
 * and a linked ActivationFilter records the event.
 */
using UnityEngine;
using Xunit;
using static SceneParts;

/// <summary>The tutorial TV of a level, played in the game scene that LevelCompletionTests builds.</summary>
public partial class LevelCompletionTests
{
    [Fact]
    public void ClickingAnActiveTutorialTvSendsOnShowTutorialTheFirstTime()
    {
        GamePoolAssets();
        Chapter chapter = ChapterWithOneLevel(7);
        PlayLevel(LevelManager.GetLevelById(7), chapter, settings => settings.HideObjective = true);
        GameCamera();
        var holder = new GameObject("TutorialScreen prefab"); // an asset: the prefab under an inactive holder
        holder.SetActive(false);
        var screen = (TutorialScreen)Menu(typeof(TutorialScreen), holder.transform);
        Get<TutorialImageSpriteDictionary>(screen, "images").Add(TutorialSettings.Image.None, null);
        var tutorial = new GameObject("Tutorial").AddComponent<TutorialSettings>();
        var filter = new GameObject("Filter").AddComponent<ActivationFilter>();

        var tv = new GameObject("TV");
        // Keeping the TV inactive defers its components' Awake until every serialized reference
        // below is set.
        tv.SetActive(false);
        TutorialLoader loader = Serialized(tv.AddComponent<TutorialLoader>());
        var animation = Serialized(tv.AddComponent<TutorialLoaderAnimationController>());
        Set(animation, "Behaviour", loader);
        Set(animation, "animator", CharacterPrefab.Animator(tv, "Sprite"));
        Set(loader, "animationController", animation);
        Set(loader, "tutorialScreenPrefab", screen.transform);
        Set(loader, "settings", tutorial);
        Set(loader, "tvStaticSound", tv.AddComponent<SoundEventPlayer>());
        Set(loader, "tvMouseOverSound", tv.AddComponent<SoundEventPlayer>());
        // Wiring OnShowTutorial to the filter's SetActive makes the event observable as
        // filter.IsActive.
        PropsSignalsTests.Link(loader.OnShowTutorial, filter.gameObject, "ActivationFilter", "SetActive");
        tv.SetActive(true);
        // Runs three frames so startup callbacks finish before the loader is activated.
        EngineLoop.Run(3);
        loader.SetActive();

        // RequireReceiver reports a missing OnMouseUpAsButton handler instead of silently ignoring
        // it.
        tv.SendMessage("OnMouseUpAsButton", SendMessageOptions.RequireReceiver); // the player clicks the TV

        Assert.True(filter.IsActive);
    }
}
