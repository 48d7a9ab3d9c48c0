/*
 * A ListView subclass fixed to single-select, full-row details view that owner-draws its column
 * headers and the cells of the selected row, and lets the user group rows by clicking chosen
 * column headers. Once the window handle exists it wraps the native header, enlarges the header
 * font and stores each column's minimum text width in the column's Tag. size() later uses that
 * width as a floor after fitting columns to content. Rows are written through a current-item
 * cursor: new_item or update_item picks the item, then set_item and set_item_data write into it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ns_Util;

namespace ns_Controls
{
    /// <summary>
    /// Ïñ¶¤ ±×¸²À» ½Ó ÇöÀç ¼±ÅÃÇ×¸ñ ¹è°æ»ö ¹Ù²ñ
    /// </summary>
    public class _ListReport : ListView
    {        
        private System.ComponentModel.IContainer components = null;

        #region ListView ´Ù¹ÌÈ­

        /// <summary>
        /// Stays null until the handle is created, so columns added before that get a minimum width
        /// of 0.
        /// </summary>
        private HeaderControl m_header = null;

        StringFormat m_sfHeader = new StringFormat();
        StringFormat m_sfItem = new StringFormat();
        /// <summary>
        /// Static, so one brush is shared by every instance; it draws the text of selected white
        /// cells.
        /// </summary>
        private static SolidBrush m_textBrush = new SolidBrush(Color.Black);

        #region Groups
        /// <summary>
        /// Name of the column the rows are grouped by now, or "" when none; the header painter
        /// underlines that column.
        /// </summary>
        private string m_strCurrentGroup = "";
        /// <summary>
        /// Names of the columns the user may group by; their header text is drawn in blue.
        /// </summary>
        private HashSet<string> m_ColumnsGrup = new HashSet<string>();

        public void group(string strColumn)
        {
            // Called before the name is added, so the click handler is attached only on the first
            // registration, while the set is still empty.
            groups();
            m_ColumnsGrup.Add(strColumn);
        }

        public void groups_clear()
        {
            m_strCurrentGroup = "";
            Groups.Clear();
        }
        #endregion

        public _ListReport()
        {
            InitializeComponent();
            Activation = ItemActivation.OneClick;
            FullRowSelect = true;
            GridLines = true;
            HideSelection = false;
            View = View.Details;
            base.DoubleBuffered = true;
            MultiSelect = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Handle Ã³¸®
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            // LVM_GETHEADER returns the header window's handle. HeaderControl takes it over,
            // enlarges its font and sets width Tags on the columns that already exist.
            m_header = new HeaderControl(SendMessage(this.Handle, LVM_GETHEADER, IntPtr.Zero, IntPtr.Zero), this);

            /// ¼Ò½º¾øÀÌ OwnerDraw == true ¸¸ ó¸®
            OwnerDraw = true;
            DrawColumnHeader += new DrawListViewColumnHeaderEventHandler(_DrawColumnHeader);
            DrawItem += new DrawListViewItemEventHandler(_DrawItem);
            DrawSubItem += new DrawListViewSubItemEventHandler(_DrawSubItem);

            // Centered both ways because underscores in header text become line breaks when drawn.
            m_sfHeader.Alignment = StringAlignment.Center;
            m_sfHeader.LineAlignment = StringAlignment.Center;
        }

        /// <summary>
        /// Çì´õÅ×ÀÌ ¾øÀÌ ±×·ÁÁü 
        /// </summary>
        private void _DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            // A subclass can choose the background through on_column_header; Color.Empty falls
            // back to light gray.
            Color clrBack = on_column_header(e.ColumnIndex, e.Header.Text);
            if (clrBack != Color.Empty)
                using (SolidBrush brushBack = new SolidBrush(clrBack))
                    e.Graphics.FillRectangle(brushBack, e.Bounds);
            else
                e.Graphics.FillRectangle(Brushes.LightGray, e.Bounds);

            // Shrunk by one pixel so the right and bottom lines stay inside the cell. Light lines
            // on the top and left and dark lines on the bottom and right give a raised look.
            Rectangle r = e.Bounds;
            r.Width -= 1;
            r.Height -= 1;
            e.Graphics.DrawLine(SystemPens.ControlLightLight, r.X, r.Y, r.Right, r.Y);
            e.Graphics.DrawLine(SystemPens.ControlLightLight, r.X, r.Y, r.X, r.Bottom);
            e.Graphics.DrawLine(SystemPens.ControlDark, r.X + 1, r.Bottom, r.Right, r.Bottom);
            e.Graphics.DrawLine(SystemPens.ControlDark, r.Right, r.Y + 1, r.Right, r.Bottom);

            Brush brush = Brushes.Black;
            Font fonttext = m_header.m_font;
            // Group columns get blue text, and the active grouping column is also underlined with
            // a font made for this paint only.
            if (m_ColumnsGrup.Contains(e.Header.Name))
            {
                brush = Brushes.MediumBlue;
                if (m_strCurrentGroup == e.Header.Name)
                    fonttext = new Font(m_header.m_font, FontStyle.Underline);
            }
            // Underscores are drawn as line breaks, so "Unit_Price" shows "Unit" above "Price".
            e.Graphics.DrawString(e.Header.Text.Replace('_', '\n'), fonttext, brush, e.Bounds, m_sfHeader);
            // Disposes only the temporary underline font, never the shared header font.
            if (fonttext != m_header.m_font)
                fonttext.Dispose();
        }

        /// <summary>
        /// ¾ÆÀÌÅÛ ±×¸®±â
        /// </summary>
        private void _DrawItem(object sender, DrawListViewItemEventArgs e)
        {
            e.DrawDefault = true;
        }

        private void _DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            // The ARGB comparison treats a named White and an equal ARGB color the same. Only
            // white cells of the selected item are drawn here: DrawBackground fills the cell's own
            // white, so the row shows black text and a focus box instead of the highlight. All
            // other cells use default drawing.
            if (e.Item.Selected && e.SubItem.BackColor.ToArgb() == Color.White.ToArgb())
            {
                e.DrawBackground();

                // m_sfItem is shared by all cells, so its alignment is reset every time before the
                // column's alignment is mapped (Center to Center, Right to Far).
                m_sfItem.Alignment = StringAlignment.Near;
                switch (e.Header.TextAlign)
                {
                    case HorizontalAlignment.Center:
                        m_sfItem.Alignment = StringAlignment.Center;
                        break;
                    case HorizontalAlignment.Right:
                        m_sfItem.Alignment = StringAlignment.Far;
                        break;
                }


                m_sfItem.LineAlignment = StringAlignment.Center;

                // Text in the first column is inset 4 pixels on each side, and in other columns 2
                // pixels.
                e.Graphics.DrawString(e.SubItem.Text, this.Font, m_textBrush, e.ColumnIndex == 0 ? Rectangle.Inflate(e.Bounds, -4, 0) : Rectangle.Inflate(e.Bounds, -2, 0), m_sfItem);

                e.DrawFocusRectangle(e.Bounds);
            }
            else
                e.DrawDefault = true;
        }

        /// <summary>
        /// Override hook for header background color; the base returns Color.Empty, which means
        /// default gray.
        /// </summary>
        protected virtual Color on_column_header(int nIndex, string strName)
        { return Color.Empty; }


        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        internal static extern IntPtr SendMessage(IntPtr hWnd, int uMsg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Takes over the header window. It keeps the header's original font in m_font for
        /// measuring and drawing text, and sends WM_SETFONT with a font 5 points larger (lParam 1
        /// asks for a redraw), which makes the header taller.
        /// </summary>
        internal class HeaderControl : NativeWindow
        {
            public HeaderControl(IntPtr handle, Control parent)
            {
                AssignHandle(handle);

                IntPtr hFont = SendMessage(handle, WM_GETFONT, IntPtr.Zero, IntPtr.Zero);
                m_font = Font.FromHfont(hFont);

                Font f = new Font(m_font.FontFamily, m_font.SizeInPoints + 5);
                IntPtr hf = f.ToHfont();
                SendMessage(handle, WM_SETFONT, hf, (IntPtr)1);

                ListView lv = (ListView)parent;
                foreach (ColumnHeader ch in lv.Columns)
                {
                    ch.Tag = width(ch.Text);
                }
            }
            /// <summary>
            /// Splits on newline or underscore and measures only the first two parts with the
            /// original font. It returns the wider one plus 8, e.g. "Qty_Total" gives
            /// width("Total") + 8 when "Total" is wider; a third part is ignored.
            /// </summary>
            public int width(string strText)
            {
                string[] arText = strText.Split('\n', '_');
                int nWidth1 = TextRenderer.MeasureText(arText[0], m_font).Width;
                if (arText.Length > 1)
                {
                    int nWidth2 = TextRenderer.MeasureText(arText[1], m_font).Width;
                    if (nWidth2 > nWidth1)
                        nWidth1 = nWidth2;
                }                

                return 8 + nWidth1;
            }
            public Font m_font;
        }
        const int WM_SETFONT = 0x0030;
        const int WM_GETFONT = 0x0031;
        const int LVM_FIRST = 0x1000;
        /// <summary>
        /// Works out to 0x101F.
        /// </summary>
        const int LVM_GETHEADER = LVM_FIRST + 31;
        const int WM_MOUSEMOVE = 0x0200;

        /// <summary>
        /// Mouse-move messages are dropped before the base ListView or the native control sees
        /// them, so any behavior driven by mouse movement does not happen.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_MOUSEMOVE)
                ;
            else
                base.WndProc(ref m);
        }

        #endregion

        #region Columns
        /// <summary>
        /// When true, new items set UseItemStyleForSubItems to false so colors set on single
        /// subitems take effect.
        /// </summary>
        private bool m_bStyle = false;
        public bool style
        {
            set { m_bStyle = value; } 
        }

        /// <summary>
        /// Maps column index to name for columns(). Its keys must run from 0 without gaps, because
        /// columns() reads keys 0 to Count-1.
        /// </summary>
        private Hashtable m_columns = new Hashtable();
        protected void column(int nColumn, string strColumn)
        {
            m_columns[nColumn] = strColumn;
        }

        protected void columns()
        {
            for(int nColumn = 0; nColumn < m_columns.Count; nColumn++)
            {
                ColumnHeader ch = new ColumnHeader();
                ch.Name = ch.Text = (string)m_columns[nColumn];
                // The Tag holds the minimum width used by size(); it is 0 if the header is not yet
                // wrapped.
                ch.Tag = m_header != null ? m_header.width(ch.Text) : 0;
                Columns.Insert(nColumn, ch);
            }
        }

        protected void column_add(string strColumn, HorizontalAlignment align = HorizontalAlignment.Left) 
        {
            ColumnHeader ch = new ColumnHeader();
            ch.Name = ch.Text = strColumn;
            ch.Tag = m_header != null ? m_header.width(ch.Text) : 0;
            ch.TextAlign = align;
            Columns.Add(ch);
        }
        #endregion

        #region Item

        /// <summary>
        /// Creates the columns from m_columns on first use. It adds an empty subitem for every
        /// column so set_item can index by column. A negative index appends, and the item's real
        /// index is returned.
        /// </summary>
        public int new_item(int nIndex = -1) 
        {
            if (Columns.Count == 0)
                    columns();

            m_item = new ListViewItem();
            if (m_bStyle)
                m_item.UseItemStyleForSubItems = false;

            for (int n = 0; n < Columns.Count; n++)
                m_item.SubItems.Add("");

            if (nIndex >= 0)
                Items.Insert(nIndex, m_item);
            else
                Items.Add(m_item);

            return m_item.Index;
        }

        /// <summary>
        /// The current item used by set_item and set_item_data; it is null until new_item or
        /// update_item runs.
        /// </summary>
        private ListViewItem m_item;
        protected void update_item(int nIndex)
        {
            m_item = Items[nIndex];
        }

        public ListViewItem.ListViewSubItem set_item(int nColumn, string strItem) 
        {
            m_item.SubItems[nColumn].Text = strItem;
            return m_item.SubItems[nColumn];
        }

        public void set_item_data(int nData) { m_item.Tag = nData; }
        /// <summary>
        /// Convert.ToInt32 turns a null Tag into 0.
        /// </summary>
        public int get_item_data(int nIndex) { return Convert.ToInt32(Items[nIndex].Tag); }
        public int get_item_data(ListViewItem item) { return Convert.ToInt32(item.Tag); }
        /// <summary>
        /// get_select returns -1 with no selection, and that value goes straight to Items, so a
        /// selection must exist.
        /// </summary>
        public int get_selected_item_data() { return get_item_data(get_select()); }
        public string get_selected_item_text() { return Items[get_select()].Text; }

        public int get_select()
        {
            // Returns the first selected index, or -1; with MultiSelect off there is at most one.
            return SelectedIndices.Count > 0 ? SelectedIndices[0] : -1;
        }

        public bool is_select()
        {
            if (SelectedIndices.Count > 0)
            {
                // Also scrolls the selected item into view.
                Items[SelectedIndices[0]].EnsureVisible();
                return true;
            }
            else return false;
        }

        public void delete_items()
        {
            // Clears rows, groups and the current group, but keeps the columns and the set of
            // group columns.
            Items.Clear();
            groups_clear();
        }

        public void select(int nIndex)
        {
            if (nIndex < 0 || nIndex >= Items.Count) return;
            Items[nIndex].Selected = true;
            Items[nIndex].EnsureVisible();
        }

        #endregion

        public void size()
        {
            // The control is hidden while columns resize, and the finally block shows it again
            // even if resizing throws. Each column is fitted to its content, then widened to its
            // header minimum when narrower.
            Visible = false;

            try
            {
                AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
                foreach (ColumnHeader ch in Columns)
                {
                    int nWidth = ch.Tag != null ? (int)ch.Tag : m_header != null ? m_header.width(ch.Text) : 0;
                    if (ch.Width < nWidth)
                        ch.Width = nWidth;
                }
            }
            finally
            {
                Visible = true;
            }
        }

        /// <summary>
        /// T must be an enum with an int underlying type for the unboxing cast to work. With enum {
        /// Name, Age }, "Age" gives 1; an unknown name gives -1.
        /// </summary>
        public int col_name_to_index<T>(string strColName)
        {
            /// BpcParam = (int)BpcParam.ColumnParam ¿Í °°ÀÌ enum À» ½áÁà¾ßÇÑ´Ù
            foreach (T e in Enum.GetValues(typeof(T)))
                if (strColName == e.ToString()) return (int)(object)e;

            return -1;
        }

        #region Group

        protected void group_add(string strGroup)
        {
            // The value serves as both key and header, so group_assign can find the group by a
            // cell's text.
            ListViewGroup group = new ListViewGroup(strGroup, strGroup);
            if (!Groups.Contains(group))
                Groups.Add(group);
        }
        protected void group_assign(ListViewItem item, string strGroup)
        {
            item.Group = Groups[strGroup];
        }

        /// <summary>
        /// On first registration only, attaches the click handler and makes the headers clickable.
        /// </summary>
        protected void groups()
        {
            /// ¼Ò°èÇ¥½Ã
            if (m_ColumnsGrup.Count == 0)
            {
                ColumnClick += new ColumnClickEventHandler(_ColumnClick);
                HeaderStyle = ColumnHeaderStyle.Clickable;
            }
        }

        /// <summary>
        /// Clicking the current group column turns grouping off, and clicking another group column
        /// regroups by it; other columns are ignored. e.Column indexes SubItems directly.
        /// </summary>
        private void _ColumnClick(object sender, ColumnClickEventArgs e)
        {
            /// ±×·ìÇÊµå ¾Æ´Ò°æ¿ì ¸®ÅÏ
            string strColumnName = Columns[e.Column].Name;
            if (!m_ColumnsGrup.Contains(strColumnName)) return;
            Groups.Clear();

            /// ±×·ìÇÊµå ÇöÀç°ªÀ» Å¬¸¯À¸·Î ¹Ù²ãÁæ
            if (m_strCurrentGroup == strColumnName)
                m_strCurrentGroup = "";    /// ±×·ìÇÊµå ÇöÀç°ªÀ» ¾øÀ½
            else
            {
                m_strCurrentGroup = strColumnName;

                /// ±×·ìÈ­
                using (WaitCursor c = new WaitCursor())
                {
                    // A SortedList keeps distinct values in order, so cells "B","A","B" create
                    // groups A then B, and each item then goes to the group named by its cell
                    // text.
                    SortedList list = new SortedList();
                    foreach (ListViewItem item in Items)
                    {
                        string strGroupText = item.SubItems[e.Column].Text;
                        if (!list.Contains(strGroupText))
                            list.Add(strGroupText, strGroupText);
                    }
                    foreach (object objGroup in list.Keys)
                        group_add((string)objGroup);

                    foreach (ListViewItem item in Items)
                    {
                        string strText = item.SubItems[e.Column].Text;
                        group_assign(item, strText);
                    }
                }
            }
        }
        #endregion

    }
}
