/*
 * Gives abilities the SpawnPool named poolName, fetched from PoolManager on first access and
 * cached; later changes to poolName are not picked up.
 */
using PathologicalGames;
using UnityEngine;

public class SpawnPoolAbility : BaseAbility
{
	public string poolName = "main";
	public string prefabName = "arrow";
	
	SpawnPool _pool = null;
	public SpawnPool pool
	{
		get 
		{
			if (_pool == null)
			{
				_pool = PoolManager.Pools[poolName];
			}
			return _pool;
		}
	}
}
