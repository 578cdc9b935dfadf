using System;
using System.Windows;
using System.Windows.Controls;

namespace Symenex.DocumentAnalysis.AddIn.UI.Controls
{
  /// <summary>
  /// Panel that wraps children left to right into rows and can shift each row left, center or
  /// right. Spacing is added only between rows, never between items in a row.
  /// </summary>
  public class ExtendedWrapPanel : Panel
  {
    public static readonly DependencyProperty HorizontalContentAlignmentProperty = DependencyProperty.Register(
      "HorizontalContentAlignment", typeof (HorizontalAlignment), typeof (ExtendedWrapPanel),
      new FrameworkPropertyMetadata(HorizontalAlignment.Left, FrameworkPropertyMetadataOptions.AffectsArrange));

    public static readonly DependencyProperty SpacingProperty = DependencyProperty.Register(
      "Spacing", typeof (double), typeof (ExtendedWrapPanel),
      new FrameworkPropertyMetadata((double) 0, FrameworkPropertyMetadataOptions.AffectsArrange));

    public HorizontalAlignment HorizontalContentAlignment
    {
      get { return (HorizontalAlignment) GetValue(HorizontalContentAlignmentProperty); }
      set { SetValue(HorizontalContentAlignmentProperty, value); }
    }

    public double Spacing
    {
      get { return (double) GetValue(SpacingProperty); }
      set { SetValue(SpacingProperty, value); }
    }

    #region Overrides of Panel

    /// <summary>
    /// Measures each child against the full constraint. The desired size is the widest row by the
    /// sum of row heights plus Spacing between rows.
    /// </summary>
    protected override Size MeasureOverride(Size constraint)
    {
      var currentLineSize = new Size();
      var panelSize = new Size();

      foreach (UIElement uiElement in InternalChildren)
      {
        uiElement.Measure(constraint);
        var size = uiElement.DesiredSize;

        // A child that would overflow the current row starts a new one. An empty first row still
        // adds Spacing when it is closed, so an oversized first child gets Spacing above it.
        if (currentLineSize.Width + size.Width > constraint.Width)
        {
          //Step down to the next line
          panelSize.Width = Math.Max(currentLineSize.Width, panelSize.Width);
          panelSize.Height += currentLineSize.Height + Spacing;
          currentLineSize = size;

          // A child wider than the whole constraint gets a row to itself, and the next child
          // starts on a fresh empty row.
          if (size.Width > constraint.Width)
          {
            panelSize.Width = Math.Max(size.Width, panelSize.Width);
            panelSize.Height += (size.Height + Spacing);
            currentLineSize = new Size();
          }
        }
        else
        {
          currentLineSize.Width += size.Width;
          currentLineSize.Height = Math.Max(size.Height, currentLineSize.Height);
        }
      }

      panelSize.Width = Math.Max(currentLineSize.Width, panelSize.Width);
      panelSize.Height += currentLineSize.Height;
      return panelSize;
    }

    /// <summary>
    /// Repeats the wrapping rules of MeasureOverride so rows break at the same children, then hands
    /// each finished row to ArrangeLine.
    /// </summary>
    protected override Size ArrangeOverride(Size arrangeBounds)
    {
      var firstInLine = 0;
      var currentLineSize = new Size();
      double accumulatedHeight = 0;
      UIElementCollection children = InternalChildren;

      for (var i = 0; i < children.Count; i++)
      {
        var element = children[i] as FrameworkElement;
        var currentSize = children[i].DesiredSize;

        // A stretching child grows to fill what is left of the current row. For example, with a
        // width of 300 and 120 already used, a child that wants 50 takes 180, which fills the row.
        if (element != null && element.HorizontalAlignment == HorizontalAlignment.Stretch)
          //Determine if stretching is relevant
          if (currentSize.Width > 0) //Only stretch elements with a width of more than 0
            currentSize.Width = Math.Max(currentSize.Width, arrangeBounds.Width - currentLineSize.Width);

        if (currentLineSize.Width + currentSize.Width > arrangeBounds.Width)
        {
          //Move to the next line
          ArrangeLine(accumulatedHeight, currentLineSize, arrangeBounds.Width, firstInLine, i);
          accumulatedHeight += (currentLineSize.Height + Spacing);
          currentLineSize = currentSize;

          // The oversized child gets a row to itself, and firstInLine starts after it.
          if (currentSize.Width > arrangeBounds.Width) //Can this element fit on the next line?
          {
            //It doesn't fit
            ArrangeLine(accumulatedHeight, currentSize, arrangeBounds.Width, i, i + 1);
            accumulatedHeight += (currentSize.Height + Spacing);
            currentLineSize = new Size();
            firstInLine = i + 1;
            continue;
          }
          firstInLine = i;
        }
        else //Continue to accumulate a line
        {
          currentLineSize.Width += currentSize.Width;
          currentLineSize.Height = Math.Max(currentSize.Height, currentLineSize.Height);
        }
      }

      // The last row is arranged against the full bound width, like every other row.
      if (firstInLine < children.Count)
      {
        //Arrange the last line, if any 
        ArrangeLine(accumulatedHeight, currentLineSize, arrangeBounds.Width, firstInLine, children.Count);
      }

      // The panel always claims the full arrange size, whatever height the rows used.
      return arrangeBounds;
    }

    #endregion

    /// <summary>
    /// Places the children from start up to but not including end on one row at height y. Every
    /// child gets the row height, and x is offset so the row follows HorizontalContentAlignment.
    /// </summary>
    private void ArrangeLine(double y, Size lineSize, double boundsWidth, int start, int end)
    {
      var x = (double) 0;

      // With a 300 wide bound and a 200 wide row, centering starts at x = 50 and right alignment
      // at x = 100.
      if (HorizontalContentAlignment == HorizontalAlignment.Center)
        //Now that we know the lineSize for this line, we can determine the Extended WrapPanels alignment behavior
        x = (boundsWidth - lineSize.Width) / 2;
      else if (HorizontalContentAlignment == HorizontalAlignment.Right)
        x = boundsWidth - lineSize.Width;

      UIElementCollection children = InternalChildren;
      var lineStart = x;
      for (int i = start; i < end; i++)
      {
        UIElement element = children[i];
        var frameworkElement = children[i] as FrameworkElement;
        Size currentSize = children[i].DesiredSize;
        // A stretching child takes at least the bound width left in the row here.
        if (frameworkElement != null && frameworkElement.HorizontalAlignment == HorizontalAlignment.Stretch)
          if (currentSize.Width > 0) //Only stretch elements with a width of more than 0
            currentSize.Width = Math.Max(boundsWidth - (x - lineStart), currentSize.Width);
        var rc = new Rect(x, y, currentSize.Width, lineSize.Height);
        element.Arrange(rc);
        x += currentSize.Width;
      }
    }
  }
}
