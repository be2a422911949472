/*
 * A PanelController subclass whose Start and Update bodies are empty, so it adds no behaviour of
 * its own.
 */
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using UnityEngine;

public class RaidBattlePanel : PanelController
{
	void Start()
    {
    }

	void Update()
	{
    }
}
