// Stand-in for the Telerik.Web.UI RadGrid event argument and handler types (only the members this project calls).
using System;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public delegate void GridCommandEventHandler(object sender, GridCommandEventArgs e);

    public delegate void GridInsertedEventHandler(object sender, GridInsertedEventArgs e);

    public delegate void GridPageChangedEventHandler(object sender, GridPageChangedEventArgs e);

    public delegate void GridSortCommandEventHandler(object sender, GridSortCommandEventArgs e);

    /// <summary>
    /// A command from a button in the grid: its CommandName and CommandArgument, the row it came from, and Canceled,
    /// which stops the grid's own handling of the command.
    /// </summary>
    public class GridCommandEventArgs : CommandEventArgs
    {
        public GridCommandEventArgs(GridItem item, CommandEventArgs originalArgs)
            : base(originalArgs)
        {
            Item = item;
        }

        public GridItem Item { get; internal set; }

        public bool Canceled { get; set; }
    }

    public class GridPageChangedEventArgs : GridCommandEventArgs
    {
        public GridPageChangedEventArgs(GridItem item, CommandEventArgs originalArgs, int newPageIndex)
            : base(item, originalArgs)
        {
            NewPageIndex = newPageIndex;
        }

        public int NewPageIndex { get; private set; }
    }

    public class GridSortCommandEventArgs : GridCommandEventArgs
    {
        public GridSortCommandEventArgs(GridItem item, CommandEventArgs originalArgs, string sortExpression)
            : base(item, originalArgs)
        {
            SortExpression = sortExpression;
        }

        public string SortExpression { get; private set; }
    }

    /// <summary>
    /// Raised after an insert.
    /// </summary>
    public class GridInsertedEventArgs : EventArgs
    {
    }
}
