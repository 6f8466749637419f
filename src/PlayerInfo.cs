/*
 * Static layer over PlayerPrefs for player progress, keyed by Param names or raw strings. Every
 * Set overload raises OnParamChanged with the key and the new value. Setting Experience compares
 * PlayerLevels before and after the write and sends levelUp when they differ. GetPlane first
 * ensures each of the five plane parts has a saved id, buying the starter part when one is
 * missing, then builds the plane from those ids.
 */
using UnityEngine;
using System;
using Dordevel.Multiplayer;

public class PlayerInfo
{

	public delegate void OnParamChangedDelegate(string param, object value);
	/// <summary>
	/// For Param overloads the key passed is the enum member's name.
	/// </summary>
	public static OnParamChangedDelegate OnParamChanged;

	/// <summary>
	/// Base64-encoded values for preferences
	/// </summary>
    public static string GetE(PlayerInfo.Param key, bool firstTime = false) {
        // Reads the stored string, defaulting to empty, and returns it decoded by
        // Utils.FromBase64.
        return Utils.FromBase64(GetString(key, string.Empty));
    }

    public static void SetE(PlayerInfo.Param key, string v) {
        Set(key, Utils.ToBase64(v));
    }

    /// <summary>
    /// Decodes the stored text, parses it as a float, adds value, and stores the sum re-encoded.
    /// For example, stored "10" plus 5 is saved and returned as 15.
    /// </summary>
    public static float AddE(PlayerInfo.Param key, float value) {
        float result = float.Parse(GetE(key)) + value;
        SetE(key, result.ToString());
        return result;
    }

	public static float Get(PlayerInfo.Param key, bool firstTime = false)
	{
		string k = key.ToString();
		return Get(k, firstTime);
	}

	public static float Get(string k, bool firstTime = false)
	{
		// With firstTime, a missing key reads as -1 rather than 0, so callers can tell "never set"
		// from zero. A stored value is returned either way.
		if (firstTime)
		{
			return PlayerPrefs.GetFloat(k, -1f);
		}
		return PlayerPrefs.GetFloat(k, 0f);
	}

	public static string GetString(PlayerInfo.Param key, string d = "")
	{
		string k = key.ToString();
		return GetString(k, d);
	}

	public static string GetString(string k, string d = "")
	{
		return PlayerPrefs.GetString(k, d);
	}

	public static void Set(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
		OnParamChanged(key, value);
	}

	public static void Set(string key, float value)
	{
		PlayerPrefs.SetFloat(key, value);
		OnParamChanged(key, value);
	}

	public static void Set(Param key, float value) {
		string k = key.ToString();
		// The old value is read before the write so levels can be compared. Both values are cast
		// to long, dropping fractions. Crossing several levels sends one message, carrying the new
		// level.
		var prev = Get(key);
		PlayerPrefs.SetFloat(k, value);
		if (key == Param.Experience) {
			var newLevel = PlayerLevels.GetLevel((long)value).level;
			var prevLevel = PlayerLevels.GetLevel((long)prev).level;
			if (prevLevel != newLevel) {
				MessageBus.Send(MessageBus.Params.levelUp, newLevel);
			}
		}
		OnParamChanged(k, value);
	}

	public static void Set(Param key, string value)
	{
		string k = key.ToString();
		PlayerPrefs.SetString(k, value);
		OnParamChanged(k, value);
	}

	public static float Add(Param key, float value)
	{
		string k = key.ToString();
		// Reads by string key but writes through the Param overload, so experience gains can
		// trigger levelUp. For example, 100 coins plus 25 stores and returns 125.
		float result = Get(k) + value;
		Set(key, result);
		return result;
	}

	public static PlaneBuilder GetPlane()
	{
		// SetDefaults runs first so none of the five part ids read below is empty.
		SetDefaults();
		return PlaneBuilder.Default()
			.SetBody(GetString(ShopItemDescription.PlanePartType.Body.ToString(), String.Empty))
			.SetTail(GetString(ShopItemDescription.PlanePartType.Tail.ToString(), String.Empty))
			.SetEngine(GetString(ShopItemDescription.PlanePartType.Engine.ToString(), String.Empty))
			.SetEngineCover(GetString(ShopItemDescription.PlanePartType.EngineCover.ToString(), String.Empty))
			.SetWings(GetString(ShopItemDescription.PlanePartType.Wings.ToString(), String.Empty));
	}
	
	/// <summary>
	/// For each part whose key, the PlanePartType name, holds no id, buys the matching "_01" item
	/// through ShopItemsController and saves its id. Parts that are already set are left alone.
	/// These writes go through the string overload, so they raise OnParamChanged but never levelUp.
	/// </summary>
	public static void SetDefaults()
	{
		if (GetString(ShopItemDescription.PlanePartType.Body.ToString(), String.Empty) == String.Empty)
		{
			ShopItemsController.instance.GetItemById("body_01").Buy();
			Set(ShopItemDescription.PlanePartType.Body.ToString(), "body_01");
		}
		if (GetString(ShopItemDescription.PlanePartType.Tail.ToString(), String.Empty) == String.Empty)
		{
			ShopItemsController.instance.GetItemById("tail_01").Buy();
			Set(ShopItemDescription.PlanePartType.Tail.ToString(), "tail_01");
		}
		if (GetString(ShopItemDescription.PlanePartType.Engine.ToString(), String.Empty) == String.Empty)
		{
			ShopItemsController.instance.GetItemById("engine_01").Buy();
			Set(ShopItemDescription.PlanePartType.Engine.ToString(), "engine_01");
		}
		if (GetString(ShopItemDescription.PlanePartType.EngineCover.ToString(), String.Empty) == String.Empty)
		{
			ShopItemsController.instance.GetItemById("engineCover_01").Buy();
			Set(ShopItemDescription.PlanePartType.EngineCover.ToString(), "engineCover_01");
		}
		if (GetString(ShopItemDescription.PlanePartType.Wings.ToString(), String.Empty) == String.Empty)
		{
			ShopItemsController.instance.GetItemById("wings_01").Buy();
			Set(ShopItemDescription.PlanePartType.Wings.ToString(), "wings_01");
		}
	}

	public static string GetNickname()
	{
		string nick = GetString(Param.Nickname);
		// An empty saved nickname is replaced by a generated one, which is saved so later calls
		// return the same name.
		if (nick == string.Empty) {
			nick = GenerateNickname();
			PlayerInfo.Set(Param.Nickname, nick);
		}
		return nick;
	}

	public static void SetNickname(string nick)
	{
		// Only an empty string is replaced with a generated name; null is passed on unchanged.
		if (nick == string.Empty) {
			nick = GenerateNickname();
		}
		PlayerInfo.Set(Param.Nickname, nick);
	}

	public static string GenerateNickname()
	{
		string[] adjectives = {"Giga", "Master", "Super", "Extra", "Mobile", "Air", "Cloud", "Space", "Sudden"};
		string[] nouns = {"Smell", "Snake", "Rocket", "Mister", "Flyer", "Hlyke", "Palkin", "God", "Bro"};
		// The integer Random.Range excludes its maximum, so each word index is 0..8 and the number
		// is 10..999, giving names such as "CloudRocket427".
		string nick = adjectives[UnityEngine.Random.Range(0, adjectives.Length)] + 
		nouns[UnityEngine.Random.Range(0, nouns.Length)] + 
		UnityEngine.Random.Range(10, 1000).ToString();
		return nick;
	}

	/// <summary>
	/// ToString of each member is its PlayerPrefs key, so renaming a member orphans its stored
	/// value.
	/// </summary>
	public enum Param
	{
		Coins, Experience,
		PlanesDestroyedOnline, PlanesDestroyedOffline,
		GetExtra,
		KillFromExtra,
		Nickname, Rating, WinsCount, GamesCount, 
		KillsResult, DeathsResult, CoinsResult
	}
    
}
