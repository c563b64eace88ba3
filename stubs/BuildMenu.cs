// Stand-in for Valheim's build menu and hud: the tabs and their piece lists, the piece
// buttons, and the piece info. Plain: nothing is drawn, the host clicks and hovers.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>What a build menu tab shows: its tags and the pieces under each.</summary>
public interface IPieceList
{
    bool ShowTags { get; }
    int TagCount { get; }
    string GetTagDisplayName(int index);
    int GetTagIdByIndex(int index);
    void UpdateAvailableTags(PieceTable pieceTable);
    void GetAvailablePiecesWithTag(int tagId, PieceTable pieceTable, IList<Piece> resultOut);
}

public class TabHandler
{
    public readonly List<Tab> m_tabs = new List<Tab>();

    public class Tab
    {
        public Button m_button;
    }
}

public class BuildUiPieceButton : MonoBehaviour
{
    public Piece Piece { get; set; }
}

/// <summary>The build menu: a tab per build category, the shown list's tags and buttons.</summary>
public class BuildUi : MonoBehaviour
{
    public RectTransform m_tabContainer;
    public TabHandler m_tabHandler = new TabHandler();
    public List<IPieceList> m_pieceLists = new List<IPieceList>();
    public List<BuildUiPieceButton> m_pieceButtons = new List<BuildUiPieceButton>();
    public int m_availablePieceCount;
    public int m_currentPieceList = -1;
    public int m_currentTag;
    public PieceTable m_pieceTable;

    /// <summary>The menu as the game's UI holds it before it wakes: a tab for each build
    /// category of the table, each a button with its name under it.</summary>
    public static BuildUi Create(PieceTable table)
    {
        GameObject menu = new GameObject("BuildUi", typeof(RectTransform));
        menu.SetActive(false);
        BuildUi buildUi = menu.AddComponent<BuildUi>();
        buildUi.m_pieceTable = table;
        buildUi.m_tabContainer = (RectTransform)new GameObject("Tabs", typeof(RectTransform)).transform;
        buildUi.m_tabContainer.SetParent(menu.transform, false);
        foreach (string category in Categories(table))
        {
            GameObject tab = new GameObject(category, typeof(RectTransform), typeof(Button));
            tab.transform.SetParent(buildUi.m_tabContainer, false);
            GameObject text = new GameObject("Text", typeof(RectTransform), typeof(TMP_Text));
            text.GetComponent<TMP_Text>().text = category;
            text.transform.SetParent(tab.transform, false);
            buildUi.m_tabHandler.m_tabs.Add(new TabHandler.Tab { m_button = tab.GetComponent<Button>() });
        }

        menu.SetActive(true);
        return buildUi;
    }

    private static IEnumerable<string> Categories(PieceTable table)
    {
        return table.m_pieces.Select(prefab => prefab.GetComponent<Piece>().m_category).Distinct();
    }

    /// <summary>A list for each category, and each tab's click showing the list at its index.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Awake()
    {
        this.m_pieceLists.AddRange(Categories(this.m_pieceTable).Select(category => new CategoryList(category)));
        for (int index = 0; index < this.m_tabHandler.m_tabs.Count; index++)
        {
            int list = index;
            this.m_tabHandler.m_tabs[index].m_button.onClick.AddListener(() => this.SelectList(list));
        }
    }

    public void SelectList(int index)
    {
        this.m_currentPieceList = index;
        this.m_currentTag = 0;
        this.Show();
    }

    public void SelectTag(int index)
    {
        this.m_currentTag = index;
        this.Show();
    }

    /// <summary>Draws the shown list: its tags, then the buttons of the selected tag's pieces.</summary>
    public void Show()
    {
        IPieceList list = this.m_pieceLists[this.m_currentPieceList];
        list.UpdateAvailableTags(this.m_pieceTable);
        int tag = list.ShowTags && list.TagCount > 0
            ? list.GetTagIdByIndex(System.Math.Min(this.m_currentTag, list.TagCount - 1))
            : -1;
        List<Piece> pieces = new List<Piece>();
        list.GetAvailablePiecesWithTag(tag, this.m_pieceTable, pieces);

        while (this.m_pieceButtons.Count < pieces.Count)
        {
            this.m_pieceButtons.Add(new GameObject("PieceButton", typeof(RectTransform), typeof(BuildUiPieceButton))
                .GetComponent<BuildUiPieceButton>());
        }

        this.m_pieceButtons.RemoveRange(pieces.Count, this.m_pieceButtons.Count - pieces.Count);
        for (int index = 0; index < pieces.Count; index++)
        {
            this.m_pieceButtons[index].Piece = pieces[index];
        }

        this.m_availablePieceCount = pieces.Count;
        this.UpdatePieceButtons();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdatePieceButtons()
    {
    }

    /// <summary>The game's own list for a category: its known pieces, no tags.</summary>
    private sealed class CategoryList : IPieceList
    {
        private readonly string _category;

        public CategoryList(string category)
        {
            this._category = category;
        }

        public bool ShowTags
        {
            get { return false; }
        }

        public int TagCount
        {
            get { return 0; }
        }

        public string GetTagDisplayName(int index)
        {
            return this._category;
        }

        public int GetTagIdByIndex(int index)
        {
            return -1;
        }

        public void UpdateAvailableTags(PieceTable pieceTable)
        {
        }

        public void GetAvailablePiecesWithTag(int tagId, PieceTable pieceTable, IList<Piece> resultOut)
        {
            foreach (Piece piece in pieceTable.m_availablePieces.Where(piece => piece.m_category == this._category))
            {
                resultOut.Add(piece);
            }
        }
    }
}

/// <summary>The hud: the build menu it holds, and the piece info.</summary>
public class Hud : MonoBehaviour
{
    public static Hud instance;

    public BuildUi m_buildUi;
    public TMP_Text m_pieceDescription;

    private void Awake()
    {
        instance = this;
        this.m_pieceDescription = new GameObject("PieceDescription", typeof(RectTransform), typeof(TMP_Text)).GetComponent<TMP_Text>();
    }

    /// <summary>Each frame: draws the shown list again when its piece count no longer matches.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Update()
    {
        BuildUi buildUi = this.m_buildUi;
        if (buildUi != null && buildUi.isActiveAndEnabled && buildUi.m_currentPieceList >= 0
            && buildUi.m_availablePieceCount != buildUi.m_pieceButtons.Count)
        {
            buildUi.Show();
        }
    }

    /// <summary>The info shown on hovering a piece in the build menu.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetupPieceInfo(Piece piece)
    {
        this.m_pieceDescription.text = Localization.instance.Localize(piece.m_name);
    }
}
