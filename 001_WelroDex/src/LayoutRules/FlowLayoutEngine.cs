/*
 * Arranges a panel's children in a centred grid of equal cells, then sizes the panel vertically to
 * fit them inside its parent's height. Layout stores the panel in a field and calls InitLayout for
 * each child, which places that child using the panel's child count and the width of the panel's
 * parent. InitLayout places children only after Layout has set that field. A scroll container that
 * reaches InitLayout otherwise is clamped to its parent's width and vertical range.
 */
#pragma warning disable 1591
using System;

namespace LayoutRules {
	class FlowLayoutEngine : System.Windows.Forms.Layout.LayoutEngine {
		public FlowLayoutEngine() { 
		}

		/// <summary>
		/// Set by each Layout call and read by InitLayout; it stays null until the first Layout.
		/// </summary>
		private System.Windows.Forms.Control container;

		public override void InitLayout(object layoutObject, System.Windows.Forms.BoundsSpecified specified) {
			if (container != null && container.Parent != null && layoutObject != container) {
				var child = layoutObject as System.Windows.Forms.Control;
				var parentSize = container.Parent.Size;
				var childSize = child.Size;
				childSize = new System.Drawing.Size(childSize.Width + child.Margin.Horizontal, childSize.Height + child.Margin.Vertical);

				int count = container.Controls.Count;
				int childIndex = container.Controls.IndexOf(child);
				// A child not yet in the collection is placed as if it were appended at the end.
				if (childIndex < 0) {
					childIndex = count;
					count++;
				}

				// With parent width 500, cells of 100x40 and a count of 7, this gives 5 columns
				// and 2 rows. Index 6 falls in the last row with 3 empty cells, so X = 100 + (500
				// - 200) / 2 = 250 and Y = 40, which centres that row's two cells.
				int columnsPerRow = Math.Min(count, Math.Max(1, parentSize.Width / childSize.Width));
				int maxRowCount = count / columnsPerRow;
				if (maxRowCount * columnsPerRow < count)
					maxRowCount++;
				int rowNumber = childIndex / columnsPerRow;

				var loc = child.Location;
				int numberOfEmptyControlsInLastRow = 0;
				if (maxRowCount > 0 && rowNumber == maxRowCount - 1)
					numberOfEmptyControlsInLastRow = (columnsPerRow - (count % columnsPerRow)) % columnsPerRow;
				loc.X = childIndex % columnsPerRow * childSize.Width + (parentSize.Width - (columnsPerRow - numberOfEmptyControlsInLastRow) * childSize.Width) / 2;
				loc.Y = (childIndex / columnsPerRow) * childSize.Height;

				bool repositionChildNeeded = (child.Location.X != loc.X || child.Location.Y != loc.Y);
				if (repositionChildNeeded)
					child.SetBounds(loc.X, loc.Y, 0, 0, System.Windows.Forms.BoundsSpecified.Location);
			}
			else if (layoutObject is Containers.ScrollContainer) {
				var parent = layoutObject as System.Windows.Forms.Control;
				var yCor = parent.Top;
				if (yCor > 0)
					yCor = 0;
				// Stops a gap from opening below the container: at height 500 in a 300-high parent
				// with top -250, it moves to -200; one shorter than its parent stays at 0.
				if (yCor + parent.Height < parent.Parent.Height)
					yCor = Math.Min(0, parent.Parent.Height - parent.Height);
				if (parent.Top != yCor
						|| parent.Left != 0
						|| parent.Width != parent.Parent.Width)
					parent.SetBounds(0, yCor, parent.Parent.Width, parent.Height, System.Windows.Forms.BoundsSpecified.All);
			}
		}

		public override bool Layout(object container, System.Windows.Forms.LayoutEventArgs layoutEventArgs) {
			var parent = container as System.Windows.Forms.Control;
			this.container = parent;
			foreach (System.Windows.Forms.Control child in parent.Controls)
				InitLayout(child, System.Windows.Forms.BoundsSpecified.All);

			// Calculate the height to layout panel base on the controls inside.
			int totalHeight;
			if (parent.Controls.Count > 0) {
				var lastControlRect = parent.Controls[parent.Controls.Count - 1].Bounds;
				totalHeight = lastControlRect.Bottom + parent.Controls[parent.Controls.Count - 1].Margin.Bottom;
				var yCor = Math.Min(0, parent.Top);
				// Ensure panels starts from bottom.
				if (yCor + totalHeight < parent.Parent.Height)
					yCor = Math.Min(0, parent.Parent.Height - totalHeight);
				if (parent.Bounds.Top != yCor
						|| parent.Bounds.Height != totalHeight)
					parent.SetBounds(0, yCor, 0, totalHeight, System.Windows.Forms.BoundsSpecified.Y | System.Windows.Forms.BoundsSpecified.Height);
			}

			// Returning true asks the panel's parent to lay out again, since the panel's height
			// may have changed.
			return true;
		}
	}
}

#pragma warning restore 1591
