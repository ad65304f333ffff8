/*
 * Loads a theme icon texture from Resources by appending the name to a fixed path prefix,
 * returning null if none exists.
 */
using UnityEngine;
using Solmevio;
using Solmevio.Spawnpool;

public static class QuizTextureFactory
{
	private static SpawnPool m_pFactoryPool;

	public static Texture2D GetThemeTexture(string sName)
	{
		string _sFolder = "Images/ThemesIcons/Sprite_Theme";
		Texture2D _t2dTexture = Resources.Load(_sFolder + sName, typeof(Texture2D)) as Texture2D;
		if (_t2dTexture != null)
		{
			return _t2dTexture;
		}

		return null;
	}
}
