/*
 * A named tree node with an expanded flag fixed at construction; Children returns the live list,
 * so children can be added through it as well as through AddChild.
 */
using System.Collections.Generic;

namespace AccountPerformance
{
	internal class TreeItem
	{
		private string name;
		private bool isExpanded;
		private List<TreeItem> children;

		public TreeItem(string name, bool expanded)
		{
			this.name = name;
			this.isExpanded = expanded;
			this.children = new List<TreeItem>();
		}

		public void AddChild(TreeItem node)
		{
			this.children.Add(node);
		}

		public string Name
		{
			get
			{
				return this.name;
			}
		}

		public bool IsExpanded
		{
			get
			{
				return this.isExpanded;
			}
		}

		public List<TreeItem> Children
		{
			get
			{
				return this.children;
			}
		}
	}
}
