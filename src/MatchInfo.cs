/// <summary>
/// Match settings and end-of-match stats, built in fluent style. Default sets an offline match on
/// level 0 with Constants.MAX_PLAYERS and MIN_PLAYERS. Each Set method overwrites one field and
/// returns the same instance, so calls chain, as in new
/// MatchInfo().Default().SetConnectionType(ConnectionType.Online).SetLevel(3). Default resets only
/// the settings, not the stats. SetStats replaces all five counters at once and returns void, so it
/// ends a chain.
/// </summary>
public class MatchInfo
{
	public int statKills { get; private set; }
	public int statDeaths { get; private set; }
	public int statCoinsCollected { get; private set; }
	public int statPlanesDestroyed { get; private set; }
	public int statTanksDestroyed { get; private set; }

	public ConnectionType connectionType { get; private set; }
	public byte maxPlayers { get; private set; }
	public byte minPlayers { get; private set; }
	public int  levelId { get; private set; }

	public MatchInfo Default()
	{
		connectionType = ConnectionType.Offline;
		maxPlayers = Constants.MAX_PLAYERS;
		minPlayers = Constants.MIN_PLAYERS;
		levelId = 0;
		return this;
	}

	public MatchInfo SetConnectionType(ConnectionType connectionType)
	{
		this.connectionType = connectionType;
		return this;
	}

	public MatchInfo SetMaxPlayers(byte maxPlayers)
	{
		this.maxPlayers = maxPlayers;
		return this;
	}

	public MatchInfo SetMinPlayers(byte minPlayers)
	{
		this.minPlayers = minPlayers;
		return this;
	}

	public MatchInfo SetLevel(int levelId)
	{
		this.levelId = levelId;
		return this;
	}

	public void SetStats(int statKills, int statDeaths, int statCoinsCollected, int statPlanesDestroyed, int statTanksDestroyed)
	{
		this.statKills = statKills;
		this.statDeaths = statDeaths;
		this.statCoinsCollected = statCoinsCollected;
		this.statPlanesDestroyed = statPlanesDestroyed;
		this.statTanksDestroyed = statTanksDestroyed;
	}

	public enum ConnectionType
	{
		Offline, Online
	}
}
