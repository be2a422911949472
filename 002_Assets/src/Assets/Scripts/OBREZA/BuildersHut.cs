// The builder's hut: a new village starts with one beside the town hall.
using UnityEngine;

namespace OBREZA {
	public class BuildersHut : MapObjectController {
		public static MapObject initialMapObject {
			get {
				MapObject	mapObject		= new MapObject( 0 );

				mapObject.idString			= "builders_hut";
				mapObject.x					= 26;
				mapObject.y					= 20;
				mapObject.constructionTime	= 0;
				mapObject.level				= 1;
				return mapObject;
			}
		}
	}
}
