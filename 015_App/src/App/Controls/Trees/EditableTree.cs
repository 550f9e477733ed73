/*
 * Runs a tree control with an inline rename box and a list of checked nodes. F2 or a call to
 * BeginEdit puts an AdvancedTextBox over a node and stores the node in its Tag. Return, a mouse
 * press in the tree or leaving the control commits the edit through SaveNodeName, which raises
 * RenameNode. Escape drops the edit. m_edit_tbox is the only editing state, so at most one box
 * exists at a time, and IsEditing reads from it.
 */
using System;
using System.Collections.Generic;

using System.Drawing;

using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using AppSettings;
using Theming;

namespace App.Controls.Trees
{
    /// <summary>
    /// Тривсетевой список с готовой реализацией внешнего вида
    /// </summary>
    [ControlName("QuickTree")]
    public partial class EditableTree : MyControl<ConnectionNode>, IContentControl
    {
        public string Guid => m_guid;

        /// <summary>
        /// Builds a new list on each read, so changing it does not change the tree. Nodes come in
        /// depth-first pre-order: each root is followed by its checked descendants, and a checked
        /// parent comes before its children.
        /// </summary>
        public List<ConnectionNode> CheckedNodes
        {
            get
            {
                List<ConnectionNode> nodesChecked = new List<ConnectionNode>();
                for (int i = 0; i < RootNodes.Count; i++)
                {
                    CollectCheckedNodes(RootNodes[i], nodesChecked);
                }

                return nodesChecked;
            }
        }

        /// <summary>
        /// Adds the node before it recurses into its children, which gives the pre-order. The
        /// recursion depth equals the tree depth.
        /// </summary>
        protected void CollectCheckedNodes(ConnectionNode node, List<ConnectionNode> checkeNodes)
        {
            if (node.Checked)
                checkeNodes.Add(node);
            for (int i = 0; i < node.Nodes.Count; i++)
            {
                CollectCheckedNodes(node.Nodes[i], checkeNodes);
            }
        }

        /// <summary>
        /// Создаёт экземпляр <see cref="EditableTree"/>
        /// </summary>
        public EditableTree()
        {
            m_guid = GuidGenerator.GenerateUniqueString();
            m_nodes = new QuickTreeNodeCollection<ConnectionNode>();
            INDENTATION_X = 5;
            Init();
        }

        /// <summary>
        /// Коллекция корневых узлов дерева
        /// </summary>
        public QuickTreeNodeCollection<ConnectionNode> RootNodes
        {
            get
            {
                return m_nodes;
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // A press anywhere in the tree commits a pending rename before base handling runs, so
            // the click never reaches the tree while the box is still open.
            if (m_edit_tbox != null)
            {
                SaveNodeName(true);
            }
            base.OnMouseDown(e);
        }

        /// <inheritdoc />
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // While the box is open, Return commits and Escape cancels. Both keys are consumed.
            // Every other key goes to the base handler, so typing reaches the box.
            if (m_edit_tbox != null)
            {
                if (keyData == Keys.Return)
                {
                    SaveNodeName(true);
                    return true;
                } else if (keyData == Keys.Escape)
                {
                    SaveNodeName(false);
                    return true;
                }

                return base.ProcessCmdKey(ref msg, keyData);
            }
            if (keyData != Keys.F2)
            {
                return base.ProcessCmdKey(ref msg, keyData);
            }
            // F2 does nothing special when renaming is off or no node is selected.
            if (!m_allow_rename || m_selected == null)
            {
                return base.ProcessCmdKey(ref msg, keyData);
            }
            BeginEdit(m_selected);
            // m_pass_rename_key decides whether F2 is also passed on to the base handler after the
            // edit box opens.
            if (!m_pass_rename_key)
            {
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override bool IsDisableNavigationKey()
        {
            // True exactly while the rename text box exists.
            return IsEditing;
        }

        protected override void DrawTree(Graphics gr)
        {
            // Draws nothing at all while IsSomethingFrezing is set, not even the background.
            if (IsSomethingFrezing)
            {
                return;
            }
            // Clears to BackColor and then fills the client area with back_brush before the base
            // class paints the nodes on top.
            gr.Clear(BackColor);
            gr.FillRectangle(back_brush, ClientRectangle);
            base.DrawTree(gr);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Saves the node that was hovered before base.OnMouseMove updates m_sel_node. For
            // example, moving from node A onto node B sends MouseLeave to A's elements and
            // MouseEnter to B's.
            m_move_node = m_sel_node;
            base.OnMouseMove(e);
            if (m_move_node != null)
            {
                if (m_move_node.Window != null && m_move_node.Window.Elements != null && !m_move_node.Window.Elements.Background.Contains(e.X, e.Y))
                {
                    m_move_node.Window.Elements.MouseLeave();
                    Animation.ElementChanged = true;
                }
            }
            if (m_sel_node != null && m_sel_node.Window != null && m_sel_node.Window.Elements != null)
            {
                if (m_sel_node.Window.Elements.Background.Contains(e.X, e.Y))
                    m_sel_node.Window.Elements.MouseEnter();
                else
                    m_sel_node.Window.Elements.MouseLeave();
                Animation.ElementChanged = true;
            }
        }

        /// <summary>
        /// Идёт ли сейчас переименование узла
        /// </summary>
        public bool IsEditing
        {
            get
            {
                return m_edit_tbox != null;
            }
        }

        /// <summary>
        /// начинает переименовывать элемент <paramref name="node"/> с помощью "всплывающего" текстового поля
        /// </summary>
        /// <param name="node">Ссылка на элемент дерева, который нужно переименовать</param>
        public void BeginEdit(ConnectionNode node)
        {
            if (!m_allow_rename || node == null)
            {
                return;
            }
            // A node that AllNodes does not contain is rejected with an exception, not ignored.
            if (!AllNodes.Contains(node))
            {
                throw new InvalidOperationException("Node from another tree!");
            }
            // Commits any open edit first, so only one box ever exists.
            if (m_edit_tbox != null)
            {
                SaveNodeName(true);
            }
            m_edit_tbox = new AdvancedTextBox
            {
                Bounds = node.Bounds
            };
            // The handler is attached before Text is assigned, so that assignment already runs the
            // width check. The Size set on the next lines then replaces that width.
            m_edit_tbox.TextChanged += onEditboxSizeChanged;
            // Tag holds the node being renamed. SaveNodeName reads it back to know which node to
            // report.
            m_edit_tbox.Tag = node;
            m_edit_tbox.Text = node.Text;
            // Width is the measured text width plus 20 px. The height of 0 is passed as given.
            m_edit_tbox.Size = new Size(TextRenderer.MeasureText(node.Text, m_edit_tbox.Font).Width + 20, 0);
            int ii_margin = allow_scrollbar ? 8 : 0;
            // Limits growth to the right edge of the control, 8 px less when a scrollbar is
            // allowed. Example: Width 300, node X 40, scrollbar on gives a maximum width of 252.
            m_edit_tbox.MaximumSize = new Size(Width - node.Bounds.X - ii_margin, Height);
            Controls.Add(m_edit_tbox);
            m_edit_tbox.Focus();
            m_edit_tbox.SelectAll();
        }

        /// <summary>
        /// Изменяет размер текстового поля для редактирования названия такого, чтобы нормально принять текст
        /// </summary>
        /// <param name="sender">Текстовое поле, ввод в котором меняется</param>
        /// <param name="e">Параметры события</param>
        private void onEditboxSizeChanged(object sender, EventArgs e)
        {
            AdvancedTextBox tb = (AdvancedTextBox)sender;
            int ii_width_temp = TextRenderer.MeasureText(tb.Text, tb.Font).Width + 20;
            // The box only grows and never shrinks while typing, and MaximumSize caps the growth.
            // Example: a 150 px text needs 170, so a 120 px box becomes 170 px.
            if (ii_width_temp > tb.Width)
            {
                tb.Width = ii_width_temp;
            }
        }

        /// <summary>
        /// Убирает текстовое поле для редактирования названия из коллеции контролов
        /// </summary>
        /// <param name="apply">Флаг того, что новое название будет принято. Если <c>false</c> -- новое название не принимается и не записывается</param>
        private void SaveNodeName(bool apply)
        {
            if (m_edit_tbox == null)
            {
                return;
            }
            // The node and text are read before the box is disposed.
            ConnectionNode node = (ConnectionNode)m_edit_tbox.Tag;
            string tempText = m_edit_tbox.Text;
            Controls.Remove(m_edit_tbox);
            m_edit_tbox.TextChanged -= onEditboxSizeChanged;
            m_edit_tbox.Dispose();
            // m_edit_tbox is nulled before RenameNode fires, so IsEditing is false inside handlers
            // and a handler may start a new edit.
            m_edit_tbox = null;
            // The event is raised even when the text is unchanged. Cancelling raises nothing.
            if (apply && RenameNode != null)
            {
                this.RenameNode(node, tempText);
            }
            // Focus goes back to the tree in both the commit and the cancel case.
            Focus();
            Animation.ElementChanged = true;
        }

        /// <summary>
        /// Событие переименования узла
        /// </summary>
        public event QuickTreeOnRenameHandler RenameNode;

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
        }

        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
            // Leaving the control commits a pending rename and does not cancel it.
            if (m_edit_tbox != null)
            {
                SaveNodeName(true);
            }
        }
    }
}
