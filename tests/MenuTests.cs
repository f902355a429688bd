/*
 * Checks the title screen, the menu buttons, the two stories and the in-game option and developer
 * screens by building each scene by hand, sending mouse messages such as OnMouseUpAsButton with
 * SendMessage, and advancing time with Level.Run or Application.Step. Loading is driven through
 * Application.SetStreamProgress: a scene streamed below 1 keeps the load waiting, so the tests can
 * read the loading text and the veil before Application.loadedLevel changes. Saved progress lives
 * in PlayerPrefs under maxLevel, which the buttons and the options screen read and write.
 */
using UnityEngine;
using Xunit;

// The title, the menus, the stories and the in-game screens.
public class MenuTests {
    /// <summary>
    /// The idle text colour of a button; hovering is expected to turn it white and leaving to bring
    /// this back.
    /// </summary>
    static readonly Color Grey = new Color(0.44f, 0.43f, 0.38f);

    /// <summary>
    /// Builds the button on an object that already has a GUIText and gives it a veil at alpha 0.2
    /// and a loading text. It then steps one 0.02 s frame before returning it.
    /// </summary>
    static T Button<T>() where T : Buttons {
        GameObject lGo = new GameObject("Button");
        lGo.AddComponent<GUIText>();
        T lButton = lGo.AddComponent<T>();
        lButton.BlackVeil = Level.Make("Veil", Vector3.zero, null).AddComponent<GUITexture>();
        lButton.BlackVeil.color = new Color(0, 0, 0, 0.2f);
        lButton.LoadingTxt = Level.Make("Loading", Vector3.zero, null).AddComponent<GUIText>();
        Application.Step(0.02f);
        return lButton;
    }

    /// <summary>
    /// Clicks by sending OnMouseUpAsButton, runs pSeconds and returns Application.loadedLevel; the
    /// tests read -1 as no scene loaded yet.
    /// </summary>
    static int Click(Component pButton, float pSeconds) {
        pButton.gameObject.SendMessage("OnMouseUpAsButton");
        Level.Run(pSeconds);
        return Application.loadedLevel;
    }

    [Fact]
    public void TitleFadesInPlaysWhitensFadesOutThenLoadsSceneOne() {
        Application.Reset();
        StartScreenBall lTitle = new GameObject("Ball").AddComponent<StartScreenBall>();
        lTitle.gameObject.AddComponent<AudioSource>().clip = Level.Clip("title");
        lTitle.BallRenderer = lTitle.gameObject.AddComponent<MeshRenderer>();
        lTitle.Team = new GameObject("Team").AddComponent<GUIText>();
        lTitle.Sphere = new GameObject("Sphere").AddComponent<GUIText>();
        lTitle.LoadingText = new GameObject("Loading").AddComponent<GUIText>();
        lTitle.BlackVeil = new GameObject("Veil").AddComponent<GUITexture>();
        lTitle.BlackVeil.color = new Color(0, 0, 0, 0);
        lTitle.TimeToWhite = 6;
        // Scene 1 streamed only halfway holds the load: at 9.5 s the text reads 50 and nothing is
        // loaded. Once streaming reaches 1, the veil darkens and scene 1 loads within 1.2 s.
        Application.SetStreamProgress(1, 0.5f);
        Level.Run(1.5f);
        Assert.Equal(0.5f, lTitle.Sphere.material.color.a, 1);
        Assert.Empty(lTitle.audio.played);
        Level.Run(2.5f);
        Assert.Single(lTitle.audio.played);
        Level.Run(2.5f);
        Assert.Equal(0.5f, lTitle.Team.material.color.a, 1);
        Assert.Equal(0.5f, lTitle.LoadingText.material.color.a, 1);
        Assert.Equal(1, lTitle.BallRenderer.material.GetColor("_diffusecolor").r);
        Assert.Equal(-0.5f, lTitle.transform.position.z, 3);
        Level.Run(3);
        Assert.Equal("Loading : 50", lTitle.LoadingText.text);
        Assert.Equal(-1, Application.loadedLevel);
        Application.SetStreamProgress(1, 1);
        Level.Run(1.2f);
        Assert.Equal(1, lTitle.BlackVeil.color.a, 1);
        Assert.Equal(1, Application.loadedLevel);
    }

    [Fact]
    public void ButtonsWhitenOnHoverAndGreyOnExitAndReenable() {
        Application.Reset();
        CreditButton lButton = Button<CreditButton>();
        Assert.Equal(Grey, lButton.guiText.material.color);
        lButton.gameObject.SendMessage("OnMouseOver");
        Assert.Equal(Color.white, lButton.guiText.material.color);
        lButton.gameObject.SendMessage("OnMouseExit");
        Assert.Equal(Grey, lButton.guiText.material.color);
        lButton.gameObject.SendMessage("OnMouseOver");
        // Switching the object off and on while it is hovered is expected to bring back the grey.
        lButton.gameObject.active = false;
        lButton.gameObject.active = true;
        Assert.Equal(Grey, lButton.guiText.material.color);

        // Right after Application.Reset, a ContinueButton is expected to stay black even on hover.
        ContinueButton lContinue = Button<ContinueButton>();
        lContinue.gameObject.SendMessage("OnMouseOver");
        Assert.Equal(new Color(0, 0, 0), lContinue.guiText.material.color);
    }

    [Fact]
    public void NewGameWritesTheSaveAndLoadsSceneThreeOrAsksFirst() {
        Application.Reset();
        NewGameButton lButton = Button<NewGameButton>();
        Assert.True(Screen.showCursor);
        Application.SetStreamProgress(3, 0.42f);
        // Scene 3 streamed at 0.42 holds the load. After 1 s the save is written as maxLevel 0,
        // the text reads 42 and the veil is dark, with nothing loaded yet.
        Assert.Equal(-1, Click(lButton, 1));
        Assert.Equal(0, PlayerPrefs.GetInt("maxLevel", -1));
        Assert.Equal("Loading : 42", lButton.LoadingTxt.text);
        Assert.Equal(1, lButton.BlackVeil.color.a, 1);
        Application.SetStreamProgress(3, 1);
        Level.Run(0.2f);
        Assert.Equal(3, Application.loadedLevel);

        lButton.Menu = new GameObject("Menu");
        lButton.Confirmation = new GameObject("Confirmation");
        lButton.Confirmation.active = false;
        // With a save past the start (maxLevel 2), the click is expected to hide the menu and show
        // the confirmation instead of loading.
        PlayerPrefs.SetInt("maxLevel", 2);
        Click(lButton, 0.2f);
        Assert.False(lButton.Menu.active);
        Assert.True(lButton.Confirmation.active);
    }

    [Fact]
    public void YesResetsTheSaveAndNoShowsTheMenuAgain() {
        Application.Reset();
        YesButton lYes = Button<YesButton>();
        PlayerPrefs.SetInt("maxLevel", 5);
        // Yes starts over: maxLevel drops from 5 to 0 and scene 3 loads. No loads nothing, swaps
        // the confirmation for the menu and keeps the save at 5.
        Assert.Equal(3, Click(lYes, 1));
        Assert.Equal(0, PlayerPrefs.GetInt("maxLevel"));
        Assert.Equal(1, lYes.BlackVeil.color.a, 1);

        Application.Reset();
        NoButton lNo = new GameObject("No").AddComponent<NoButton>();
        lNo.Menu = new GameObject("Menu");
        lNo.Menu.active = false;
        lNo.Confirmation = new GameObject("Confirmation");
        PlayerPrefs.SetInt("maxLevel", 5);
        Assert.Equal(-1, Click(lNo, 1));
        Assert.True(lNo.Menu.active);
        Assert.False(lNo.Confirmation.active);
        Assert.Equal(5, PlayerPrefs.GetInt("maxLevel"));
    }

    [Fact]
    public void ContinueLoadsTheSavedLevelPlusFour() {
        Application.Reset();
        ContinueButton lButton = Button<ContinueButton>();
        Assert.Equal(new Color(0, 0, 0), lButton.guiText.material.color);
        Assert.Equal(-1, Click(lButton, 1));
        PlayerPrefs.SetInt("maxLevel", 2);
        // The scene loaded is maxLevel + 4, so a save of 2 loads scene 6; right after a reset the
        // click loads nothing.
        Assert.Equal(6, Click(lButton, 1));
    }

    [Fact]
    public void CreditsLoadSceneTwoAndBackLoadsSceneOne() {
        Application.Reset();
        CreditButton lCredits = Button<CreditButton>();
        Assert.Equal(2, Click(lCredits, 1));
        Assert.Equal(1, lCredits.BlackVeil.color.a, 1);
        Assert.Equal(1, Click(Button<BackToMenu>(), 1));
    }

    static T Story<T>() where T : MonoBehaviour {
        T lStory = new GameObject("Story").AddComponent<T>();
        lStory.gameObject.AddComponent<AudioSource>();
        GUIText lText = new GameObject("Text").AddComponent<GUIText>();
        GUITexture lVeil = new GameObject("Veil").AddComponent<GUITexture>();
        // The fields are set by name through reflection, so T only needs public fields called
        // LoadingTxt and BlackVeil. If one is missing, GetField returns null and SetValue throws.
        typeof(T).GetField("LoadingTxt").SetValue(lStory, lText);
        typeof(T).GetField("BlackVeil").SetValue(lStory, lVeil);
        return lStory;
    }

    [Fact]
    public void IntroTellsTheStoryThenLoadsSceneFourOrSkips() {
        Application.Reset();
        StoryAutmaton lStory = Story<StoryAutmaton>();
        lStory.BallArrived = Level.Clip("ball");
        lStory.Door = Level.Clip("door");
        lStory.DoorClosed = Level.Clip("door closed");
        MusiquePlayer.instance.audio.volume = 0.5f;
        // Expected timeline: the ball sound by 3.1 s, the first line by 7.1 s, and the door sound
        // with the building line by 45.1 s. By 51.1 s the music is silent, the cursor locked,
        // scene 4 loaded and the door-closed sound played.
        Level.Run(3.1f);
        Assert.Equal("ball", lStory.audio.played[0].name);
        Level.Run(4);
        Assert.StartsWith("A dull sound.", lStory.LoadingTxt.text);
        Level.Run(38);
        Assert.Equal("door", lStory.audio.played[1].name);
        Assert.StartsWith("I approach the building", lStory.LoadingTxt.text);
        Level.Run(6);
        Assert.Equal(0, MusiquePlayer.instance.audio.volume, 1);
        Assert.True(Screen.lockCursor);
        Assert.Equal(4, Application.loadedLevel);
        Assert.Equal(1, lStory.BlackVeil.color.a, 1);
        Assert.Equal("door closed", lStory.audio.played[2].name);

        Application.Reset();
        SkipButton lSkip = Button<SkipButton>();
        lSkip.Story = lStory = Story<StoryAutmaton>();
        Application.SetStreamProgress(4, 0.3f);
        // Scene 4 streamed at 0.3 holds the load while the button shows the progress. Once
        // streaming is complete, a second click loads it and the label goes back to Skip.
        Assert.Equal(-1, Click(lSkip, 0.5f));
        Assert.Equal("Loading 30", lSkip.guiText.text);
        Application.SetStreamProgress(4, 1);
        Assert.Equal(4, Click(lSkip, 1.2f));
        Assert.Equal("Skip", lSkip.guiText.text);
        // Ten more seconds would cover the story's first sound at 3.1 s, so an empty played list
        // shows the skipped story did not run on.
        Level.Run(10);
        Assert.Empty(lStory.audio.played);
    }

    [Fact]
    public void EndingPlaysItsMusicAndLinesThenLoadsSceneOneOrSkips() {
        Application.Reset();
        EndStoryAutomaton lEnd = Story<EndStoryAutomaton>();
        lEnd.Clip = new AudioClip("ending", 60);
        lEnd.LancerBall = Level.Clip("throw");
        // Expected timeline: the ending music at volume 0.5 within 0.1 s and the throw sound by
        // 31.6 s. By 43.6 s the last line has faded to alpha 0 and scene 1 is loaded.
        Level.Run(0.1f);
        Assert.Equal("ending", MusiquePlayer.instance.audio.clip.name);
        Assert.Equal(0.5f, MusiquePlayer.instance.audio.volume);
        Level.Run(31.5f);
        Assert.Equal("throw", lEnd.audio.played[0].name);
        Level.Run(12);
        Assert.Equal("I throw me the sphere...", lEnd.LoadingTxt.text);
        Assert.Equal(0, lEnd.LoadingTxt.material.color.a, 1);
        Assert.Equal(1, Application.loadedLevel);

        Application.Reset();
        SkipEndButton lSkip = Button<SkipEndButton>();
        lSkip.mAutomaton = lEnd = Story<EndStoryAutomaton>();
        // Skipping is expected to load scene 1 and to disable the automaton it was given.
        Assert.Equal(1, Click(lSkip, 1.2f));
        Assert.False(lEnd.enabled);
    }

    static OptionsScreen Options(int pMaxLevel) {
        Level lLevel = Level.Build(false);
        PlayerPrefs.SetInt("maxLevel", pMaxLevel);
        // Runs 1.2 s before pressing Escape, then looks up the options screen as a component on
        // the player.
        Level.Run(1.2f);
        Level.Press(KeyCode.Escape);
        return lLevel.Player.GetComponent<OptionsScreen>();
    }

    // The click's pass, then the pass that shows its result.
    static void Gui(string pClick) {
        GUILayout.Click(pClick);
        Application.Step(0.02f);
        Application.Step(0.02f);
    }

    [Fact]
    public void OptionsPauseSetAndSaveThePreferencesAndListTheLevels() {
        OptionsScreen lOptions = Options(2);
        Assert.Equal(0, Time.timeScale);
        Assert.False(Screen.lockCursor);
        Assert.False(lOptions.mController.enabled);
        // The level list goes up to maxLevel + 1, capped at Level 6: a save of 2 lists Level 3 but
        // not 4, and a save of 9 lists Level 6 but not 7.
        Assert.Contains("Level 3", GUILayout.shown);
        Assert.DoesNotContain("Level 4", GUILayout.shown);
        GUILayout.Set("Mouse sensitivity : ", 0.8f);
        GUILayout.Set("Inverse Axe : ", true);
        GUILayout.Set("Crosshair : ", true);
        Gui("Fast");
        Gui("Return to game");
        Assert.True(lOptions == null);
        Assert.Equal(1, Time.timeScale);
        Assert.True(Screen.lockCursor);
        Assert.Equal(0.8f, PlayerPrefs.GetFloat("mousesensitivity", 0));
        Assert.Equal(1, PlayerPrefs.GetInt("inverseY"));
        Assert.Equal(1, PlayerPrefs.GetInt("crosshair"));
        Assert.Equal(1, PlayerPrefs.GetInt("quality"));

        lOptions = Options(9);
        Assert.Contains("Level 6", GUILayout.shown);
        Assert.DoesNotContain("Level 7", GUILayout.shown);
        Gui("Level 2");
        Assert.Equal(5, Application.loadedLevel);
        Application.Step(0.02f);
        Assert.True(lOptions == null);
        // lOptions still refers to the destroyed component, so its mController field can be read
        // after the == null check; the controller is expected to be on again.
        Assert.True(lOptions.mController.enabled);

        lOptions = Options(0);
        Gui("Exit game");
        // Exit game first asks for confirmation; No goes back to the main options and Yes quits.
        Assert.Contains("Quit? Sure?", GUILayout.shown);
        Gui("No");
        Assert.Contains("Return to game", GUILayout.shown);
        Gui("Exit game");
        Gui("Yes");
        Assert.True(Application.hasQuit);
        Level.Press(KeyCode.F1);
        Assert.True(lOptions == null);

        // A player with no crosshair starts, and its options leave that toggle out and save.
        Level lLevel = Level.Build(false);
        lLevel.Player.CrossHair = null;
        Level.Run(1.2f);
        Level.Press(KeyCode.Escape);
        Assert.DoesNotContain("Crosshair : ", GUILayout.shown);
        Gui("Return to game");
        Assert.True(lLevel.Player.enabled);
    }

    [Fact]
    public void DeveloperScreenListsEveryScene() {
        Level lLevel = Level.Build(false);
        Level.Run(1.2f);
        // F12 is expected to open and close the developer screen, pausing time while it is open
        // and listing every scene from 0 to 9.
        Level.Press(KeyCode.F12);
        Assert.Equal(0, Time.timeScale);
        Assert.Contains("Level 0", GUILayout.shown);
        Assert.Contains("Level 9", GUILayout.shown);
        Level.Press(KeyCode.F12);
        Assert.Equal(1, Time.timeScale);
        Assert.True(lLevel.Player.enabled);

        Level.Press(KeyCode.F12);
        Gui("Level 7");
        Application.Step(0.02f);
        // Unlike the options list, where Level 2 loaded scene 5, the developer list loads scene 7
        // for Level 7 and removes its DevScreen.
        Assert.Equal(7, Application.loadedLevel);
        Assert.Null(lLevel.Player.GetComponent<DevScreen>());
        Assert.Equal(1, Time.timeScale);
    }
}
