/*
 * Extension methods that walk up from a WPF element to find its nearest ancestor of a given type,
 * plus static fields holding the main window and a shared Boards instance. GetParent yields one
 * step up, GetParents repeats it until no parent is left, and ParentOfType filters that chain.
 */
using BRARARIO.Hardware.PowerBoard;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace HardwareControl
{
    public static class Global
    {
        public static MainWindow mainWindow;
        /// <summary>
        /// Tries the visual parent first; VisualTreeHelper throws for elements that are not
        /// visuals, so that case falls back to the logical parent.
        /// </summary>
        private static DependencyObject GetParent(this DependencyObject element)
        {
            DependencyObject parent = null;
            try
            {
                parent = VisualTreeHelper.GetParent(element);
            }
            catch (InvalidOperationException)
            {
                parent = null;
            }

            if (parent == null)
            {
                FrameworkElement fe = element as FrameworkElement;
                if (fe != null)
                {
                    parent = fe.Parent;
                }
                FrameworkContentElement fce = element as FrameworkContentElement;
                if (fce != null)
                {
                    parent = fce.Parent;
                }
            }
            return parent;
        }

        /// <summary>
        /// Each pass reassigns element to the parent just yielded, so the next GetParent call
        /// climbs one level higher; the element itself is never yielded.
        /// </summary>
        public static IEnumerable<DependencyObject> GetParents(this DependencyObject element)
        {
            if (element == null) throw new ArgumentNullException("element");

            for (DependencyObject parent = element.GetParent();
                 parent != null;
                 parent = element.GetParent())
                yield return element = parent;
        }

        /// <summary>
        /// Returns the closest matching ancestor, or null when the element is null or no ancestor
        /// has type T.
        /// </summary>
        public static T ParentOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            if (element == null) return default(T);
            return element.GetParents().OfType<T>().FirstOrDefault();
        }

        public static Boards PowerBoards = new Boards();


    }
}
