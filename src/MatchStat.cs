/*
 * Keeps a per-match scoreboard of registered planes with their kill and death counts, and draws it
 * into a UI list. Planes enter through Register, ReportKill updates the counts, and every change
 * ends in SetList, which rebuilds the rows from a hidden template. The players list is shared by
 * the drawing code and the local-player queries. Sorting it with PlayerComparer reorders it in
 * place, so positions reflect the most recent sort. Collapsed mode shows only the local non-bot
 * player's row, while expanded mode shows everyone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Dordevel.Multiplayer;

public class MatchStat:MonoBehaviour
{
    public Image expand;
    public Sprite downArrow;
    public Sprite upArrow;
    public GameObject itemTemplate;
    public RectTransform list;
    /// <summary>
    /// Per-plane counters: kills decide the ranking, and deaths are only read back through
    /// GetMyDeaths.
    /// </summary>
    public class PlayerStat
    {
        public PlaneController plane;
        public int kills;
        public int deaths;
    }
    private class PlayerComparer : IComparer<PlayerStat>
    {
        public PlayerComparer()
        {
        }
    
        /// <summary>
        /// Orders by kills descending, then by owner id ascending, so tied players keep a fixed
        /// order. Example: x has 3 kills and y has 5, so 5.CompareTo(3) returns 1 and y sorts
        /// first.
        /// </summary>
        public int Compare(PlayerStat x, PlayerStat y)
        {
            int killCompare = y.kills.CompareTo(x.kills);
            if (killCompare != 0) return killCompare;
            return x.plane.planeInput.owner.CompareTo(y.plane.planeInput.owner);
        }
    }
    /// <summary>
    /// Row height in UI units: the list is players.Count rows tall when expanded and a single row
    /// tall when collapsed.
    /// </summary>
    private float sizeY = 50;
    private bool m_IsExpanded = true;
    private static MatchStat m_Instance = null;
    /// <summary>
    /// Found lazily in the scene on first access, and null if the scene has no MatchStat.
    /// </summary>
    public static MatchStat instance
    {
        get
        {
            if (m_Instance == null)
                m_Instance = FindObjectOfType<MatchStat>();
            return m_Instance;
        }
    }
    private List<PlayerStat> players = new List<PlayerStat>();
    public void ToggleExpand()
    {
        m_IsExpanded = !m_IsExpanded;
        SetList();
    }
    void OnEnable()
    {
        SetList();
    }
    public void Clear()
    {
        players.Clear();
        SetList();
    }
    /// <summary>
    /// A linear search by plane reference keeps each plane registered once, so registering it again
    /// keeps its existing counts.
    /// </summary>
    public void Register(PlaneController p)
    {
        bool registered = false;
        for (int i = 0; i < players.Count; i++)
        {
            if(players[i].plane == p)
            {
                registered = true;
                break;
            }
        }
        if(!registered)
        {
            PlayerStat ps = new PlayerStat()
            {
                plane = p
            };
            players.Add(ps);
        }
    }
    public void StartGame()
    {
        m_IsExpanded = true;
        SetList();
        // Cancels any Invoke calls scheduled on this behaviour.
        CancelInvoke();
    }
    /// <summary>
    /// Sorts the shared list first, so the result is a 1-based rank, and 0 means no local non-bot
    /// player is registered. Example: a local player with the second-most kills gets 2.
    /// </summary>
    public int GetMyPlace()
    {
        players.Sort(new PlayerComparer());
        for (int i = 0; i < players.Count; i++)
        {
            if (players[i].plane.planeInput.isMine && !players[i].plane.isBot)
                return i + 1;
        }
        return 0;
    }
    /// <summary>
    /// Like GetMyKills, returns 0 both when the local player has none and when that player isn't
    /// registered.
    /// </summary>
    public int GetMyDeaths()
    {
        for (int i = 0; i < players.Count; i++)
        {
            if (players[i].plane.planeInput.isMine && !players[i].plane.isBot)
                return players[i].deaths;
        }
        return 0;
    }
    public int GetMyKills()
    {
        for (int i = 0; i < players.Count; i++)
        {
            if (players[i].plane.planeInput.isMine && !players[i].plane.isBot)
                return players[i].kills;
        }
        return 0;
    }
    private void Collapse()
    {
        m_IsExpanded = false;
        SetList();
    }
    public void SetList()
    {
        // The template stays in the list as a hidden child, so it is deactivated here and skipped
        // when the old rows are destroyed.
        itemTemplate.SetActive(false);
        this.expand.sprite = m_IsExpanded ? upArrow : downArrow;
        list.sizeDelta = new Vector2(list.sizeDelta.x, m_IsExpanded ? players.Count * sizeY : sizeY);

        // Children are collected first and destroyed afterwards, not while iterating the transform
        // itself.
        List<GameObject> children = new List<GameObject>();
        foreach (Transform child in list.transform) if (child.gameObject != itemTemplate) children.Add(child.gameObject);
        children.ForEach(child => Destroy(child));

        if (players.Count > 0)
        {
            players.Sort(new PlayerComparer());
            for (int j = 0; j < players.Count; j++)
            {
                // In collapsed mode only the local player's row is built, but its number j + 1 is
                // still that player's place among all players.
                if (m_IsExpanded || (players[j].plane.planeInput.isMine && !players[j].plane.isBot))
                {
                    GameObject go = Instantiate(itemTemplate);
                    go.transform.SetParent(list);
                    go.SetActive(true);

                    // The local nickname is the default, and only the expanded branch for other
                    // players replaces it with the plane's own nickname.
                    string nickname = PlayerInfo.GetNickname();
                    if (players[j].plane.planeInput.isMine && !players[j].plane.isBot)
                    {
                        go.GetComponent<Image>().color = new Color(0, 0, 0, 0.5f);
                        go.transform.GetChild(0).GetComponent<Text>().color = new Color(0, 1, 0, 1);
                        go.transform.GetChild(1).GetComponent<Text>().color = new Color(0, 1, 0, 1);
                    }
                    else if (m_IsExpanded)
                    {
                        go.GetComponent<Image>().color = Color.clear;
                        nickname = players[j].plane.planeInput.nickname;
                        go.transform.GetChild(0).GetComponent<Text>().color = Color.white;
                        go.transform.GetChild(1).GetComponent<Text>().color = Color.white;
                    }
                    // SetParent keeps world scale by default, so the local scale is reset to one
                    // after parenting under the list.
                    go.GetComponent<RectTransform>().localScale = Vector3.one;

                    go.transform.GetChild(0).GetComponent<Text>().text = (j + 1) + ". " + nickname;
                    go.transform.GetChild(1).GetComponent<Text>().text = players[j].kills.ToString();
                }
            }
        }
    }
    /// <summary>
    /// A death goes to the entry whose plane is injured. A kill goes to every entry whose owner
    /// equals the first argument, so a plane that destroys itself gets both.
    /// </summary>
    public void ReportKill(string attacker, int teamId, PlaneController injured)
    {
        for (int i = 0; i < players.Count; i++)
        {
            if (players[i].plane == injured)
                players[i].deaths++;
            if (players[i].plane.planeInput.owner == attacker)
                players[i].kills++;
        }
        SetList();
    }
}
