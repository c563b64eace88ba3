/*
 * Supplies the build menu's comfort tab through IPieceList: one tag per comfort group that has a
 * piece with comfort in the current table, ungrouped pieces last, and each tag's pieces sorted by
 * comfort from most to least. Tag ids are indexes into the enum's value array, so
 * UpdateAvailableTags has to run before the tag methods can be asked about a given index.
 */
using System.Collections.Generic;
using System.Linq;

namespace ComfortHelper
{
    /// <summary>
    /// The comfort tab's list: every bit of comfort, grouped the way comfort counts it.
    /// </summary>
    internal sealed class ComfortPieceList : IPieceList
    {
        public ComfortPieceList(string displayName)
        {
            DisplayName = displayName;
        }

        public string DisplayName { get; }
        public bool ShowTags { get { return true; } }
        public bool CanCustomizeTags { get { return false; } }
        public int TagCount { get { return this._availableTags.Count; } }
        public int TagSeparatorIndex { get { return -1; } }

        public string GetTagDisplayName(int index)
        {
            // The index selects a tag, and the tag is itself an index into _groups.
            Piece.ComfortGroup group = this._groups[this._availableTags[index]];
            string name = ComfortGroups.Name(group);
            // Reads NearbyState's last refresh; a Fires group whose best nearby piece gives 2
            // shows up green as "Fires +2".
            int comfort = NearbyState.GroupComfort(group);
            return comfort > 0
                ? string.Format("<color=#7CFC7C>{0} +{1}</color>", name, comfort)
                : name;
        }

        public int GetTagIdByIndex(int index)
        {
            return this._availableTags[index];
        }

        public void UpdateAvailableTags(PieceTable pieceTable)
        {
            // Only pieces that give comfort decide which tags appear.
            HashSet<Piece.ComfortGroup> present = new HashSet<Piece.ComfortGroup>();
            foreach (Piece piece in pieceTable.m_availablePieces)
            {
                if (piece.m_comfort > 0)
                {
                    present.Add(piece.m_comfortGroup);
                }
            }

            this._availableTags.Clear();
            for (int index = 0; index < this._groups.Length; index++)
            {
                // None is skipped here so it can be appended after every named group.
                if (this._groups[index] != Piece.ComfortGroup.None && present.Contains(this._groups[index]))
                {
                    this._availableTags.Add(index);
                }
            }

            // Pieces with no group come last.
            if (present.Contains(Piece.ComfortGroup.None))
            {
                // The id added is None's position in _groups, so GetTagIdByIndex and
                // GetAvailablePiecesWithTag read it the same way as the other tags.
                this._availableTags.Add(System.Array.IndexOf(this._groups, Piece.ComfortGroup.None));
            }
        }

        public void GetAvailablePiecesWithTag(int tagId, PieceTable pieceTable, IList<Piece> resultOut)
        {
            // A tag id outside _groups lists every comfort piece; the sort is stable, so pieces of
            // equal comfort keep the table's order.
            foreach (Piece piece in pieceTable.m_availablePieces
                .Where(p => p.m_comfort > 0
                    && (tagId < 0 || tagId >= this._groups.Length || p.m_comfortGroup == this._groups[tagId]))
                .OrderByDescending(p => p.m_comfort))
            {
                resultOut.Add(piece);
            }
        }

        /// <summary>All the groups, the ungrouped one included.</summary>
        private readonly Piece.ComfortGroup[] _groups =
            (Piece.ComfortGroup[])System.Enum.GetValues(typeof(Piece.ComfortGroup));

        /// <summary>The groups present, as indexes into the above.</summary>
        private readonly List<int> _availableTags = new List<int>();
    }
}
