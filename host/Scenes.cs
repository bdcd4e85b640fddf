using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the scene files would hold: each scene's root objects, each root one GameObject with these
/// components, and the prefabs placed in it whose field values the scene
/// gives (src/Resources). Other serialized references are left to the engine stand-in's
/// placeholders.
/// </summary>
public static class Scenes
{
	/// <summary>The start levels and tiles named by StartLevelTable, Saga and ProceduralTileUniverse.</summary>
	public static readonly string[] StartLevels = { "Start_Tutorial", "Start_Meadow", "Start_Bridge", "Start_Meadow_Winter", "Start_Bridge_Winter", "Start_Mammoth", "Saga_Start" };
	public static readonly string[] Tiles = { "Warmup_A", "Warmup_B", "Warmup_A_Winter", "Warmup_B_Winter", "Tile_Forest_A", "Tile_Forest_B", "Tile_Winter_A", "Saga_Tile_A" };

	public static void Register()
	{
		var scenes = EngineHost.Scenes;
		scenes.Clear();
		EngineHost.ScenePrefabs.Clear();
		scenes["Loader"] = Roots(new[] { typeof(Loader) });
		scenes["MainMenu"] = Roots(new[] { typeof(Camera), typeof(CameraTransitionManager), typeof(MainCameraTag) }, new[] { typeof(Intro) });
		EngineHost.ScenePrefabs["MainMenu"] = new List<string> { "NGUIMainMenu" };
		scenes["Book"] = Roots(new[] { typeof(Camera), typeof(MainCameraTag) });
		EngineHost.ScenePrefabs["Book"] = new List<string> { "BookRoot" };
		scenes["ShopItemAsyncLoader"] = Roots();
		foreach (string level in StartLevels)
		{
			scenes[level] = Roots(new[] { typeof(HUDBatcher), typeof(MeshFilter), typeof(MeshRenderer) },
			                      new[] { typeof(LevelBase) });
			// The camera dolly pitched down at the player, MaxAxeGame with its GameHUD and AudioSource,
			// and the streaming manager with its walk-speed curve.
			EngineHost.ScenePrefabs[level] = new List<string> { "GameCamera", "StartLevelRoot", "ProceduralStreamingRoot" };
		}
		scenes["Start_Tutorial"].Add(new[] { typeof(TutorialHand) });
		scenes["Start_Tutorial"].Add(new[] { typeof(TutorialDamageReporter) });
		EngineHost.ScenePrefabs["Start_Tutorial"].Add("TutorialRoot");
		EngineHost.ScenePrefabs["Start_Mammoth"].Add("RunningMountStartTrigger");
		foreach (string tile in Tiles)
		{
			scenes[tile] = Roots(new[] { typeof(LevelBase) });
		}
	}

	static List<Type[]> Roots(params Type[][] inRoots)
	{
		return new List<Type[]>(inRoots);
	}
}

/// <summary>The scene's tag on its main camera, so that Camera.main finds it.</summary>
public class MainCameraTag : MonoBehaviour
{
	void Awake()
	{
		gameObject.tag = "MainCamera";
	}
}
