/*
 * Finds the topmost visual under a point inside the given visual's subtree and returns null when
 * nothing qualifies. HitTest prunes any UIElement that is hidden or not hit-test visible, along
 * with its descendants. HitTestTreeViewItem reports only Images and TextBlocks with text.
 */
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;

namespace MideRa
{
    public class VisualTreeHelperExt {

        public static HitTestResult HitTest(Visual visual, Point point)
        {
            HitTestResult myHitTestResult = null;
            VisualTreeHelper.HitTest(
                visual,
                new HitTestFilterCallback(target => {
                    var uiElement = target as UIElement;
                    if (uiElement != null)
                    {
                        if (!uiElement.IsHitTestVisible || !uiElement.IsVisible)
                        {
                            // Skipping children too means nothing inside a hidden or
                            // non-hit-testable element can be returned.
                            return HitTestFilterBehavior.ContinueSkipSelfAndChildren;
                        }
                    }
                    return HitTestFilterBehavior.Continue;
                }),
                new HitTestResultCallback(target =>
                {
                    myHitTestResult = target;
                    // WPF reports hits front to back, so stopping at the first one yields the
                    // topmost.
                    return HitTestResultBehavior.Stop;
                }),
                new PointHitTestParameters(point))
                ;

            return myHitTestResult;
        }
        public static HitTestResult HitTestTreeViewItem(Visual visual, Point point)
        {
            HitTestResult myHitTestResult = null;
            VisualTreeHelper.HitTest(
                visual,
                new HitTestFilterCallback(target =>
                {
                    var uiElement = target as UIElement;
                    if (uiElement != null)
                    {
                        // The exact type comparison means subclasses of TextBlock or Image do not
                        // match.
                        if ((uiElement.GetType() == typeof(TextBlock) || uiElement.GetType() == typeof(System.Windows.Controls.Image)))
                        {
                            // An empty TextBlock is not reported, but its children are still
                            // tested.
                            if (uiElement is TextBlock && string.IsNullOrEmpty(((TextBlock)uiElement).Text))
                                return HitTestFilterBehavior.ContinueSkipSelf;
                            return HitTestFilterBehavior.Continue;
                        }
                    }
                    // Elements that don't match are not reported, but their children are still
                    // searched.
                    return HitTestFilterBehavior.ContinueSkipSelf;
                }),
                new HitTestResultCallback(target =>
                {
                    myHitTestResult = target;
                    return HitTestResultBehavior.Stop;
                }),
                new PointHitTestParameters(point))
                ;

            return myHitTestResult;
        }
    }
}
