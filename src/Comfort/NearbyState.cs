using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ComfortHelper
{
    /// <summary>
    /// What's within comfort range, refreshed at most once a second.
    /// </summary>
    internal static class NearbyState
    {
        /// <summary>
        /// Starts at zero, so the first call always refreshes.
        /// </summary>
        private static float s_nextUpdate;

        /// <summary>
        /// Goes up each time what counts nearby changes.
        /// </summary>
        internal static int Version { get; private set; }

        /// <summary>
        /// Refresh what's nearby on a second's beat. True when what counts changed.
        /// </summary>
        internal static bool Update(Player player, bool force = false)
        {
            if (!force && Time.time < s_nextUpdate)
            {
                return false;
            }

            s_nextUpdate = Time.time + 1f;
            // The next buffers are filled and compared against the current ones, then swapped. The
            // old ones become scratch and are cleared on the next call.
            s_nextBest.Clear();
            s_nextNames.Clear();
            Comfort.Nearby(player.transform.position, s_nextBest, s_nextNames);

            // Changed when the set of names in range differs or any group's counting piece changes
            // name. A changed comfort value under the same name is not a change.
            bool changed = !s_nextNames.SetEquals(s_names) || !SameCounting(s_nextBest, s_best);
            (s_best, s_nextBest) = (s_nextBest, s_best);
            (s_names, s_nextNames) = (s_nextNames, s_names);
            if (changed)
            {
                // Bumping Version is what clears the hover-text cache.
                Version++;
            }

            return changed;
        }

        /// <summary>True when the same pieces count around here as before.</summary>
        private static bool SameCounting(Dictionary<string, Piece> a, Dictionary<string, Piece> b)
        {
            if (a.Count != b.Count)
            {
                return false;
            }

            foreach (KeyValuePair<string, Piece> entry in a)
            {
                // Compared by name, so another placed copy of the same piece taking over is not a
                // change.
                if (!b.TryGetValue(entry.Key, out Piece piece) || piece.m_name != entry.Value.m_name)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>True when the piece is within the comfort radius of the player.</summary>
        internal static bool IsHere(Piece piece)
        {
            // By name, so any placed copy in range makes every piece of that name count as here.
            return s_names.Contains(piece.m_name);
        }

        // Read on every drawn button, every frame the comfort tab is open: swapped
        // with scratch buffers instead of allocated over and over.
        private static Dictionary<string, Piece> s_best = new Dictionary<string, Piece>();
        /// <summary>
        /// Read only after an Update has swapped in fresh values; empty until then.
        /// </summary>
        private static HashSet<string> s_names = new HashSet<string>();
        private static Dictionary<string, Piece> s_nextBest = new Dictionary<string, Piece>();
        private static HashSet<string> s_nextNames = new HashSet<string>();

        /// <summary>True when this piece is the one counting for its group here.</summary>
        internal static bool Counts(Piece piece)
        {
            return s_best.TryGetValue(Comfort.GroupOf(piece), out Piece best) && best.m_name == piece.m_name;
        }

        /// <summary>The piece counting here for the group, or null.</summary>
        internal static Piece Counting(Piece piece)
        {
            return s_best.TryGetValue(Comfort.GroupOf(piece), out Piece best) ? best : null;
        }

        /// <summary>A group's comfort right here (the "no group" line counts them all).</summary>
        internal static int GroupComfort(Piece.ComfortGroup group)
        {
            if (group == Piece.ComfortGroup.None)
            {
                // Ungrouped entries are keyed by piece name, so they are all summed.
                return s_best.Values
                    .Where(p => p.m_comfortGroup == Piece.ComfortGroup.None)
                    .Sum(p => p.GetComfort());
            }

            // The enum name is the key GroupOf gives grouped pieces.
            return s_best.TryGetValue(group.ToString(), out Piece best) ? best.GetComfort() : 0;
        }
    }
}
