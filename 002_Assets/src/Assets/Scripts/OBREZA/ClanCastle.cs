// The clan castle: a new village starts with it in ruins (level 0) beside the town hall.
using UnityEngine;

namespace OBREZA {
	public class ClanCastle : MapObjectController {
		[SerializeField]
		Hero heroPrefab;

		Hero spawnedHero;

		public static MapObject initialMapObject {
			get {
				MapObject	mapObject		= new MapObject( 0 );

				mapObject.idString			= "clan_castle";
				mapObject.x					= 15;
				mapObject.y					= 20;
				mapObject.constructionTime	= 0;
				mapObject.level				= 0;
				return mapObject;
			}
		}

		// The map editor set the hero defending from the castle (its metadata): show it standing there.
		public void OnSelectedHero() {
			spawnedHero = HeroAltar.ShowHero(spawnedHero, heroPrefab, HeroAltar.MetadataHero(mapObject), this, false);
		}
	}
}
