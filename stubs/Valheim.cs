// Stand-in for Valheim's own classes that the mod calls: pieces, the player, comfort,
// the item and piece tables, localization, the console, the profile and achievements.
// The host (see example/) fills them from a world file.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>A build piece; a prefab in a piece table, or placed in the world.</summary>
public class Piece : MonoBehaviour
{
    public enum ComfortGroup
    {
        None,
        Fire,
        Bed,
        Banner,
        Chair,
        Table,
        Shelves,
        Carpet,
        TableDecoration,
        Fireplace,
        HangingLantern,
        Recreation,
    }

    /// <summary>The pieces standing in the world.</summary>
    public static readonly List<Piece> s_placed = new List<Piece>();

    public string m_name;
    public string m_category;
    public int m_comfort;
    public ComfortGroup m_comfortGroup;

    public int GetComfort()
    {
        return this.m_comfort;
    }

    /// <summary>The placed comfort pieces within the radius of the position.</summary>
    public static void GetAllComfortPiecesInRadius(Vector3 position, float radius, List<Piece> pieces)
    {
        pieces.AddRange(s_placed.FindAll(piece => piece.m_comfort > 0
            && Vector3.Distance(piece.transform.position, position) <= radius));
    }
}

public class Player : MonoBehaviour
{
    public static Player m_localPlayer;

    public bool m_inShelter;
    public readonly HashSet<string> m_knownRecipes = new HashSet<string>();
    public PieceTable m_buildPieces;

    public bool InShelter()
    {
        return this.m_inShelter;
    }

    public bool IsRecipeKnown(string name)
    {
        return this.m_knownRecipes.Contains(name);
    }
}

public class SE_Rested
{
    /// <summary>1, and in a shelter 1 more plus each group's best piece within 10 m,
    /// each ungrouped piece on its own.</summary>
    public static int CalculateComfortLevel(Player player)
    {
        if (!player.InShelter())
        {
            return 1;
        }

        List<Piece> nearby = new List<Piece>();
        Piece.GetAllComfortPiecesInRadius(player.transform.position, 10f, nearby);
        Dictionary<string, int> best = new Dictionary<string, int>();
        foreach (Piece piece in nearby)
        {
            string group = piece.m_comfortGroup == Piece.ComfortGroup.None ? piece.m_name : piece.m_comfortGroup.ToString();
            best[group] = Math.Max(piece.GetComfort(), best.TryGetValue(group, out int have) ? have : 0);
        }

        int comfort = 2;
        foreach (int value in best.Values)
        {
            comfort += value;
        }

        return comfort;
    }
}

/// <summary>The loaded scene; a new one for each world.</summary>
public class ZNetScene
{
    public static ZNetScene instance;
}

public class ObjectDB
{
    public static ObjectDB instance;

    public readonly List<GameObject> m_items = new List<GameObject>();
}

public class ItemDrop : MonoBehaviour
{
    public ItemData m_itemData = new ItemData();

    public class ItemData
    {
        public SharedData m_shared = new SharedData();

        public class SharedData
        {
            public PieceTable m_buildPieces;
        }
    }
}

/// <summary>A tool's pieces: every prefab, and those the player knows.</summary>
public class PieceTable
{
    public readonly List<GameObject> m_pieces = new List<GameObject>();
    public readonly List<Piece> m_availablePieces = new List<Piece>();
}

public class Localization
{
    public static Localization instance = new Localization();

    public readonly Dictionary<string, string> m_words = new Dictionary<string, string>();

    /// <summary>The text with each $token it holds swapped for its words.</summary>
    public string Localize(string text)
    {
        return Regex.Replace(text, @"\$\w+", token => this.m_words.TryGetValue(token.Value, out string words) ? words : token.Value);
    }
}

/// <summary>The game's console: the commands, and the lines it shows.</summary>
public class Terminal
{
    private static readonly Dictionary<string, ConsoleCommand> s_commands = new Dictionary<string, ConsoleCommand>();

    public readonly List<string> m_lines = new List<string>();

    public void AddString(string text)
    {
        this.m_lines.Add(text);
    }

    /// <summary>Runs a typed line: its first word names the command.</summary>
    public void TryRunCommand(string line)
    {
        string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length > 0 && s_commands.TryGetValue(words[0], out ConsoleCommand command))
        {
            command.m_action(new ConsoleEventArgs { Context = this });
        }
        else if (words.Length > 0)
        {
            this.AddString("Unknown command " + words[0]);
        }
    }

    public class ConsoleEventArgs
    {
        public Terminal Context;
    }

    public class ConsoleCommand
    {
        internal readonly Action<ConsoleEventArgs> m_action;

        public ConsoleCommand(string command, string description, Action<ConsoleEventArgs> action)
        {
            this.m_action = action;
            s_commands[command] = this;
        }
    }
}

public class Game
{
    public static Game instance;

    public PlayerProfile m_playerProfile;

    public PlayerProfile GetPlayerProfile()
    {
        return this.m_playerProfile;
    }
}

public enum PlayerStatType
{
    ComfortLevel,
}

public class PlayerProfile
{
    /// <summary>The counters, one family per difficulty.</summary>
    public readonly List<PlayerStats> m_playerStats = new List<PlayerStats>();

    public class PlayerStats
    {
        public readonly Dictionary<PlayerStatType, float> m_stats = new Dictionary<PlayerStatType, float>();
    }
}

public class Achievements
{
    public static Achievements m_instance;

    public readonly List<AchievementList> m_achievementLists = new List<AchievementList>();
}

public class AchievementList
{
    public readonly List<Achievement> m_achievements = new List<Achievement>();
}

public class Achievement
{
    public string m_id;

    /// <summary>The difficulty whose counters the achievement reads.</summary>
    public int m_difficultyRequirement;

    public class DictStatRequirement
    {
        public string m_stat;
    }

    public class EnemyStatRequirement
    {
        public string m_stat;
    }
}
