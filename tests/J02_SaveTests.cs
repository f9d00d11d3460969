using UnityEngine;
using Xunit;

public class J02_SaveTests
{
    [Fact]
    public void J2_SaveAndRestore()
    {
        World.Start();
        World.Frames(1);
        var pm = World.Resolve<PlayerManager>();
        var sh = World.Resolve<SaveHandler>();
        pm.gameData.passMaxLevelIndex = 4;
        pm.gameData.SaveData();
        var volume = sh.SystemTitles.BackgroundMusicVolumeTitle;
        sh.SetValue(volume, 0.25f);
        Assert.Equal(0.25f, sh.GetValue(volume, 1f));

        // A restart of the program on the same folder: a new SaveHandler on the same database.
        World.Start(Application.persistentDataPath);
        World.Frames(1);
        Assert.Equal(4, World.Resolve<PlayerManager>().gameData.passMaxLevelIndex);
        Assert.Equal(1f, World.Resolve<SaveHandler>().GetValue(volume, 1f));
    }
}
