/*
 * Walks the main menu scene from the splash screens to loading the race, and checks the quit
 * button. A panel counts as shown when an active object of that name is found, because Named
 * searches only active transforms.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests
{
    static bool Shown(string panel) => Play.Named(panel) != null;

    [Fact]
    public void SplashesThenAnyKeyThenMenuChoicesLoadTheRace()
    {
        var play = new Play("MainMenu");
        Assert.True(Shown("SplashStudio"));
        // Space during the first splash does not open the menu: 2.5 s later the second splash
        // shows, and the menu appears only after a key is pressed on the prompt that follows.
        play.Run("press Space", "wait 2.5");
        Assert.True(Shown("SplashSchool"));
        Assert.False(Shown("MainMenu"));
        play.Run("wait 2.5");
        Assert.True(Shown("PressAnyKey"));
        play.Run("press Space");
        Assert.True(Shown("MainMenu"));
        play.Run("call Btn_PlayClicked", "call Btn_BackToMain");
        Assert.True(Shown("MainMenu"));
        play.Run("call Btn_PlayClicked", "call Btn_ModeSelected false");
        Assert.True(Shown("TrackSelect"));
        play.Run("call Btn_TrackSelected 2");
        Assert.True(Shown("CharacterSelect"));
        play.Run("call Btn_CharacterSelected 1", "wait 0.1");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.NotNull(Play.Find<StartManager>());
    }

    [Fact]
    public void QuitEndsTheGame()
    {
        var play = new Play("MainMenu");
        play.Run("wait 5", "press Return", "call Btn_QuitGame");
        Assert.True(Application.isQuitting);
    }
}
