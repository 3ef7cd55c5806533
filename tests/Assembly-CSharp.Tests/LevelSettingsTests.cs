/*
 * Drives the level editor's settings menu the way a user does: open the editor on a level, open
 * the settings scene over it, type into its spinners and fields, pick challenge rules from its
 * dropdown, then close it. OpenSettings prepares what the settings scene needs before it loads
 * additively: a cursor asset, an editor UI and toolbox, and one inactive rule-menu prefab per
 * concrete ChallengeMenu subclass. Close quits the menu and runs a frame. Selector is passed to
 * OpenEditor so the level holds a mutation selector. Assertions read back the LevelSettings and
 * MutationSelector singletons, the challenge rules, or the menu's own widgets.
 */
using System;
using System.Linq;
using SOLVAZO.LevelEditor;
using UIWidgets;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static SceneParts;

public class LevelSettingsTests : EngineTest
{
    [Fact]
    public void NumbersTypedInTheLevelSettingsReachTheLevelAndComeBackAfterSaveAndReopen()
    {
        using var scene = new EditorTests();
        // Opens a fresh level named Meadow; the Selector callback places the mutation selector
        // whose DnaMax and Dna the last assertions read.
        LevelEditorManager editor = scene.OpenEditor("new_level", new LevelLoaderManager.NewLevelParams("Meadow", 10, 10, Vector3.one), Selector);
        LevelSettingsMenu menu = OpenSettings();
        Type(Get<Spinner>(menu, "maxZombieSpinner"), "7");
        Type(Get<Spinner>(menu, "killNeededSpinner"), "3");
        Type(Get<SpinnerFloat>(menu, "completeDelaySpinner"), "2.5");
        Type(Get<SpinnerFloat>(menu, "maxZoomSpinner"), "30");
        Type(Get<InputField>(menu, "maxDnaField"), "12");
        Type(Get<InputField>(menu, "startDnaField"), "5");
        // Picks the timing rule's title in the challenge dropdown and presses add, so a
        // TimingRuleMenu appears under rulesContainer, where RuleMenu finds it for the next line.
        AddRule(menu, TimingRule.GetTitle());
        Type(Get<SpinnerFloat>(RuleMenu<TimingRuleMenu>(menu), "countSpinner"), "45");
        Close(menu);
        // Saved after the menu has closed; the reopen below loads Meadow by name, so the asserted
        // values have to come through the saved level.
        editor.SaveLevel();

        scene.OpenEditor("level", LevelManager.GetLevelByName("Meadow"), Selector);
        menu = OpenSettings();

        LevelSettings settings = ComponentSingleton<LevelSettings>.Instance;
        MutationSelector selector = ComponentSingleton<MutationSelector>.Instance;
        // Tuples compare all four values in one assertion: the strings "7", "3", "2.5" and "30"
        // typed above must arrive as these ints and floats.
        Assert.Equal((7, 3, 2.5f, 30f), (settings.MaxSpawnedZombies, settings.KillHumansNeeded, settings.CompleteTiming, settings.MaxZoom));
        Assert.Equal((12, 5), (selector.DnaMax, selector.Dna));
        // Rules is keyed by rule type, and the 45 typed into the timing menu's countSpinner is
        // expected to show up as the rule's Duration.
        Assert.Equal(45f, ((TimingRule)settings.Challenge.Rules[typeof(TimingRule)]).Duration);
        // Also checks that the reopened menu shows the saved values in its widgets, not only in
        // the settings objects.
        Assert.Equal((7, 2.5f, 45f), (Get<Spinner>(menu, "maxZombieSpinner").Value, Get<SpinnerFloat>(menu, "completeDelaySpinner").Value,
            Get<SpinnerFloat>(RuleMenu<TimingRuleMenu>(menu), "countSpinner").Value));
        Close(menu);
    }

    [Fact]
    public void ARuleAddedEditedRemovedAndAddedAgainLeavesTheListWithEachOtherRuleOnce()
    {
        using var scene = new EditorTests();
        scene.OpenEditor("new_level", new LevelLoaderManager.NewLevelParams("Meadow", 10, 10, Vector3.one), Selector);
        LevelSettingsMenu menu = OpenSettings();
        Dropdown list = Get<Dropdown>(menu, "challengeTypes");
        // Snapshot of the dropdown's titles before any rule is added; every later assertion
        // compares the live list against it.
        string[] titles = list.options.Select(option => option.text).ToArray();
        // other is the first title that is not the timing rule's, so the dropdown must offer at
        // least two titles.
        string timing = TimingRule.GetTitle(), other = titles.First(title => title != timing);
        AddRule(menu, other);

        AddRule(menu, timing);
        TimingRuleMenu rule = RuleMenu<TimingRuleMenu>(menu);
        Type(Get<SpinnerFloat>(rule, "countSpinner"), "45");
        Get<Button>(rule, "deleteButton").onClick.Invoke();
        // One frame lets the deletion take effect before the list is read.
        EngineLoop.Frame();
        // After the delete, timing is listed again and only other is missing, in the snapshot's
        // original order.
        Assert.Equal(titles.Where(title => title != other), list.options.Select(option => option.text));

        // Adding timing again takes it off the list once more; each remaining title still appears
        // once.
        AddRule(menu, timing);
        Assert.Equal(titles.Where(title => title != other && title != timing), list.options.Select(option => option.text));
        Close(menu);
    }

    [Fact]
    public void ATimingRuleTypedInItsMenuFailsTheChallengeInPlayOnlyOnceItsTimeIsOut()
    {
        using var scene = new LevelCompletionTests();
        Chapter chapter = LevelCompletionTests.ChapterWithOneLevel(7);
        // PlayLevel configures the level's settings through the callback before play; Item2 of its
        // result is the level's EndGameCondition.
        EndGameCondition condition = LevelCompletionTests.PlayLevel(LevelManager.GetLevelById(7), chapter, settings =>
        {
            settings.LevelType = LevelType.Main; // challenges are played in main levels
            settings.HideObjective = true; // no objective to dismiss before the level runs
            // A standalone TimingRuleMenu with no parent; binding it to the rule that
            // AddChallengeRule returns lets typing into its spinner set that rule.
            var menu = (TimingRuleMenu)Menu(typeof(TimingRuleMenu), null);
            menu.Bind(settings.AddChallengeRule(typeof(TimingRule)), TimingRule.GetTitle(), null); // as the settings menu adds a rule
            Type(Get<SpinnerFloat>(menu, "countSpinner"), "2.5");
        }).Item2;
        condition.ZombiesRemainingCondition.Add(new GameObject("Zombie"));
        LoadingScreen.OnFadeOver(); // the loading screen is gone: the level's timer starts
        bool failed = false;
        // Subscribed before any frame runs, so a failure raised during either run is recorded.
        EndGameCondition.OnChallengeFail += () => failed = true;

        // The test expects the 2.5 s limit not to be reached within these 60 frames and to have
        // passed after the next 120.
        EngineLoop.Run(60);
        Assert.False(failed);
        EngineLoop.Run(120);
        Assert.True(failed);
    }

    [Fact]
    public void MutationsRemovedFromTheAvoidListComeBackOnceAmongThoseToAddAndRemoveAgainDoesNothing()
    {
        using var scene = new EditorTests();
        scene.OpenEditor("new_level", new LevelLoaderManager.NewLevelParams("Meadow", 10, 10, Vector3.one), Selector);
        LevelSettingsMenu menu = OpenSettings();
        AddRule(menu, DontUseMutationsRule.GetTitle());
        var ruleMenu = RuleMenu<DontUseMutationsRuleMenu>(menu);
        Dropdown toAdd = Get<Dropdown>(ruleMenu, "availableMutations");
        string[] all = toAdd.options.Select(option => option.text).ToArray();
        // Keeps only titles that occur exactly once, so a FindIndex by text selects an unambiguous
        // option; with titles A, B, B, C this gives A and C.
        string[] once = all.Where(text => all.Count(other => other == text) == 1).ToArray();
        // Needs at least two such titles; both are added to the avoid list in this order.
        foreach (string mutation in new[] { once[0], once[1] })
        {
            toAdd.value = toAdd.options.FindIndex(option => option.text == mutation);
            Get<Button>(ruleMenu, "addMutationButton").onClick.Invoke();
        }

        // Index 1 is the second entry added, once[1].
        Get<ListView>(ruleMenu, "mutationsToAvoidList").Select(1);
        Get<Button>(ruleMenu, "removeMutationButton").onClick.Invoke();
        // A second press, with the selected entry already removed, is expected to change nothing,
        // as the assertions below show.
        Get<Button>(ruleMenu, "removeMutationButton").onClick.Invoke();

        var rule = (DontUseMutationsRule)ComponentSingleton<LevelSettings>.Instance.Challenge.Rules[typeof(DontUseMutationsRule)];
        // The rule keeps only once[0], and each kept mutation's ToString matches the dropdown text
        // it was picked by.
        Assert.Equal(new[] { once[0] }, rule.MutationsToAvoid.Select(mutation => mutation.ToString()));
        // once[1] is back among the mutations to add exactly once: the list is every original
        // title except once[0].
        Assert.Equal(all.Where(text => text != once[0]), toAdd.options.Select(option => option.text));
        Close(menu);
    }

    /// <summary>Types the text into the field as a user does: enters it, types, and leaves it.</summary>
    private static void Type(InputField field, string text)
    {
        field.ActivateInputField();
        field.text = text;
        field.DeactivateInputField();
    }

    private static void AddRule(LevelSettingsMenu menu, string title)
    {
        Dropdown rules = Get<Dropdown>(menu, "challengeTypes");
        // FindIndex gives -1 when no option has this text.
        rules.value = rules.options.FindIndex(option => option.text == title);
        Get<Button>(menu, "addChallengeButton").onClick.Invoke();
    }

    /// <summary>
    /// Finds the first component of type T beneath rulesContainer, so with several rule menus of
    /// one type only the first is returned.
    /// </summary>
    private static T RuleMenu<T>(LevelSettingsMenu menu) where T : Component => Get<Transform>(menu, "rulesContainer").GetComponentInChildren<T>();

    /// <summary>The level's mutation selector, among the level's objects, with every mutation the settings menu lists (none of them available).</summary>
    private static void Selector(Transform levelObjects)
    {
        WinLoseTests.CreateMutationSelector();
        MutationSelector selector = ComponentSingleton<MutationSelector>.Instance;
        selector.transform.SetParent(levelObjects, false);
        // TryAdd leaves entries already present untouched and adds each missing MutationType as
        // unavailable.
        foreach (MutationType type in Enum.GetValues<MutationType>())
            selector.AvailableMutations.TryAdd(type, false);
    }

    /// <summary>Opens the settings scene over the editor scene, with its interface and toolbox, as MainMenu.OpenSettingsMenu does; the menu, with its rule menus' prefabs, has started.</summary>
    private static LevelSettingsMenu OpenSettings()
    {
        // One entry per CursorType, each with a null sprite, registered under the path it is
        // loaded from.
        var cursors = ScriptableObject.CreateInstance<CursorsAsset>();
        cursors.Cursors = new CursorpriteDictionary();
        foreach (CursorType cursor in Enum.GetValues<CursorType>())
            cursors.Cursors.Add(cursor, null);
        Resources.Register("Assets/CursorSprites", cursors);
        if (UnityEngine.Object.FindObjectOfType<LevelEditorUi>() == null) // kept through the editor scene's loads
            Create<LevelEditorUi>("LevelEditorUi", null, ("group", new GameObject("Group").AddComponent<CanvasGroup>()), ("containers", new GameObject[0]));
        Menu(typeof(Toolbox), null);

        // The frame lets the additive load finish, so the scene can be found by name and made
        // active; objects created afterwards go into it.
        SceneManager.LoadScene("EditorSettingScene", LoadSceneMode.Additive);
        EngineLoop.Frame();
        SceneManager.SetActiveScene(SceneManager.GetSceneByName("EditorSettingScene"));
        var rules = ScriptableObject.CreateInstance<ChallengeRulesAsset>();
        rules.Prefabs = new ChallengeRulesPrefabs();
        var prefabs = new GameObject("RulePrefabs");
        // Kept inactive so the rule-menu prefabs built under it don't start like live menus.
        prefabs.SetActive(false);
        // Each concrete ChallengeMenu subclass is keyed by the name of the first generic argument
        // of its direct base type; a menu whose base is generic over TimingRule is keyed
        // "TimingRule".
        foreach (Type type in typeof(ChallengeMenu).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(ChallengeMenu)) && !t.IsAbstract))
            rules.Prefabs.Add(type.BaseType.GetGenericArguments()[0].Name, (ChallengeMenu)Menu(type, prefabs.transform));
        var menu = (LevelSettingsMenu)Menu(typeof(LevelSettingsMenu), null, ("rulePrefabs", rules));
        // A frame so the menu and its rule prefabs have started before the test uses them.
        EngineLoop.Frame();
        return menu;
    }

    /// <summary>Closes the settings scene as its Quit button does.</summary>
    private static void Close(LevelSettingsMenu menu)
    {
        menu.Quit();
        EngineLoop.Frame();
    }
}
