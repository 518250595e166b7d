// Stand-in for the Telerik.Web.UI RadGrid control (only the members this project calls), built on ASP.NET's GridView.
// Markup declares <Columns> with asp:BoundField / asp:TemplateField as for a GridView. Commands from buttons in the grid
// raise ItemCommand and then the command's own event; "InitInsert" shows an editable insert row above the data rows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    /// <summary>
    /// Unlike Telerik's RadGrid, which does not derive from GridView, this stub inherits GridView.
    /// The members here translate RadGrid's commands into GridView's edit index, page index and
    /// data source calls.
    /// </summary>
    public class RadGrid : GridView
    {
        public const string InitInsertCommandName = "InitInsert";
        public const string UpdateCommandName = "Update";
        public const string DeleteCommandName = "Delete";
        public const string EditCommandName = "Edit";
        public const string CancelCommandName = "Cancel";
        public const string FilterCommandName = "Filter";

        // GridView's own names: its pager and sort links, and the pages' Insert buttons.
        private const string PageCommandName = "Page";
        private const string SortCommandName = "Sort";
        private const string InsertCommandName = "Insert";
        private const string InsertItemID = "InsertItem";

        private GridTableView _masterTableView;
        private ICollection _fields;
        // Set when the grid's own state (edit row, insert row, page, sort) changes; cleared when rows are bound.
        private bool _stateChanged;

        public event GridCommandEventHandler ItemCommand;
        public event GridCommandEventHandler DeleteCommand;
        public event GridCommandEventHandler UpdateCommand;
        public event GridCommandEventHandler InsertCommand;
        public event GridInsertedEventHandler ItemInserted;
        public new event GridPageChangedEventHandler PageIndexChanged;
        public event GridSortCommandEventHandler SortCommand;

        public GridTableView MasterTableView
        {
            get
            {
                if (_masterTableView == null)
                    _masterTableView = new GridTableView(this);
                return _masterTableView;
            }
        }

        public int CurrentPageIndex
        {
            set
            {
                int index = Math.Max(0, value);
                if (index != PageIndex)
                {
                    PageIndex = index;
                    _stateChanged = true;
                }
            }
        }

        /// <summary>
        /// Binds the rows again from DataSourceID or from the DataSource the page last set.
        /// </summary>
        public void Rebind()
        {
            if (IsBoundUsingDataSourceID || DataSource != null)
                DataBind();
        }

        internal bool IsItemInserted
        {
            get
            {
                object o = ViewState["IsItemInserted"];
                return o != null && (bool)o;
            }
            set
            {
                if (value != IsItemInserted)
                {
                    ViewState["IsItemInserted"] = value;
                    // An empty grid needs its table (with the header) to hold the insert row; the setting is made here,
                    // outside binding, since changing it asks the grid to bind again.
                    if (value && !ShowHeaderWhenEmpty)
                        ShowHeaderWhenEmpty = true;
                    MarkChanged();
                }
            }
        }

        private string GridSortExpression
        {
            get { return (string)ViewState["GridSortExpression"] ?? string.Empty; }
            set { ViewState["GridSortExpression"] = value; }
        }

        private bool GridSortDescending
        {
            get
            {
                object o = ViewState["GridSortDescending"];
                return o != null && (bool)o;
            }
            set { ViewState["GridSortDescending"] = value; }
        }

        internal bool IsSorted
        {
            get { return GridSortExpression.Length > 0; }
        }

        internal void ClearSort()
        {
            if (IsSorted)
            {
                GridSortExpression = string.Empty;
                GridSortDescending = false;
                MarkChanged();
            }
        }

        internal void SetItemEditMode(GridItem item, bool edit)
        {
            if (item.RowState.HasFlag(DataControlRowState.Insert))
            {
                IsItemInserted = edit;
            }
            else if (edit)
            {
                if (item.RowIndex >= 0 && EditIndex != item.RowIndex)
                {
                    EditIndex = item.RowIndex;
                    MarkChanged();
                }
            }
            else if (EditIndex >= 0 && EditIndex == item.RowIndex)
            {
                EditIndex = -1;
                MarkChanged();
            }
        }

        private void MarkChanged()
        {
            _stateChanged = true;
            if (IsBoundUsingDataSourceID)
                RequiresDataBinding = true;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Sortable like the original columns: a bound column sorts by its data field unless markup says otherwise.
            if (AllowSorting)
            {
                foreach (DataControlField field in Columns)
                {
                    BoundField bound = field as BoundField;
                    if (bound != null && string.IsNullOrEmpty(bound.SortExpression) && !string.IsNullOrEmpty(bound.DataField))
                        bound.SortExpression = bound.DataField;
                }
            }
        }

        protected override GridViewRow CreateRow(int rowIndex, int dataSourceIndex, DataControlRowType rowType, DataControlRowState rowState)
        {
            if ((rowState & (DataControlRowState.Edit | DataControlRowState.Insert)) != 0)
                return new GridEditFormItem(this, rowIndex, dataSourceIndex, rowType, rowState);
            return new GridItem(this, rowIndex, dataSourceIndex, rowType, rowState);
        }

        protected override ICollection CreateColumns(PagedDataSource dataSource, bool useDataSource)
        {
            _fields = base.CreateColumns(dataSource, useDataSource);
            return _fields;
        }

        protected override int CreateChildControls(IEnumerable dataSource, bool dataBinding)
        {
            int count = base.CreateChildControls(dataSource, dataBinding);
            if (IsItemInserted)
                AddInsertItem(dataBinding);
            return count;
        }

        protected override void PerformDataBinding(IEnumerable data)
        {
            _stateChanged = false;
            base.PerformDataBinding(SortData(data));
        }

        private void AddInsertItem(bool dataBinding)
        {
            Table table = null;
            foreach (Control c in Controls)
            {
                table = c as Table;
                if (table != null)
                    break;
            }
            if (table == null || _fields == null)
                return;

            GridEditFormItem item = (GridEditFormItem)CreateRow(-1, -1, DataControlRowType.DataRow, DataControlRowState.Insert);
            item.ID = InsertItemID;
            foreach (DataControlField field in _fields)
            {
                DataControlFieldCell cell = new DataControlFieldCell(field);
                field.InitializeCell(cell, DataControlCellType.DataCell, InsertStateOf(field), -1);
                item.Cells.Add(cell);
            }

            // Above the first data row (after the header and a top pager), else at the end.
            int position = table.Rows.Count;
            for (int i = 0; i < table.Rows.Count; i++)
            {
                GridViewRow row = table.Rows[i] as GridViewRow;
                if (row != null && (row.RowType == DataControlRowType.DataRow || row.RowType == DataControlRowType.EmptyDataRow
                    || row.RowType == DataControlRowType.Footer || (row.RowType == DataControlRowType.Pager && i > 0)))
                {
                    position = i;
                    break;
                }
            }
            table.Rows.AddAt(position, item);

            if (dataBinding)
            {
                // Eval/Bind in the edit template read null for every field of the new record.
                item.DataItem = new GridInsertDataItem();
                item.DataBind();
            }
        }

        /// <summary>
        /// The row state a column is shown with in the insert row: a template column uses its InsertItemTemplate, else its
        /// EditItemTemplate.
        /// </summary>
        private static DataControlRowState InsertStateOf(DataControlField field)
        {
            TemplateField template = field as TemplateField;
            if (template != null)
                return template.InsertItemTemplate != null ? DataControlRowState.Insert : DataControlRowState.Edit;
            return DataControlRowState.Insert;
        }

        private GridEditFormItem FindInsertItem()
        {
            return FindControl(InsertItemID) as GridEditFormItem;
        }

        private IOrderedDictionary ExtractInsertValues(GridEditFormItem item)
        {
            OrderedDictionary values = new OrderedDictionary();
            foreach (TableCell c in item.Cells)
            {
                DataControlFieldCell cell = c as DataControlFieldCell;
                if (cell == null)
                    continue;
                cell.ContainingField.ExtractValuesFromCell(values, cell, InsertStateOf(cell.ContainingField), true);
            }
            return values;
        }

        private IEnumerable SortData(IEnumerable data)
        {
            // Sorting here is by one expression, done in memory, and each new expression replaces
            // the last. Telerik's RadGrid can also keep several sort expressions when
            // AllowMultiColumnSorting is set.
            string expression = GridSortExpression;
            if (data == null || expression.Length == 0)
                return data;
            bool descending = GridSortDescending;

            DataView view = data as DataView;
            if (view != null)
            {
                if (!view.Table.Columns.Contains(expression))
                    return data;
                string sort = "[" + expression + "]" + (descending ? " DESC" : " ASC");
                return new DataView(view.Table, view.RowFilter, sort, view.RowStateFilter);
            }

            List<object> items = data.Cast<object>().ToList();
            if (items.Count == 0)
                return items;
            PropertyDescriptor property = TypeDescriptor.GetProperties(items[0]).Find(expression, true);
            if (property == null)
                return items;
            IEnumerable<object> ordered = descending
                ? items.OrderByDescending(i => property.GetValue(i), SortValueComparer.Instance)
                : items.OrderBy(i => property.GetValue(i), SortValueComparer.Instance);
            return ordered.ToList();
        }

        protected override bool OnBubbleEvent(object source, EventArgs args)
        {
            CommandEventArgs command = args as CommandEventArgs;
            if (command == null)
                return base.OnBubbleEvent(source, args);

            GridViewCommandEventArgs gridArgs = args as GridViewCommandEventArgs;
            object commandSource = gridArgs != null && gridArgs.CommandSource != null ? gridArgs.CommandSource : source;
            GridItem item = FindItem(commandSource as Control) ?? source as GridItem;
            IButtonControl button = commandSource as IButtonControl;
            bool causesValidation = button != null && button.CausesValidation;
            ProcessCommand(command.CommandName, command.CommandArgument, item, causesValidation);
            return true;
        }

        private GridItem FindItem(Control control)
        {
            for (Control c = control; c != null && c != this; c = c.Parent)
            {
                GridItem item = c as GridItem;
                if (item != null)
                    return item;
            }
            return null;
        }

        /// <summary>
        /// GridView's own links post back to the grid as "Command$argument" (paging, sorting).
        /// Other arguments aimed at the grid are left to the page, which reads them from the form itself.
        /// </summary>
        protected override void RaisePostBackEvent(string eventArgument)
        {
            if (string.IsNullOrEmpty(eventArgument))
                return;
            int separator = eventArgument.IndexOf('$');
            if (separator < 0)
                return;
            if (Page != null)
                Page.ClientScript.ValidateEvent(UniqueID, eventArgument);

            string name = eventArgument.Substring(0, separator);
            string argument = eventArgument.Substring(separator + 1);
            GridItem item = null;
            if (name == PageCommandName)
                item = (BottomPagerRow ?? TopPagerRow) as GridItem;
            else if (name == SortCommandName)
                item = HeaderRow as GridItem;
            ProcessCommand(name, argument, item, false);
        }

        private void ProcessCommand(string name, object argument, GridItem item, bool causesValidation)
        {
            GridCommandEventArgs args;
            if (name == PageCommandName)
                args = new GridPageChangedEventArgs(item, new CommandEventArgs(name, argument), NewPageIndexOf(argument as string));
            else if (name == SortCommandName)
                args = new GridSortCommandEventArgs(item, new CommandEventArgs(name, argument), argument as string ?? string.Empty);
            else
                args = new GridCommandEventArgs(item, new CommandEventArgs(name, argument));

            OnItemCommand(args);
            if (!args.Canceled)
            {
                switch (name)
                {
                    case EditCommandName:
                        if (item != null && item.RowType == DataControlRowType.DataRow && item.RowIndex >= 0)
                            SetItemEditMode(item, true);
                        break;
                    case CancelCommandName:
                        if (item == null || item.RowState.HasFlag(DataControlRowState.Insert))
                            IsItemInserted = false;
                        if (item == null || !item.RowState.HasFlag(DataControlRowState.Insert))
                        {
                            if (EditIndex >= 0)
                            {
                                EditIndex = -1;
                                MarkChanged();
                            }
                        }
                        break;
                    case InitInsertCommandName:
                        IsItemInserted = true;
                        break;
                    case UpdateCommandName:
                        PerformUpdate(args, causesValidation);
                        break;
                    case InsertCommandName:
                        PerformInsert(args, causesValidation);
                        break;
                    case DeleteCommandName:
                        PerformDelete(args);
                        break;
                    case PageCommandName:
                        PerformPage((GridPageChangedEventArgs)args);
                        break;
                    case SortCommandName:
                        PerformSort((GridSortCommandEventArgs)args);
                        break;
                }
            }

            if (_stateChanged)
            {
                // Show the new state: a data source control rebinds before rendering; a DataSource set by the page
                // (and not bound again by its handlers since the change) is bound again here.
                if (IsBoundUsingDataSourceID)
                    RequiresDataBinding = true;
                else if (DataSource != null)
                    DataBind();
            }
        }

        private bool PageIsInvalid(bool causesValidation)
        {
            return causesValidation && Page != null && !Page.IsValid;
        }

        private void PerformUpdate(GridCommandEventArgs args, bool causesValidation)
        {
            if (PageIsInvalid(causesValidation))
                return;
            GridEditFormItem editItem = args.Item as GridEditFormItem;
            if ((editItem == null || editItem.RowState.HasFlag(DataControlRowState.Insert)) && EditIndex >= 0 && EditIndex < Rows.Count)
                editItem = Rows[EditIndex] as GridEditFormItem;
            if (editItem == null)
                return;
            args.Item = editItem;

            OnUpdateCommand(args);
            if (args.Canceled || EditIndex != editItem.RowIndex)
                return;

            DataSourceView view = IsBoundUsingDataSourceID ? GetData() : null;
            // The row is saved whenever the data source can update. Telerik's RadGrid saves
            // automatically only when AllowAutomaticUpdates is set, and that setting defaults to
            // false.
            if (view != null && view.CanUpdate)
                UpdateRow(editItem.RowIndex, false); // saves through the data source and leaves edit mode
            else
                EditIndex = -1;
            MarkChanged();
        }

        private void PerformInsert(GridCommandEventArgs args, bool causesValidation)
        {
            if (PageIsInvalid(causesValidation))
                return;
            GridEditFormItem insertItem = args.Item as GridEditFormItem;
            if (insertItem == null || !insertItem.RowState.HasFlag(DataControlRowState.Insert))
                insertItem = FindInsertItem();
            if (insertItem == null)
                return;
            args.Item = insertItem;

            OnInsertCommand(args);
            if (args.Canceled)
                return;

            DataSourceView view = IsBoundUsingDataSourceID ? GetData() : null;
            // The row is inserted whenever the data source can insert. Telerik's RadGrid needs
            // AllowAutomaticInserts, which defaults to false.
            if (view != null && view.CanInsert && IsItemInserted)
            {
                view.Insert(ExtractInsertValues(insertItem), delegate
                {
                    return false; // an exception is not handled here and reaches the page
                });
            }
            IsItemInserted = false;
            MarkChanged();
            OnItemInserted(new GridInsertedEventArgs());
        }

        private void PerformDelete(GridCommandEventArgs args)
        {
            // Nothing is deleted here, so only a DeleteCommand handler can remove the record.
            // Telerik's RadGrid can delete through a data source control when
            // AllowAutomaticDeletes is set.
            OnDeleteCommand(args);
            if (args.Canceled)
                return;
            MarkChanged();
        }

        private int NewPageIndexOf(string argument)
        {
            int number;
            // A non-numeric argument, such as the pager's Next, Prev, First or Last, keeps the
            // current page in this stub, whereas GridView and Telerik's RadGrid move to the
            // matching page.
            int index = int.TryParse(argument, out number) ? number - 1 : PageIndex;
            if (index > PageCount - 1)
                index = PageCount - 1;
            return Math.Max(0, index);
        }

        private void PerformPage(GridPageChangedEventArgs args)
        {
            if (args.NewPageIndex != PageIndex)
            {
                EditIndex = -1;
                PageIndex = args.NewPageIndex;
                MarkChanged();
            }
            OnPageIndexChanged(args);
        }

        private void PerformSort(GridSortCommandEventArgs args)
        {
            if (args.SortExpression.Length == 0)
                return;
            // The same column again flips the order.
            bool descending = args.SortExpression == GridSortExpression && !GridSortDescending;
            // Only ascending and descending alternate in this stub. Telerik's RadGrid, with
            // AllowNaturalSort on by default, cycles through ascending, descending and then
            // unsorted.
            GridSortExpression = args.SortExpression;
            GridSortDescending = descending;
            EditIndex = -1;
            PageIndex = 0;
            MarkChanged();
            OnSortCommand(args);
        }

        protected virtual void OnItemCommand(GridCommandEventArgs e)
        {
            if (ItemCommand != null)
                ItemCommand(this, e);
        }

        protected virtual void OnUpdateCommand(GridCommandEventArgs e)
        {
            if (UpdateCommand != null)
                UpdateCommand(this, e);
        }

        protected virtual void OnInsertCommand(GridCommandEventArgs e)
        {
            if (InsertCommand != null)
                InsertCommand(this, e);
        }

        protected virtual void OnDeleteCommand(GridCommandEventArgs e)
        {
            if (DeleteCommand != null)
                DeleteCommand(this, e);
        }

        protected virtual void OnItemInserted(GridInsertedEventArgs e)
        {
            if (ItemInserted != null)
                ItemInserted(this, e);
        }

        protected virtual void OnPageIndexChanged(GridPageChangedEventArgs e)
        {
            if (PageIndexChanged != null)
                PageIndexChanged(this, e);
        }

        protected virtual void OnSortCommand(GridSortCommandEventArgs e)
        {
            if (SortCommand != null)
                SortCommand(this, e);
        }

        /// <summary>
        /// Orders sort values: nulls first, then values of one comparable type by their own order, else by text.
        /// </summary>
        private sealed class SortValueComparer : IComparer<object>
        {
            public static readonly SortValueComparer Instance = new SortValueComparer();

            public int Compare(object x, object y)
            {
                bool xNull = x == null || x is DBNull;
                bool yNull = y == null || y is DBNull;
                if (xNull || yNull)
                    return xNull == yNull ? 0 : (xNull ? -1 : 1);
                if (x.GetType() == y.GetType() && x is IComparable)
                    return ((IComparable)x).CompareTo(y);
                return string.Compare(x.ToString(), y.ToString(), StringComparison.CurrentCultureIgnoreCase);
            }
        }
    }

    /// <summary>
    /// The grid's table settings as the pages reach them through RadGrid.MasterTableView.
    /// </summary>
    public class GridTableView
    {
        private readonly RadGrid _owner;

        internal GridTableView(RadGrid owner)
        {
            _owner = owner;
            SortExpressions = new GridSortExpressionCollection(owner);
            GroupByExpressions = new GridGroupByExpressionCollection();
        }

        public GridSortExpressionCollection SortExpressions { get; private set; }

        public GridGroupByExpressionCollection GroupByExpressions { get; private set; }

        public int CurrentPageIndex
        {
            set { _owner.CurrentPageIndex = value; }
        }

        public int PageCount
        {
            get { return _owner.PageCount; }
        }

        public bool IsItemInserted
        {
            set { _owner.IsItemInserted = value; }
        }
    }

    /// <summary>
    /// The grid's sort order, set by its sort links; Clear returns the rows to the data source's order.
    /// </summary>
    public class GridSortExpressionCollection
    {
        private readonly RadGrid _owner;

        internal GridSortExpressionCollection(RadGrid owner)
        {
            _owner = owner;
        }

        public void Clear()
        {
            _owner.ClearSort();
        }
    }

    /// <summary>
    /// Group-by expressions. The stand-in grid does not group rows and its markup declares none, so the collection only
    /// holds what code adds; the pages clear it before a rebind.
    /// </summary>
    public class GridGroupByExpressionCollection : System.Collections.ObjectModel.Collection<string>
    {
    }

    /// <summary>
    /// Data item of the insert row: every field the edit template binds to (Eval/Bind) reads as null.
    /// </summary>
    internal sealed class GridInsertDataItem : CustomTypeDescriptor
    {
        public override PropertyDescriptorCollection GetProperties()
        {
            return new NullPropertyCollection();
        }

        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            return GetProperties();
        }

        private sealed class NullPropertyCollection : PropertyDescriptorCollection
        {
            public NullPropertyCollection() : base(new PropertyDescriptor[0])
            {
            }

            public override PropertyDescriptor Find(string name, bool ignoreCase)
            {
                return new NullProperty(name);
            }
        }

        private sealed class NullProperty : PropertyDescriptor
        {
            public NullProperty(string name) : base(name, null)
            {
            }

            public override Type ComponentType
            {
                get { return typeof(GridInsertDataItem); }
            }

            public override bool IsReadOnly
            {
                get { return true; }
            }

            public override Type PropertyType
            {
                get { return typeof(object); }
            }

            public override bool CanResetValue(object component)
            {
                return false;
            }

            public override object GetValue(object component)
            {
                return null;
            }

            public override void ResetValue(object component)
            {
            }

            public override void SetValue(object component, object value)
            {
                throw new NotSupportedException("The insert row's data item has no values.");
            }

            public override bool ShouldSerializeValue(object component)
            {
                return false;
            }
        }
    }
}
