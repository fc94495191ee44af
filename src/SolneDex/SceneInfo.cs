/*
 * Defines the base settings passed to scene loads and maps each scene type to its Unity scene
 * name, returning null for None.
 */
using UnityEngine;

namespace SolneDex{
public class SceneSettings
{
	public SceneSettings ()
	{
	}
}


public class SceneInfo
{
	public enum Type {
		None,
		Level,
		GamePlay,
		MainMenu,
	}

	public static string SceneTypeToName(Type type) {
		switch (type) {
		case Type.GamePlay:
			return "GamePlayScene";
		case Type.Level:
			return "LevelScene";
		case Type.MainMenu:
			return "MainMenuScene";
		}
		return null;
	}

	public SceneInfo ()
	{
	}
}
}
