using System;
using System.Collections.Generic;
using System.Linq;
using Prirotra.Shared;
using UnityEngine;

namespace ComfortHelper
{
    /// <summary>
    /// A group you could build into that would raise comfort here.
    /// </summary>
    internal class Suggestion
    {
        public Piece Piece;

        /// <summary>Comfort added here: the piece's comfort less what already counts for
        /// its group nearby.</summary>
        public int Gain;

        /// <summary>The piece already counted for that group (the gain counts on top).</summary>
        public Piece Replaces;
    }

    /// <summary>
    /// What you'd have around you if you built with everything you'd unlocked.
    /// </summary>
    internal class ComfortReport
    {
        public bool InShelter;
        public int Current;

        public int BestKnown;
        public int Locked;

        /// <summary>Comfort Is King's counter: the most comfort reached in one place.</summary>
        public float MaxReached;

        public readonly List<Suggestion> Suggestions = new List<Suggestion>();
    }

    /// <summary>
    /// Comfort, reasoned about out loud.
    /// </summary>
    internal static class Comfort
    {
        /// <summary>Comfort within this radius is where comfort counts.</summary>
        private const float Radius = 10f;

        /// <summary>Every comfort piece known once, filled on first use.</summary>
        private static List<Piece> s_comfortPrefabs;

        /// <summary>The scene the comfort pieces were listed from, to know when a new
        /// one has loaded (a new one has new pieces to learn).</summary>
        private static ZNetScene s_scene;

        /// <summary>Comfort groups' names, looked up once.</summary>
        private static readonly string[] GroupNames = Enum.GetNames(typeof(Piece.ComfortGroup));

        /// <summary>
        /// The group a piece counts in.
        /// </summary>
        internal static string GroupOf(Piece piece)
        {
            // Ungrouped pieces key by their own name, so each different ungrouped piece is its own
            // group, while two copies of one share an entry.
            return piece.m_comfortGroup == Piece.ComfortGroup.None
                ? piece.m_name
                : GroupNames[(int)piece.m_comfortGroup];
        }

        /// <summary>
        /// The best comfort piece of each group within the radius.
        /// </summary>
        internal static Dictionary<string, Piece> BestNearby(Vector3 position)
        {
            Dictionary<string, Piece> best = new Dictionary<string, Piece>();
            Nearby(position, best, null);
            return best;
        }

        private static readonly List<Piece> s_nearby = new List<Piece>();

        /// <summary>
        /// Fills the given containers (null to skip one): the best of each group within
        /// the radius and the names of everything within it.
        /// </summary>
        internal static void Nearby(Vector3 position, Dictionary<string, Piece> best, HashSet<string> names)
        {
            // Shared scratch list, cleared first so pieces from the previous call never carry
            // over.
            s_nearby.Clear();
            Piece.GetAllComfortPiecesInRadius(position, Radius, s_nearby);
            foreach (Piece piece in s_nearby)
            {
                // Names take every piece in range, not only the best one of each group.
                names?.Add(piece.m_name);

                if (best != null)
                {
                    string group = GroupOf(piece);
                    // Strictly greater, so on a tie the piece found first keeps the group.
                    if (!best.TryGetValue(group, out Piece current) || piece.GetComfort() > current.GetComfort())
                    {
                        best[group] = piece;
                    }
                }
            }
        }

        /// <summary>
        /// Gathers a report: where you stand, what you'd need.
        /// </summary>
        internal static ComfortReport Build(Player player)
        {
            ComfortReport report = new ComfortReport
            {
                InShelter = player.InShelter(),
                Current = SE_Rested.CalculateComfortLevel(player),
                MaxReached = MaxComfort(),
            };

            // What is already counted here, per group.
            Dictionary<string, Piece> nearby = BestNearby(player.transform.position);

            // The pieces you know are what you can build; the best you could reach is two
            // (what always counts) plus each group's best known piece.
            Dictionary<string, Piece> best = new Dictionary<string, Piece>();
            // Best comfort per group over every piece, known or not; it is the ceiling that Locked
            // is measured against.
            Dictionary<string, int> allBest = new Dictionary<string, int>();
            foreach (Piece piece in ComfortPrefabs())
            {
                string group = GroupOf(piece);
                if (!allBest.TryGetValue(group, out int have) || piece.m_comfort > have)
                {
                    allBest[group] = piece.m_comfort;
                }

                // Checked only after allBest is updated, so locked pieces still raise the ceiling.
                if (!player.IsRecipeKnown(piece.m_name))
                {
                    continue;
                }

                if (!best.TryGetValue(group, out Piece current) || piece.m_comfort > current.m_comfort)
                {
                    best[group] = piece;
                }
            }

            int bestKnown = 0;
            foreach (KeyValuePair<string, Piece> entry in best)
            {
                bestKnown += entry.Value.m_comfort;

                nearby.TryGetValue(entry.Key, out Piece there);
                // Prefab comfort against the placed piece's comfort. For example, a known 3 over a
                // 1 already counting gives a gain of 2, with that 1 as Replaces; an empty group
                // gives the full 3.
                int gain = entry.Value.m_comfort - (there != null ? there.GetComfort() : 0);
                if (gain > 0)
                {
                    report.Suggestions.Add(new Suggestion
                    {
                        Piece = entry.Value,
                        Gain = gain,
                        Replaces = there,
                    });
                }
            }

            // For example, known bests of 1 and 2 give 2 + 3 = 5.
            report.BestKnown = 2 + bestKnown;
            // A group with nothing known counts wholly as locked. For example, a ceiling of 10
            // with 7 known gives 3.
            report.Locked = allBest.Sum(p => p.Value) - bestKnown;
            // Largest gain first. List.Sort is unstable, so equal gains may come out in any order.
            report.Suggestions.Sort((a, b) => b.Gain.CompareTo(a.Gain));
            return report;
        }

        /// <summary>
        /// The most comfort reached in one place.
        /// </summary>
        private static float MaxComfort()
        {
            // Zero when there is no such achievement, no profile or no counter yet.
            PlayerProfile.PlayerStats stats = AchievementStats.StatsFor(AchievementStats.Find("GrindComfort"));
            return stats == null || !stats.m_stats.TryGetValue(PlayerStatType.ComfortLevel, out float value)
                ? 0f
                : value;
        }

        /// <summary>
        /// Every comfort piece in the game, in any build menu, once.
        /// </summary>
        private static List<Piece> ComfortPrefabs()
        {
            // The list is tied to the scene instance it was built in, so a new scene rebuilds it.
            if (s_comfortPrefabs != null && s_scene == ZNetScene.instance)
            {
                return s_comfortPrefabs;
            }

            s_scene = ZNetScene.instance;
            // The list and scene are set before the readiness check. If ObjectDB is missing, the
            // empty list stays in use until the scene changes.
            s_comfortPrefabs = new List<Piece>();
            if (s_scene == null || ObjectDB.instance == null)
            {
                return s_comfortPrefabs;
            }

            HashSet<string> seen = new HashSet<string>();
            foreach (GameObject item in ObjectDB.instance.m_items)
            {
                // Items with no ItemDrop or no build table are skipped.
                PieceTable table = item != null ? item.GetComponent<ItemDrop>()?.m_itemData.m_shared.m_buildPieces : null;
                if (table == null)
                {
                    continue;
                }

                foreach (GameObject prefab in table.m_pieces)
                {
                    Piece piece = prefab != null ? prefab.GetComponent<Piece>() : null;
                    // Deduplicated by name across every build table, keeping the first one seen.
                    // Only pieces with comfort above zero are kept.
                    if (piece != null && piece.m_comfort > 0 && seen.Add(piece.m_name))
                    {
                        s_comfortPrefabs.Add(piece);
                    }
                }
            }

            return s_comfortPrefabs;
        }

        /// <summary>
        /// A suggestion as one line of text.
        /// </summary>
        internal static string Describe(Suggestion suggestion)
        {
            string piece = Localization.instance.Localize(suggestion.Piece.m_name);
            // For example, "+2 Piece" or "+2 Piece (instead of Other)".
            return suggestion.Replaces == null
                ? string.Format("+{0} {1}", suggestion.Gain, piece)
                : string.Format("+{0} {1} (instead of {2})", suggestion.Gain, piece,
                    Localization.instance.Localize(suggestion.Replaces.m_name));
        }
    }
}
