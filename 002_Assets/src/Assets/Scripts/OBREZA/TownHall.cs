/*
 * Keeps the most recently awakened town hall in a static instance, exposes its map level and a
 * newly built default map object, and starts a three-step tutorial on the first click.
 */
using UnityEngine;

namespace OBREZA {
	public class TownHall : MonoBehaviour {
		public static TownHall instance { get; private set;}

		public static MapObject initialMapObject {
			get {
				MapObject	mapObject		= new MapObject( 8 );

				mapObject.idString			= "town_hall";
				mapObject.x					= 20;
				mapObject.y					= 20;
				mapObject.constructionTime	= 0;
				mapObject.level				= 1;
				return mapObject;
			}
		}
		
		/// <summary>
		/// Returns 0 when there is no instance, grid object or map object.
		/// </summary>
		public static int level {
			get {
				int		result		= 0;
				if( instance ) {
					GridObject	gridObject	= instance.GetComponent <GridObject>();
					if( gridObject ) {
						MapObject	mapObject	= gridObject.mapObject;
						if( mapObject ) {
							result		= mapObject.level;
						}
					}
				}
				return result;
			}
		}

		private void Awake () {
			instance			= this;
		}

		private void OnClick() {
			// The flag is set right after the tutorial starts, so the tutorial plays only once.
			if (Game.instance.GetFlag ("townhallTutorial") == null) {
				Tutorial.DoTutorialSeries ("townhall", 3);
				Game.instance.SetFlag("townhallTutorial");
			}
		}
	}
}
