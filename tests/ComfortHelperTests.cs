/*
 * Tests the plug-in end to end through the example host: each test rebuilds a world from the JSON
 * below, sometimes changed first, then types console commands, opens build menu tabs or hovers
 * pieces and compares the text shown. The settings, the placed pieces and the scene singletons are
 * all static, so a test that flips a setting puts it back in a finally block. At the origin the
 * world's comfort is 6: Hearth 2 beats Campfire 1 for Fire, Stool 1 for Chair, Maypole 1 on its
 * own, plus the base 2, while Table at 30 m is out of the 10 m radius.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ComfortHelper;
using ComfortHelper.Example;
using Xunit;

// The patches and the mod's state are static: one plug-in, one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ComfortHelper.Tests
{
    public class ComfortHelperTests
    {
        private const string World = """
            { "Pieces": [
                { "Name": "$workbench", "Text": "Workbench", "Category": "Crafting" },
                { "Name": "$campfire", "Text": "Campfire", "Category": "Misc", "Group": "Fire", "Comfort": 1 },
                { "Name": "$hearth", "Text": "Hearth", "Category": "Misc", "Group": "Fire", "Comfort": 2 },
                { "Name": "$maypole", "Text": "Maypole", "Category": "Misc", "Comfort": 1 },
                { "Name": "$turnip", "Text": "Jack-o-turnip", "Category": "Misc", "Comfort": 1 },
                { "Name": "$stool", "Text": "Stool", "Category": "Furniture", "Group": "Chair", "Comfort": 1 },
                { "Name": "$chair", "Text": "Chair", "Category": "Furniture", "Group": "Chair", "Comfort": 2 },
                { "Name": "$throne", "Text": "Throne", "Category": "Furniture", "Group": "Chair", "Comfort": 3 },
                { "Name": "$table", "Text": "Table", "Category": "Furniture", "Group": "Table", "Comfort": 2 } ],
              "Placed": [
                { "Name": "$campfire", "At": [3, 0, 0] }, { "Name": "$hearth", "At": [0, 0, 5] },
                { "Name": "$stool", "At": [-2, 0, 1] }, { "Name": "$maypole", "At": [5, 0, 5] },
                { "Name": "$table", "At": [30, 0, 0] } ],
              "Player": { "At": [0, 0, 0], "InShelter": true, "Known": [ "$workbench", "$campfire", "$hearth",
                "$maypole", "$turnip", "$stool", "$chair", "$table" ] },
              "ComfortReached": 9 }
            """;

        /// <summary>
        /// xUnit builds a new instance per test; LoadPlugins only loads the plug-in the first time,
        /// so settings and patches are bound once.
        /// </summary>
        public ComfortHelperTests()
        {
            Host.LoadPlugins();
        }

        /// <summary>
        /// Each call builds a fresh world, replacing the static instances and the placed pieces
        /// left by the previous test.
        /// </summary>
        private static void Load(Action<WorldFile> change = null)
        {
            WorldFile world = Host.Read(World);
            // Runs before Build so a change such as a null player or other known pieces shapes the
            // built scene.
            change?.Invoke(world);
            Host.Build(world);
        }

        /// <summary>
        /// Finds the prefab among the player's known pieces; throws if the name is unknown.
        /// </summary>
        private static Piece Known(string name)
        {
            return Player.m_localPlayer.m_buildPieces.m_availablePieces.First(piece => piece.m_name == name);
        }

        /// <summary>The buttons shown, each as its piece and its check.</summary>
        private static string[] Buttons(BuildUi menu)
        {
            // Trim drops the trailing space when Check returns null, so a piece without a check
            // reads as its name alone.
            return menu.m_pieceButtons
                .Select(button => (Localization.instance.Localize(button.Piece.m_name) + " " + Host.Check(button)).Trim())
                .ToArray();
        }

        private static BuildUi OpenTab(int index)
        {
            BuildUi menu = Host.OpenBuildMenu();
            // Clicking runs the listener added in BuildUi.Awake, which selects the list at the
            // tab's index and shows it.
            menu.m_tabHandler.m_tabs[index].m_button.onClick.Invoke();
            return menu;
        }

        [Fact]
        public void Comfort_command_reports_comfort_here_and_the_best_piece_to_add_per_group()
        {
            Load();

            // Reachable 10 comes from the known best per group: Hearth 2, Chair 2, Table 2,
            // Maypole 1, Jack-o-turnip 1, plus 2; the unknown Throne beats Chair by 1.
            Assert.Equal(new[]
            {
                "ComfortHelper: comfort here 6, best so far 9 (Comfort is King needs 20).",
                "  With the pieces you know, the most you can reach is 10. Pieces you haven't unlocked yet add up to 1 more.",
                "  Within 10 m, add:",
                "    +2 Table",
                "    +1 Chair (instead of Stool)",
                "    +1 Jack-o-turnip",
            }, Host.Type("comfort"));
        }

        [Fact]
        public void Comfort_command_without_a_shelter_a_character_or_anything_to_add()
        {
            // Out of a shelter the stub's comfort level is always 1, whatever stands nearby.
            Load(world => world.Player.InShelter = false);
            List<string> lines = Host.Type("comfort");
            Assert.StartsWith("ComfortHelper: comfort here 1,", lines[0]);
            Assert.Equal("  You are not under a roof: pieces only count in a shelter.", lines[1]);

            // Knowing only Hearth and Maypole gives 2 + 2 + 1 = 5; the unknown Throne 3, Table 2
            // and Jack-o-turnip 1 add up to the 6 more.
            Load(world => world.Player.Known = new List<string> { "$hearth", "$maypole" });
            Assert.Equal(new[]
            {
                "  With the pieces you know, the most you can reach is 5. Pieces you haven't unlocked yet add up to 6 more.",
                "  Nothing you know would raise it here.",
            }, Host.Type("comfort").Skip(1));

            Load(world => world.Player = null);
            Assert.Equal(new[] { "ComfortHelper: load into a world with a character first." }, Host.Type("comfort"));
        }

        [Fact]
        public void Comfort_tab_tags_the_known_comfort_pieces_by_group_ungrouped_last()
        {
            Load();
            // The categories come out as Crafting, Misc and Furniture in piece order, so the
            // Comfort tab lands at index 3.
            BuildUi menu = OpenTab(3);

            Assert.Equal(new[] { "Crafting", "Misc", "Furniture", "Comfort" }, menu.m_tabHandler.m_tabs.Select(Host.TabName));
            IPieceList list = menu.m_pieceLists[menu.m_currentPieceList];
            Assert.Equal(new[]
            {
                "<color=#7CFC7C>Fires +2</color>", "<color=#7CFC7C>Seats +1</color>", "Tables", "<color=#7CFC7C>Each counts +1</color>",
            }, Enumerable.Range(0, list.TagCount).Select(list.GetTagDisplayName));
            // Tag 1 holds the Chair group; Stool is placed within 10 m and counts, Chair is known
            // but not placed.
            menu.SelectTag(1);
            Assert.Equal(new[] { "Chair", "Stool green" }, Buttons(menu));
            menu.SelectTag(3);
            Assert.Equal(new[] { "Maypole green", "Jack-o-turnip" }, Buttons(menu));
        }

        [Fact]
        public void Comfort_tab_is_left_out_when_switched_off_or_the_tabs_are_unexpected()
        {
            // The setting is read while the world is built, so it is switched off before Load and
            // restored after.
            ComfortHelperPlugin.ComfortTab.Value = false;
            try
            {
                Load();
                Assert.Equal(3, Host.OpenBuildMenu().m_tabHandler.m_tabs.Count);
            }
            finally
            {
                ComfortHelperPlugin.ComfortTab.Value = true;
            }

            TextWriter console = Console.Out;
            StringWriter log = new StringWriter();
            // The plug-in log writes to the console, so the warning is caught by redirecting
            // Console.Out.
            Console.SetOut(log);
            try
            {
                // With every piece in Misc there is a single tab, a layout the test expects the
                // mod to refuse.
                Load(world => world.Pieces.ForEach(piece => piece.Category = "Misc"));
                Assert.Equal(new[] { "Misc" }, Host.OpenBuildMenu().m_tabHandler.m_tabs.Select(Host.TabName));
            }
            finally
            {
                Console.SetOut(console);
            }

            Assert.Contains("Build menu tabs have an unexpected layout; the Comfort tab is disabled.", log.ToString());
        }

        [Fact]
        public void Checks_are_green_where_the_piece_counts_grey_where_another_does_and_in_other_tabs_on_request()
        {
            Load();
            BuildUi menu = OpenTab(3);
            // Hearth counts for Fire, so the Campfire placed beside it is grey.
            Assert.Equal(new[] { "Hearth green", "Campfire grey" }, Buttons(menu));
            menu.SelectTag(2);
            // Table is placed 30 m away, beyond the radius, so it gets no check.
            Assert.Equal(new[] { "Table" }, Buttons(menu));

            menu.SelectList(1);
            // Without the setting the Misc tab shows no checks; the order follows the player's
            // known list.
            Assert.Equal(new[] { "Campfire", "Hearth", "Maypole", "Jack-o-turnip" }, Buttons(menu));
            ComfortHelperPlugin.ChecksInAllTabs.Value = true;
            try
            {
                // Selecting the list again redraws it with the new setting in force.
                menu.SelectList(1);
                Assert.Equal(new[] { "Campfire grey", "Hearth green", "Maypole green", "Jack-o-turnip" }, Buttons(menu));
            }
            finally
            {
                ComfortHelperPlugin.ChecksInAllTabs.Value = false;
            }
        }

        [Fact]
        public void Checks_are_drawn_again_when_the_player_moves()
        {
            Load();
            BuildUi menu = OpenTab(3);
            menu.SelectTag(2);

            // At (28, 0, 0) the Table is 2 m away and counts, while Campfire and Hearth fall out
            // of range.
            Host.Move(new[] { 28f, 0f, 0f });
            // Two frames pass before the checks are compared.
            Hud.instance.Update();
            Hud.instance.Update();

            Assert.Equal(new[] { "Table green" }, Buttons(menu));
        }

        [Fact]
        public void Piece_info_notes_what_the_piece_would_add_here()
        {
            Load();

            // Hearth is placed within 10 m and is its group's best, hence the green note.
            Assert.Equal("Hearth\n\n<color=#ffb347>Comfort +2</color> (Fires: only the best one nearby counts)"
                + "\n<color=#7CFC7C>Already counts here.</color>", Host.Hover(Known("$hearth")));
            Assert.EndsWith("\nHearth already counts here; this one adds nothing.", Host.Hover(Known("$campfire")));
            Assert.EndsWith("\nStool counts here now: <color=#7CFC7C>+1 more</color> with this one.", Host.Hover(Known("$chair")));
            Assert.Equal("Jack-o-turnip\n\n<color=#ffb347>Comfort +1</color> (counts once, next to everything else)"
                + "\nNothing like it within 10 m: <color=#7CFC7C>+1 here</color>.", Host.Hover(Known("$turnip")));
            // Workbench has no comfort, so its info stays the bare name.
            Assert.Equal("Workbench", Host.Hover(Known("$workbench")));

            ComfortHelperPlugin.HoverInfo.Value = false;
            try
            {
                Assert.Equal("Hearth", Host.Hover(Known("$hearth")));
            }
            finally
            {
                ComfortHelperPlugin.HoverInfo.Value = true;
            }
        }

        [Fact]
        public void Piece_info_notes_change_after_the_player_moves()
        {
            Load();
            // At the origin no Table counts, so the hover reports the +2 it would add.
            Assert.EndsWith("+2 here</color>.", Host.Hover(Known("$table")));

            Host.Move(new[] { 28f, 0f, 0f });

            // After the move the placed Table counts, and the same hover now reports it.
            Assert.EndsWith("Already counts here.</color>", Host.Hover(Known("$table")));
        }
    }
}
