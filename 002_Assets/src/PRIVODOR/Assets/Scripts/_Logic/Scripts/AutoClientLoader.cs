/*
 * Additively loads the LoadingGui scene at startup when no LevelLoader instance exists yet.
 */
using UnityEngine;

public class AutoClientLoader : MonoBehaviour 
{
	void Start()
	{
		if( LevelLoader.instance == null ) {
			Application.LoadLevelAdditive( "LoadingGui" );
		}
	}
}
