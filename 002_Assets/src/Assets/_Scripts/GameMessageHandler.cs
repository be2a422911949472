/*
 * Feeds server messages into the shared Game state. Start registers one handler per message type
 * with GameClient. Each handler reads fields from the forwarded GSData and writes counters,
 * resources or parsed JSON into Game.instance. Handlers receive data only after Start has run, and
 * they rely on Game.instance and the fields they read being present.
 */
using UnityEngine;
using System;
using GameSparks.Core;
using SimpleJSON;

public class GameMessageHandler : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        GameClient.SubscribeEvent(CurrencyUpdate, "gold");
        GameClient.SubscribeEvent(CurrencyUpdate, "elixir");
        GameClient.SubscribeEvent(CurrencyUpdate, "darkElixir");
        GameClient.SubscribeEvent(CurrencyUpdate, "gems");
        GameClient.SubscribeEvent(CurrencyUpdate, "medals");
        GameClient.SubscribeEvent(CurrencyUpdate, "exp");
        
        GameClient.SubscribeEvent(ItemUpdate, "item");
        GameClient.SubscribeEvent(ExchangeUpdate, "medalExchangeData");
        
        GameClient.SubscribeEvent(DailyGachaUpdate, "dailyGacha");
        GameClient.SubscribeEvent(CollectCharacter, "collectCharacter");
        GameClient.SubscribeEvent(CampaignData, "campaignData");
        GameClient.SubscribeEvent(ActiveEvents, "GET_ACTIVE_EVENTS");
        GameClient.SubscribeEvent(EarnedAchievement, "EarnedAchievement");
        
        
        GameClient.SubscribeEvent(NewCombatMail, "Mail");
        GameClient.SubscribeEvent(DisconnectForMaintenance, "Maintenance");
    }
    
    /// <summary>
    /// Outside a battle (neither controller instance exists), this flags the level loader and
    /// disconnects at once. During a battle, it only sets the Game maintenance flag.
    /// </summary>
    public void DisconnectForMaintenance(GSData data) 
    {
        
        if (OnlineBattleController.instance == null && SingleplayerController.instance == null)
        {
            LevelLoader.instance.disconnectForMaintenance = true;
            
            GS.Disconnect();
        }
        else
        {
            Game.instance.maintenance = true;
        }
    }
    
    public void NewCombatMail(GSData data) 
    {
        // Counted for every mail, including mail types the switch does not handle.
        ++Game.instance.noticeNewMail;
        
        string mailType = data.GetString("mailType");
        
        // The "message" object is re-parsed with SimpleJSON, so the mail lists hold JSONNode
        // values.
        string messageAsString 	= data.GetObject("message").JSON;
        JSONNode mail = JSON.Parse(messageAsString);
        switch(mailType){
        case "TextMessage":
            // Text and gift mail only set MailPanel.forceGet.
            MailPanel.forceGet = true;
            break;
        case "CombatMessage":
            
            
            string combatType	 	= mail["combatType"].Value;
            // Any combatType other than "attack" is treated as defense and is also added to the
            // new-defense list.
            if(combatType.Equals("attack")){
                Game.instance.attackMails.Add(mail);
            } else {
                Game.instance.defenseMails.Add(mail);
                Game.instance.newDefenseMails.Add(mail);
            }
            break;
        case "GiftMessage":
            MailPanel.forceGet = true;
            break;
        }
    }
    
    public void EarnedAchievement(GSData data) 
    {
        Game.instance.noticeEarnArchivement++;
    }
    
    public void CampaignData(GSData data) 
    {
        GSData campData = data.GetObject("campaignData");
        Game.instance.campaignData = JSON.Parse(campData.JSON);
    }
    
    public void ActiveEvents(GSData data)
    {
        Game.instance.activeEvents = JSON.Parse(data.JSON)["events"].AsArray;
    }
    
    public void CollectCharacter(GSData data)
    {
        string rank = data.GetString("rankId");
        // .Value on the nullable requires a "count" field; an unknown rank is ignored.
        int num = data.GetInt("count").Value;
        switch(rank){
        case "R":
            Game.instance.collectedHeroesR = num;
            break;
        case "SR":
            Game.instance.collectedHeroesSR = num;
            break;
        case "SSR":
            Game.instance.collectedHeroesSSR = num;
            break;
        }
    }
    
    public void ExchangeUpdate(GSData data)
    {
        // A missing "value" leaves the potion count unchanged; a "value" without the potion key
        // resets the count to 0.
        if(data.ContainsKey("value")){
            
            GSData excData = data.GetObject ("value");
            
            // potion
            if(excData.ContainsKey("hero_restore_potion")){
                int racespar = excData.GetInt("hero_restore_potion").Value;
                Game.instance.exchangedPotions = racespar;
            } else {
                Game.instance.exchangedPotions = 0;
            }
        }
    }
    
    public void CurrencyUpdate(GSData data)
    {
        // The type is lowercased so "darkElixir" matches "darkelixir". The three storage resources
        // also call FillStorage. Medals and exp are truncated, so 12.9 becomes 12.
        string type = data.GetString ("type").ToLower ();
        float value = data.GetFloat ("value").Value;
        switch (type) 
        {
        case "gold":
            Game.instance.gold = value;
            Game.instance.FillStorage(ResourceType.Gold);
            break;
        case "elixir":
            Game.instance.elixir = value;
            Game.instance.FillStorage(ResourceType.Elixir);
            break;
        case "darkelixir":
            Game.instance.darkElixir = value;
            Game.instance.FillStorage(ResourceType.DarkElixir);
            break;
        case "gems":
            Game.instance.gems = value;
            break;
        case "medals":
            Game.instance.medals = (int)value;
            break;
        case "exp":
            Game.instance.exp = (int)value;
            break;
        }
    }
    
    public void ItemUpdate(GSData data)
    {
        // Item codes are compared in lowercase; other codes are ignored.
        string type = data.GetString ("shortCode").ToLower ();
        int num = data.GetInt("quantity").Value;
        switch (type) 
        {
        case "hero_restore_potion":
            Game.instance.revivePotion = num;
            break;
            
        case "gacha_premium_ticket":
            Game.instance.gachaTickets = num;
            break;
        case "gacha_ssr_ticket":
            Game.instance.gachaSSRTickets = num;
            break;
        case "gacha_sr_ticket":
            Game.instance.gachaSRTickets = num;
            break;
        }
    }
    
    public void DailyGachaUpdate(GSData data)
    {
        Debug.Log ("Daily Gacha Update");
        // TryParse writes straight into the field; text it cannot parse sets the field to
        // default(DateTime) without raising an error.
        DateTime.TryParse(data.GetString("gachaTime"), out Game.instance.gachaDailyTime);
    }
}
