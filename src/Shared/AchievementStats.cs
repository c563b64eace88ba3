using System.Collections.Generic;

namespace Prirotra.Shared
{
    /// <summary>
    /// Reading Valheim's achievement and counter state back.
    /// </summary>
    internal static class AchievementStats
    {
        /// <summary>
        /// An achievement's definition, by id, searching every list rather than assuming
        /// which one it lives in. Null when there is no such achievement.
        /// </summary>
        internal static Achievement Find(string id)
        {
            // Null until the achievements object exists.
            if (Achievements.m_instance == null)
            {
                return null;
            }

            // The first match across lists wins.
            foreach (AchievementList list in Achievements.m_instance.m_achievementLists)
            {
                foreach (Achievement candidate in list.m_achievements)
                {
                    if (candidate != null && candidate.m_id == id)
                    {
                        return candidate;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The counter family an achievement's conditions are recorded in, chosen by its
        /// difficulty requirement. Null while there is no profile loaded or no achievement.
        /// </summary>
        internal static PlayerProfile.PlayerStats StatsFor(Achievement achievement)
        {
            PlayerProfile profile = Game.instance?.GetPlayerProfile();
            if (profile == null || achievement == null)
            {
                return null;
            }

            // The difficulty requirement's int value picks the stats family.
            return profile.m_playerStats[(int)achievement.m_difficultyRequirement];
        }

        /// <summary>
        /// The counter names a list of requirements cares about, built once per list and
        /// rebuilt when the list changes size.
        /// </summary>
        internal static HashSet<string> Keys(List<Achievement.DictStatRequirement> triggers)
        {
            if (triggers == null)
            {
                // Null gives a fresh empty set, which is never cached.
                return new HashSet<string>();
            }

            // Keyed by the list instance. Only the count is compared, so a same-size change keeps
            // the old set.
            if (s_keys.TryGetValue(triggers, out KeyValuePair<int, HashSet<string>> cached)
                && cached.Key == triggers.Count)
            {
                return cached.Value;
            }

            HashSet<string> keys = new HashSet<string>();
            foreach (Achievement.DictStatRequirement requirement in triggers)
            {
                keys.Add(requirement.m_stat);
            }

            // The count is stored with the set, so a list that grows or shrinks is rebuilt next
            // time.
            s_keys[triggers] = new KeyValuePair<int, HashSet<string>>(triggers.Count, keys);
            return keys;
        }

        internal static HashSet<string> Keys(List<Achievement.EnemyStatRequirement> triggers)
        {
            if (triggers == null)
            {
                return new HashSet<string>();
            }

            // Shares s_keys with the other overload; entries are separate list objects, so they
            // don't collide.
            if (s_keys.TryGetValue(triggers, out KeyValuePair<int, HashSet<string>> cached)
                && cached.Key == triggers.Count)
            {
                return cached.Value;
            }

            HashSet<string> keys = new HashSet<string>();
            foreach (Achievement.EnemyStatRequirement requirement in triggers)
            {
                keys.Add(requirement.m_stat);
            }

            s_keys[triggers] = new KeyValuePair<int, HashSet<string>>(triggers.Count, keys);
            return keys;
        }

        /// <summary>
        /// True when a counter has been reached.
        /// </summary>
        internal static bool Has(Dictionary<string, float> stats, string key)
        {
            // For example, 0.5 is not done, while 1 or 3 is. A null dictionary is never done.
            return stats != null && stats.TryGetValue(key, out float value) && value >= DoneAt;
        }

        /// <summary>
        /// How many of the keys are done.
        /// </summary>
        internal static int CountDone(HashSet<string> keys, Dictionary<string, float> stats)
        {
            int done = 0;
            foreach (string key in keys)
            {
                if (Has(stats, key))
                {
                    done++;
                }
            }

            return done;
        }

        /// <summary>A counter at this value or above is a true.</summary>
        internal const float DoneAt = 1f;

        /// <summary>The counter families' key sets, keyed by the list that made them and
        /// remade when the list grows: one per family rather than one per call.</summary>
        private static readonly Dictionary<object, KeyValuePair<int, HashSet<string>>>
            s_keys = new Dictionary<object, KeyValuePair<int, HashSet<string>>>();
    }
}
