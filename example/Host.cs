using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using BepInEx;
using UnityEngine;
using UnityEngine.UI;

namespace ComfortHelper.Example
{
    /// <summary>
    /// A world file: the pieces, where some stand, the player and the best comfort reached.
    /// </summary>
    public class WorldFile
    {
        public List<PieceEntry> Pieces = new List<PieceEntry>();
        public List<PlacedEntry> Placed = new List<PlacedEntry>();
        public PlayerEntry Player;
        public float ComfortReached;

        public class PieceEntry
        {
            public string Name;
            public string Text;
            public string Category;
            public string Group;
            public int Comfort;
        }

        public class PlacedEntry
        {
            public string Name;
            public float[] At;
        }

        public class PlayerEntry
        {
            public float[] At;
            public bool InShelter;
            public List<string> Known = new List<string>();
        }
    }

    /// <summary>
    /// The game's side: loads the plug-in as BepInEx does, builds a world from a world
    /// file, and opens the build menu, clicks, hovers and types as a player does.
    /// </summary>
    public static class Host
    {
        private static bool s_loaded;

        /// <summary>Adds each plug-in of the mod's assembly to a new object, once, so that its Awake runs.</summary>
        public static void LoadPlugins()
        {
            if (s_loaded)
            {
                return;
            }

            s_loaded = true;
            Assembly mod = Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, "ComfortHelper.dll"));
            foreach (Type type in mod.GetTypes().Where(t => typeof(BaseUnityPlugin).IsAssignableFrom(t)))
            {
                new GameObject(type.GetCustomAttribute<BepInPlugin>().GUID).AddComponent(type);
            }
        }

        public static WorldFile Read(string json)
        {
            return JsonSerializer.Deserialize<WorldFile>(json, new JsonSerializerOptions { IncludeFields = true });
        }

        /// <summary>A new scene holding the world: one hammer's pieces, the placed ones,
        /// the player, the profile and the hud.</summary>
        public static void Build(WorldFile world)
        {
            ZNetScene.instance = new ZNetScene();
            Localization.instance = new Localization();
            PieceTable table = new PieceTable();
            foreach (WorldFile.PieceEntry entry in world.Pieces)
            {
                Piece piece = new GameObject(entry.Name, typeof(Piece)).GetComponent<Piece>();
                piece.m_name = entry.Name;
                piece.m_category = entry.Category;
                piece.m_comfort = entry.Comfort;
                piece.m_comfortGroup = Enum.Parse<Piece.ComfortGroup>(entry.Group ?? "None");
                table.m_pieces.Add(piece.gameObject);
                Localization.instance.m_words[entry.Name] = entry.Text;
            }

            GameObject hammer = new GameObject("Hammer", typeof(ItemDrop));
            hammer.GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces = table;
            ObjectDB.instance = new ObjectDB();
            ObjectDB.instance.m_items.Add(hammer);

            Piece.s_placed.Clear();
            foreach (WorldFile.PlacedEntry entry in world.Placed)
            {
                Piece placed = UnityEngine.Object.Instantiate(Prefab(table, entry.Name), null);
                placed.transform.position = At(entry.At);
                Piece.s_placed.Add(placed);
            }

            Player.m_localPlayer = null;
            if (world.Player != null)
            {
                Player player = new GameObject("Player", typeof(Player)).GetComponent<Player>();
                player.transform.position = At(world.Player.At);
                player.m_inShelter = world.Player.InShelter;
                player.m_knownRecipes.UnionWith(world.Player.Known);
                player.m_buildPieces = table;
                table.m_availablePieces.AddRange(world.Player.Known.Select(name => Prefab(table, name)));
                Player.m_localPlayer = player;
            }

            Achievement grind = new Achievement { m_id = "GrindComfort" };
            AchievementList list = new AchievementList();
            list.m_achievements.Add(grind);
            Achievements.m_instance = new Achievements();
            Achievements.m_instance.m_achievementLists.Add(list);
            PlayerProfile profile = new PlayerProfile();
            profile.m_playerStats.Add(new PlayerProfile.PlayerStats());
            profile.m_playerStats[grind.m_difficultyRequirement].m_stats[PlayerStatType.ComfortLevel] = world.ComfortReached;
            Game.instance = new Game { m_playerProfile = profile };

            new GameObject("Hud", typeof(Hud));
            // Loading a world takes the game's clock past the mod's next look around.
            Time.time += 1f;
        }

        /// <summary>Moves the player, and lets the game's clock run on a second.</summary>
        public static void Move(float[] at)
        {
            Player.m_localPlayer.transform.position = At(at);
            Time.time += 1f;
        }

        /// <summary>Opens the build menu on the player's pieces.</summary>
        public static BuildUi OpenBuildMenu()
        {
            Hud.instance.m_buildUi = BuildUi.Create(Player.m_localPlayer.m_buildPieces);
            return Hud.instance.m_buildUi;
        }

        /// <summary>The tab's name, as its label shows it.</summary>
        public static string TabName(TabHandler.Tab tab)
        {
            return tab.m_button.GetComponentsInChildren<TMPro.TMP_Text>(true)[0].text;
        }

        /// <summary>The check mark a piece button shows: "green", "grey", or null for none.</summary>
        public static string Check(BuildUiPieceButton button)
        {
            Transform mark = button.transform.Find("ComfortHelperCheck");
            if (mark == null || !mark.gameObject.activeSelf)
            {
                return null;
            }

            Color colour = mark.GetComponentsInChildren<Image>(true)[0].color;
            return colour.r == colour.g ? "grey" : "green";
        }

        /// <summary>The piece info shown on hovering the piece.</summary>
        public static string Hover(Piece piece)
        {
            Hud.instance.SetupPieceInfo(piece);
            return Hud.instance.m_pieceDescription.text;
        }

        /// <summary>Types a line into the console and returns what it shows.</summary>
        public static List<string> Type(string line)
        {
            Terminal console = new Terminal();
            console.TryRunCommand(line);
            return console.m_lines;
        }

        private static Piece Prefab(PieceTable table, string name)
        {
            return table.m_pieces.Select(prefab => prefab.GetComponent<Piece>()).First(piece => piece.m_name == name);
        }

        private static UnityEngine.Vector3 At(float[] at)
        {
            return new UnityEngine.Vector3(at[0], at[1], at[2]);
        }
    }
}
