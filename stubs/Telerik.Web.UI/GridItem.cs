// Stand-in for the Telerik.Web.UI GridItem and GridEditFormItem types (only the members this project calls): the rows of
// the RadGrid stand-in, built on ASP.NET's GridViewRow.
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public class GridItem : GridViewRow
    {
        private readonly RadGrid _owner;

        public GridItem(RadGrid owner, int rowIndex, int dataItemIndex, DataControlRowType rowType, DataControlRowState rowState)
            : base(rowIndex, dataItemIndex, rowType, rowState)
        {
            _owner = owner;
        }

        /// <summary>
        /// Whether the row is shown as an edit form. Setting it puts the row in edit mode or takes it (or the insert row)
        /// out of it; the grid shows the change when it is bound next (it binds again itself after a command).
        /// </summary>
        public bool Edit
        {
            set { _owner.SetItemEditMode(this, value); }
        }

        internal RadGrid Owner
        {
            get { return _owner; }
        }
    }

    /// <summary>
    /// A row shown as an edit form: the edit row (its EditItemTemplate) or the insert row.
    /// </summary>
    public class GridEditFormItem : GridItem
    {
        public GridEditFormItem(RadGrid owner, int rowIndex, int dataItemIndex, DataControlRowType rowType, DataControlRowState rowState)
            : base(owner, rowIndex, dataItemIndex, rowType, rowState)
        {
        }

        /// <summary>
        /// The row's value of a key named in the grid's DataKeyNames; null for the insert row.
        /// </summary>
        public object GetDataKeyValue(string keyName)
        {
            if (RowIndex < 0 || RowIndex >= Owner.DataKeys.Count)
                return null;
            return Owner.DataKeys[RowIndex].Values[keyName];
        }
    }
}
