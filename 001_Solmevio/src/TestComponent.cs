/*
 * On start, if FileUtility finds no saved GameData.dat, the bundled game data asset is written to
 * local storage under the name field.
 */
using UnityEngine;
using Solmevio.Utils;

public class TestComponent : MonoBehaviour 
{

	//----------------------------------------------------- MEMBERS
	public string sPath = "GameSettings/GameData.db";
	public string name  = "GameData.dat";
	//----------------------------------------------------- UNITY METHODS
	private void Start()
	{

		Object xmlDefinitions = Resources.Load("GameSettings/ServerDefs.xml");


		if(FileUtility.LoadFile(GameDataDownloader.FILES.GameData.ToString()+ ".dat") == null)
		{


			Debug.LogError("baixa");
			// ChangeExtension with null strips the extension, turning GameSettings/GameData.db
			// into GameSettings/GameData, the form Resources.Load takes.
			TextAsset bindata= (TextAsset)Resources.Load (System.IO.Path.ChangeExtension(sPath, null), typeof(TextAsset));
			FileUtility.SaveFile(name , bindata.bytes); 
		}
		
	}
	//-----------------------------------------------------
	private void Update()
	{
	
	}
}
