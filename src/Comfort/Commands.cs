/*
 * Registers a "comfort" console command that builds a Comfort report for the local player and
 * prints it. The printout gives current comfort, the most reached so far, shelter state, the best
 * total reachable with known pieces, the comfort still locked, and suggestions sorted by gain.
 */
using BepInEx.Configuration;

namespace ComfortHelper
{
    /// <summary>
    /// Comfort and what would raise it, by console command.
    /// </summary>
    internal static class Commands
    {
        public static void Register()
        {
            try
            {
                // Constructing the command is what registers it; the object isn't kept.
                new Terminal.ConsoleCommand(
                    "comfort",
                    "ComfortHelper: your comfort here and the pieces that would raise it",
                    (args) => Run(args));
            }
            catch (System.Exception e)
            {
                // A failure only logs a warning, so the rest of the plugin keeps loading.
                ComfortHelperPlugin.Log.LogWarning("Couldn't add console commands: " + e.Message);
            }
        }

        private static void Run(Terminal.ConsoleEventArgs args)
        {
            Player player = Player.m_localPlayer;
            if (player == null)
            {
                // Build reads the player's position and recipes, so nothing can be reported
                // without one.
                Say(args, "ComfortHelper: load into a world with a character first.");
                return;
            }

            ComfortReport report = Comfort.Build(player);

            // The best so far is printed with no decimals, and the 20 is fixed text.
            Say(args, string.Format("ComfortHelper: comfort here {0}, best so far {1:0} ", report.Current, report.MaxReached)
                + "(Comfort is King needs 20).");
            if (!report.InShelter)
            {
                Say(args, "  You are not under a roof: pieces only count in a shelter.");
            }

            // The locked total is only mentioned when it is above zero.
            Say(args, string.Format("  With the pieces you know, the most you can reach is {0}.", report.BestKnown)
                + (report.Locked > 0 ? string.Format(" Pieces you haven't unlocked yet add up to {0} more.", report.Locked) : ""));

            if (report.Suggestions.Count == 0)
            {
                Say(args, "  Nothing you know would raise it here.");
                return;
            }

            Say(args, "  Within 10 m, add:");
            // Build has already sorted these, largest gain first.
            foreach (Suggestion suggestion in report.Suggestions)
            {
                Say(args, "    " + Comfort.Describe(suggestion));
            }
        }

        private static void Say(Terminal.ConsoleEventArgs args, string text)
        {
            // Text goes to the console when there is a context, and to the log when there isn't.
            if (args?.Context != null)
            {
                args.Context.AddString(text);
            }
            else
            {
                ComfortHelperPlugin.Log.LogInfo(text);
            }
        }
    }
}
