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
	}
}
