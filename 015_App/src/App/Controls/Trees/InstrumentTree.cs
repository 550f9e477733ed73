/*
 * A tree control that owns its root node collection, reports checked nodes and manages the
 * drilldowns of hovered nodes. CheckedNodes walks every root depth-first and gathers each node
 * whose IsChecked is set. Drawing is skipped while minimized; otherwise a fill is painted before
 * the base drawing. Mouse moves compare the selected node from before the base handling with the
 * one after it, then show or hide their drilldowns.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace App.Controls.Trees
{
    [ControlName("InstrumentQuickTree")]
    public class InstrumentTree : TreeViewBase<TreeNodeItem>
    {
        public List<TreeNodeItem> CheckedNodes
        {
            get
            {
                var result = new List<TreeNodeItem>();

                // Roots are visited in order and each subtree pre-order, so a checked parent
                // always comes before its checked descendants.
                for (int i = 0; i < RootNodes.Count; i++)
                {
                    CollectCheckedNodes(RootNodes[i], result);
                }

                return result;
            }
        }

        /// <summary>
        /// The node is added before its children are visited; recursion depth equals tree depth.
        /// </summary>
        protected void CollectCheckedNodes(TreeNodeItem node, List<TreeNodeItem> checkeNodes)
        {
            if (node.IsChecked) checkeNodes.Add(node);

            for (int i = 0; i < node.Nodes.Count; i++) CollectCheckedNodes(node.Nodes[i], checkeNodes);
        }

        /// <summary>
        /// Creates a new instance of a instrument quick tree.
        /// </summary>
        public InstrumentTree(bool isInstrumentDefaultsMode)
        {
            Guid = Theming.GuidGenerator.GetGuid();
            m_isInstrumentDefaultsMode = isInstrumentDefaultsMode;
            m_Nodes = new NodeCollection<TreeNodeItem>();
            ItemHeight = 5;

            SetUpFonts();
        }

        public NodeCollection<TreeNodeItem> RootNodes
        {
            get
            {
                return m_Nodes;
            }
        }

        protected override void DrawTree(Graphics gr)
        {
            // While minimized nothing is painted, not even the background.
            if (m_isMinimized) return;

            gr.Clear(BackColor);
            // The fill is drawn before the base draws the nodes, so the nodes appear on top of it.
            gr.FillRectangle(m_BackgroundLogoColor, ClientRectangle);

            base.DrawTree(gr);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // The selection is saved before the base handler runs, so the previous node's
            // drilldown can still be hidden once the cursor leaves it.
            m_oldSelectedNode = m_selectedNode;

            base.OnMouseMove(e);

            if (m_oldSelectedNode != null &&
                m_oldSelectedNode.m_child != null && m_oldSelectedNode.m_child.m_drilldown != null &&
                !m_oldSelectedNode.m_child.m_drilldown.Bounds.Contains(e.X, e.Y))
            {
                m_oldSelectedNode.m_child.m_drilldown.HideSmart();
            }

            if (m_selectedNode != null && m_selectedNode.m_child != null && m_selectedNode.m_child.m_drilldown != null)
            {
                if (m_selectedNode.m_child.m_drilldown.Bounds.Contains(e.X, e.Y))
                {
                    m_selectedNode.m_child.m_drilldown.Show();
                }
                else
                {
                    m_selectedNode.m_child.m_drilldown.HideSmart();
                }

                // The flag is set whenever the selected node has a drilldown, whether it was shown
                // or hidden.
                m_mouseState.IsCollapseExpandNodeClicked = true;
            }
        }
    }
}
