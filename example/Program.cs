using System;
using System.IO;
using System.Linq;
using ComfortHelper.Example;

// Loads the plug-in, builds the world from the file named, opens the build menu and
// hovers each known comfort piece, then types each line of standard input into the console.
Host.LoadPlugins();
Host.Build(Host.Read(File.ReadAllText(args[0])));

if (Player.m_localPlayer != null)
{
    BuildUi menu = Host.OpenBuildMenu();
    foreach (TabHandler.Tab tab in menu.m_tabHandler.m_tabs)
    {
        tab.m_button.onClick.Invoke();
        Console.WriteLine("Tab " + Host.TabName(tab));
        IPieceList list = menu.m_pieceLists[menu.m_currentPieceList];
        int tags = list.ShowTags ? list.TagCount : 0;
        for (int tag = 0; tag < Math.Max(1, tags); tag++)
        {
            if (tags > 0)
            {
                menu.SelectTag(tag);
                Console.WriteLine("  " + list.GetTagDisplayName(tag));
            }

            foreach (BuildUiPieceButton button in menu.m_pieceButtons)
            {
                string check = Host.Check(button);
                Console.WriteLine("    " + Localization.instance.Localize(button.Piece.m_name) + (check != null ? "  [" + check + " check]" : ""));
            }
        }
    }

    foreach (Piece piece in Player.m_localPlayer.m_buildPieces.m_availablePieces.Where(p => p.m_comfort > 0))
    {
        Console.WriteLine();
        Console.WriteLine("Hover: " + Host.Hover(piece));
    }

    Console.WriteLine();
}

string line;
while ((line = Console.ReadLine()) != null)
{
    Console.WriteLine("> " + line);
    Host.Type(line).ForEach(Console.WriteLine);
}
