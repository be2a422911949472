// Stand-in for the game's GameSparks cloud server (the real one is not rebuilt): keeps the player's account in
// gs_account.json under Application.persistentDataPath, records every request (one JSON line each, to the file named by
// GS_LOG, else stderr prefixed "[GS] "), and answers it: with the entry for its event key (LogEvent/LogChallengeEvent)
// or class name in the JSON file named by GS_ANSWERS when there is one (an entry's "messages" list is pushed to the
// client as server messages), else from the data it keeps. Downloadables are files in the folder named by GS_DOWNLOADABLES.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameSparks.Core;
using UnityEngine;

namespace GameSparks.Platform
{
    public static class GSServerStandIn
    {
        public static readonly Queue<GSData> messages = new Queue<GSData>();

        static string AccountPath { get { return Path.Combine(Application.persistentDataPath, "gs_account.json"); } }

        public static GSObject Handle(GSRequestData request, string authToken)
        {
            string type = request.GetString("@class").TrimStart('.');
            Record(type, request);
            var account = LoadAccount();
            bool signIn = type == "DeviceAuthenticationRequest" || type == "AuthenticationRequest";
            string key = type == "LogEventRequest" || type == "LogChallengeEventRequest" ? request.GetString("eventKey") : type;
            GSData answer;
            // GooglePlayBuyGoodsRequest is always refused here, whereas the GameSparks service
            // checks the signed purchase data with Google Play and grants the goods when it is
            // valid.
            if (!signIn && (authToken == null || authToken != account.GetString("authToken")))
                answer = Error("authentication", "NOTAUTHORIZED");
            else if (type == "GooglePlayBuyGoodsRequest")
                answer = Error("verificationError", "real-money purchases are refused");
            else if ((answer = Answer(key)) != null)
            {
                if (signIn && !answer.ContainsKey("error")) SignIn(account, answer);
            }
            else answer = Serve(type, request, account, signIn);

            var list = answer.GetObjectList("messages");
            answer.Remove("messages");
            if (list != null)
                foreach (var m in list.OfType<Dictionary<string, object>>())
                {
                    if (!m.ContainsKey("@class")) m["@class"] = ".ScriptMessage";
                    messages.Enqueue(new GSData(m));
                }
            var response = new Dictionary<string, object> { { "@class", answer.GetString("@class") ?? "." + ResponseName(type) } };
            foreach (var kv in answer.BaseData) response[kv.Key] = kv.Value;
            return new GSObject(response);
        }

        static GSData Serve(string type, GSData request, GSData account, bool signIn)
        {
            var r = new GSData().AddObject("scriptData", new GSData());
            if (signIn) { SignIn(account, r); return r; }
            switch (type)
            {
                case "AccountDetailsRequest":
                    foreach (var k in new[] { "userId", "displayName", "location", "achievements", "virtualGoods", "scriptData" })
                        if (account.ContainsKey(k)) r.Add(k, account.Get(k));
                    for (int i = 1; i <= 6; i++) r.Add("currency" + i, account.GetDouble("currency" + i) ?? 0);
                    return r;
                case "ChangeUserDetailsRequest":
                    if (request.ContainsKey("displayName")) { account.AddString("displayName", request.GetString("displayName")); SaveAccount(account); }
                    return r;
                case "ListVirtualGoodsRequest":
                    // Unless GS_ANSWERS gives an entry, this always returns an empty list, whereas
                    // the GameSparks service lists the virtual goods set up for the game.
                    return r.Add("virtualGoods", new List<object>());
                case "BuyVirtualGoodsRequest":
                    return Buy(request, account, r);
                case "ConsumeVirtualGoodRequest":
                {
                    string code = request.GetString("shortCode");
                    var goods = account.GetObject("virtualGoods");
                    double have = goods.GetDouble(code) ?? 0, quantity = request.GetDouble("quantity") ?? 1;
                    if (have < quantity) return Error("items", "INSUFFICIENT_QUANTITY");
                    goods.AddNumber(code, have - quantity);
                    SaveAccount(account);
                    return r;
                }
                case "LeaderboardDataRequest":
                case "AroundMeLeaderboardRequest":
                    // Leaderboard requests always get an empty data list here, whereas the
                    // GameSparks service returns the ranked entries of that leaderboard.
                    return r.AddString("leaderboardShortCode", request.GetString("leaderboardShortCode")).Add("data", new List<object>());
                case "GetDownloadableRequest":
                {
                    string code = request.GetString("shortCode"), folder = Environment.GetEnvironmentVariable("GS_DOWNLOADABLES");
                    string file = string.IsNullOrEmpty(folder) || string.IsNullOrEmpty(code) || !Directory.Exists(folder) ? null
                        : File.Exists(Path.Combine(folder, code)) ? Path.Combine(folder, code)
                        : Directory.GetFiles(folder).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == code);
                    if (file == null) return Error("shortCode", "INVALID");
                    return r.AddString("shortCode", code).AddString("url", "file://" + Path.GetFullPath(file)).AddNumber("size", new FileInfo(file).Length);
                }
                case "GetTeamRequest":
                    return Error("teamId", "INVALID");
                default:
                    return r;
            }
        }

        static GSData Buy(GSData request, GSData account, GSData r)
        {
            string code = request.GetString("shortCode");
            int currency = request.GetInt("currencyType") ?? 0;
            double quantity = request.GetDouble("quantity") ?? 1;
            var good = Answer("ListVirtualGoodsRequest")?.GetGSDataList("virtualGoods")?.FirstOrDefault(g => g.GetString("shortCode") == code);
            if (good == null) return Error("shortCode", "UNRECOGNISED");
            double? price = good.GetDouble("currency" + currency + "Cost");
            if (price == null) return Error("currencyType", "INVALID");
            double cost = price.Value * quantity, have = account.GetDouble("currency" + currency) ?? 0;
            if (cost > have) return Error("currency" + currency, "INSUFFICIENT_FUNDS");
            account.AddNumber("currency" + currency, have - cost);
            var goods = account.GetObject("virtualGoods");
            goods.AddNumber(code, (goods.GetDouble(code) ?? 0) + quantity);
            SaveAccount(account);
            var item = new GSData().AddString("shortCode", code).AddNumber("quantity", quantity);
            return r.Add("boughtItems", new List<object> { item.BaseData }).AddNumber("currencyConsumed", cost).AddNumber("currencyType", currency);
        }

        static void SignIn(GSData account, GSData r)
        {
            bool newPlayer = account.GetBoolean("signedIn") != true;
            account.AddBoolean("signedIn", true).AddString("authToken", Guid.NewGuid().ToString("N"));
            SaveAccount(account);
            foreach (var k in new[] { "authToken", "userId", "displayName" })
                if (!r.ContainsKey(k)) r.Add(k, account.Get(k));
            if (!r.ContainsKey("newPlayer")) r.AddBoolean("newPlayer", newPlayer);
        }

        static GSData Answer(string key)
        {
            string path = Environment.GetEnvironmentVariable("GS_ANSWERS");
            if (string.IsNullOrEmpty(path) || key == null || !File.Exists(path)) return null;
            var all = GSJson.From(File.ReadAllText(path)) as Dictionary<string, object>;
            object entry = null;
            return all != null && all.TryGetValue(key, out entry) && entry is Dictionary<string, object> d ? new GSData(d) : null;
        }

        static GSData Error(string key, string value)
        {
            return new GSData().AddObject("error", new GSData().AddString(key, value));
        }

        static string ResponseName(string type)
        {
            if (type.EndsWith("AuthenticationRequest")) return "AuthenticationResponse";
            if (type.EndsWith("BuyGoodsRequest") || type == "BuyVirtualGoodsRequest") return "BuyVirtualGoodResponse";
            return type.EndsWith("Request") ? type.Substring(0, type.Length - 7) + "Response" : type;
        }

        static GSData LoadAccount()
        {
            var data = File.Exists(AccountPath) ? GSJson.From(File.ReadAllText(AccountPath)) as Dictionary<string, object> : null;
            var account = new GSData(data ?? new Dictionary<string, object>());
            if (!account.ContainsKey("userId")) account.AddString("userId", Guid.NewGuid().ToString("N").Substring(0, 24));
            if (!account.ContainsKey("displayName")) account.AddString("displayName", "");
            for (int i = 1; i <= 6; i++)
                if (!account.ContainsKey("currency" + i)) account.AddNumber("currency" + i, 0);
            if (account.GetObject("virtualGoods") == null) account.AddObject("virtualGoods", new GSData());
            if (account.GetObject("scriptData") == null) account.AddObject("scriptData", new GSData());
            if (data == null) SaveAccount(account);
            return account;
        }

        static void SaveAccount(GSData account)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(AccountPath));
            File.WriteAllText(AccountPath, account.JSON);
        }

        static void Record(string type, GSData request)
        {
            var line = new GSData().AddString("request", type);
            foreach (var kv in request.BaseData)
                if (kv.Key != "@class") line.Add(kv.Key, kv.Value);
            string log = Environment.GetEnvironmentVariable("GS_LOG");
            if (string.IsNullOrEmpty(log)) Console.Error.WriteLine("[GS] " + line.JSON);
            else File.AppendAllText(log, line.JSON + "\n");
        }
    }
}
