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
        public GridCommandEventArgs(GridItem item, object commandSource, CommandEventArgs originalArgs)
            : base(originalArgs)
        {
            Item = item;
            CommandSource = commandSource;
        }

        public GridItem Item { get; internal set; }

        public object CommandSource { get; private set; }

        public bool Canceled { get; set; }
    }

    public class GridPageChangedEventArgs : GridCommandEventArgs
    {
        public GridPageChangedEventArgs(GridItem item, object commandSource, CommandEventArgs originalArgs, int newPageIndex)
            : base(item, commandSource, originalArgs)
        {
            NewPageIndex = newPageIndex;
        }

        public int NewPageIndex { get; private set; }
    }

    public class GridSortCommandEventArgs : GridCommandEventArgs
    {
        public GridSortCommandEventArgs(GridItem item, object commandSource, CommandEventArgs originalArgs, string sortExpression)
            : base(item, commandSource, originalArgs)
        {
            SortExpression = sortExpression;
        }

        public string SortExpression { get; private set; }
    }

    /// <summary>
    /// Raised after an insert: the insert row and the rows the data source reports (-1 when the page saved it itself).
    /// </summary>
    public class GridInsertedEventArgs : EventArgs
    {
        public GridInsertedEventArgs(GridItem item, int affectedRows)
        {
            Item = item;
            AffectedRows = affectedRows;
        }

        public GridItem Item { get; private set; }

        public int AffectedRows { get; private set; }
    }
}
