/*
 * Turns each comfort group into the label shown on the comfort tab's group tags and in the piece
 * hover notes; ComfortPieceList and the hover text both get their group names from here.
 */
namespace ComfortHelper
{
    /// <summary>
    /// Comfort groups, by readable names.
    /// </summary>
    internal static class ComfortGroups
    {
        /// <summary>The group's name as shown in the tab and the piece notes.</summary>
        internal static string Name(Piece.ComfortGroup group)
        {
            switch (group)
            {
                // Ungrouped pieces are keyed by their own name in Comfort.GroupOf, so each
                // different one adds its comfort instead of competing for one slot.
                case Piece.ComfortGroup.None:
                    return "Each counts";
                case Piece.ComfortGroup.Fire:
                    return "Fires";
                case Piece.ComfortGroup.Bed:
                    return "Beds";
                case Piece.ComfortGroup.Banner:
                    return "Banners";
                case Piece.ComfortGroup.Chair:
                    return "Seats";
                case Piece.ComfortGroup.Table:
                    return "Tables";
                case Piece.ComfortGroup.Shelves:
                    return "Displays";
                case Piece.ComfortGroup.Carpet:
                    return "Rugs";
                case Piece.ComfortGroup.TableDecoration:
                    return "Decorations";
                case Piece.ComfortGroup.Fireplace:
                    return "Garlands";
                case Piece.ComfortGroup.HangingLantern:
                    return "Lanterns";
                case Piece.ComfortGroup.Recreation:
                    return "Leisure";
                // Any value without a case falls back to the enum member's own name, so every
                // group still gets a label.
                default:
                    return group.ToString();
            }
        }
    }
}
