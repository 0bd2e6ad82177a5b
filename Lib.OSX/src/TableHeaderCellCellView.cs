/*
 * Lays out a header row of equally wide, centered labels, one for each string in the field's
 * Titles. The labels are built in UpdateField rather than Initialize, because their number depends
 * on the field. Each update removes and disposes the labels from the previous update and then
 * builds a fresh set with new constraints.
 */
using MonoMac.AppKit;
using System.Drawing;

namespace Lib.OSX
{
    public class TableHeaderCellCellView : BaseCellView<TableHeaderCellField>
    {
		NSLabel[] _txtHeaders;

        public TableHeaderCellCellView ()
        {
        }

        #region implemented abstract members of BaseCellView

        /// <summary>
        /// Nothing is built here, because the number of labels is only known once a field is
        /// assigned.
        /// </summary>
        protected override void Initialize(NSBackgroundView contentView)
        {
            //NOOP
        }

        protected override void UpdateField()
        {
            // Removing a view from its superview also removes the constraints that involve it, so
            // the old labels' constraints do not pile up.
            if (_txtHeaders != null)
            {
                foreach (var ch in _txtHeaders)
                {
                    ch.RemoveFromSuperview();
                    ch.Dispose();
                }
            }

            // A null Titles throws here. An empty Titles leaves the row with no labels.
            int count = TypedField.Titles.Length;
			_txtHeaders = new NSLabel[count];
			NSLabel last = null;
			for (int i = 0; i < count; i++)
			{



                NSLabel lbl = new NSLabel();
				lbl.Editable = false;
				_txtHeaders[i] = lbl;
				lbl.TranslatesAutoresizingMaskIntoConstraints = false;
				lbl.Alignment = NSTextAlignment.Center;
				lbl.Font = DefaultFont;
				lbl.TextColor = TypedField.TintColor;

				ContentView.AddSubview(lbl);
			 	lbl.AddConstraint(NSLayoutConstraint.Create(lbl, NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1f, DefaultHeight));
				ContentView.AddConstraint(NSLayoutConstraint.Create(lbl, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.CenterY, 1f, 0));
				// Each label's right edge is set to (i+1)/count of the content view's right edge.
				// With three titles, the edges fall at one third, two thirds and the full width.
				ContentView.AddConstraint(NSLayoutConstraint.Create(lbl, NSLayoutAttribute.Right, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Right, (i + 1) * (1f/count), 0));

				// Each label after the first starts where the previous one ends, and the first
				// starts at the content view's left edge, so the labels tile the row without gaps.
				if (last != null)
				{
					ContentView.AddConstraint(NSLayoutConstraint.Create(lbl, NSLayoutAttribute.Left, NSLayoutRelation.Equal, last, NSLayoutAttribute.Right, 1, 0));
				}else
				{
					ContentView.AddConstraint(NSLayoutConstraint.Create(lbl, NSLayoutAttribute.Left, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Left, 1, 0));
				}
                lbl.StringValue = TypedField.Titles[i];

				last = lbl;
			}
        }

        #endregion
    }
}
