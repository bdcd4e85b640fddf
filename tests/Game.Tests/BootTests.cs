using System.IO;
using UnityEngine;
using Xunit;

public class BootTests
{
	[Fact]
	public void FirstRunPicksASkinAndReachesTheMainMenuWithASave()
	{
		TestGame.Fresh();
		TestGame.BootToMainMenu();

		Assert.Equal("Maximus", PersistentPlayerData.Instance.PlayerSkin);
		Assert.True(File.Exists(Path.Combine(TestGame.SaveFolder, "lol.cat")));

		// The second start finds the save: no picker, straight to the main menu with the same skin.
		TestGame.Restart();
		Application.LoadLevel("Loader");
		Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "MainMenu" && MenuManager.Instance.TopMenu is NGUIMainMenu, 3000));
		Assert.Equal("Maximus", PersistentPlayerData.Instance.PlayerSkin);
	}
}
