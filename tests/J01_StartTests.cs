using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class J01_StartTests
{
    [Fact]
    public void J1_StartTheGame()
    {
        World.Start();
        SceneManager.LoadScene(0);
        Assert.True(GameHost.RunUntil(() => GameObject.Find("HomePage")));
        // Scene 1 waits, preloaded, until Continue.
        World.Frames(30);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        GameHost.Find<StartSceneManager>().Continue();
        Assert.True(GameHost.RunUntil(() => SceneManager.GetActiveScene().buildIndex == 1));
        Assert.True(World.Find<LoadingSceneManager>().GetComponent<Animation>().isPlaying);
        Assert.False(World.Resolve<PlayerManager>().gameData.bPlayStartMovie);
        // The intro's end event loads the game scene, whose Start publishes UpdateView.
        Assert.True(GameHost.RunUntil(() => World.Find<GameSceneManager>(), 1200));
        World.Frames(2);
        var levels = World.Find<SelectLevelRootManager>().transform.Find("Mask/root/Page1");
        Assert.NotNull(levels.Find("2").GetComponent<UnityEngine.UI.Image>().material);
        Assert.False(levels.Find("2/imgPass").gameObject.activeSelf);
        // The first start only arms the TG panel rule.
        Assert.True(World.Resolve<PlayerManager>().gameData.bShowTGPanel);
    }
}
