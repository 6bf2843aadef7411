/*
 * Walks upward from startElement, preferring a FrameworkElement's logical Parent and otherwise its
 * visual parent, and returns the first ancestor of type T or assignable to T. The start element
 * itself is never tested. default(T) is returned when the top of the tree is reached or a parent
 * lookup throws.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace PeldaRa.Library.Tools
{
	// this class searches the Visual Parent Elements to find the desired ancestor
	public static class Visuals
	{
		public static T SearchUIElement<T>(DependencyObject startElement)
		{
			DependencyObject obj = startElement;
			while (obj != null)
			{
				try
				{
					DependencyObject parent = null;
					if (obj is FrameworkElement)
					{
						parent = ((FrameworkElement)obj).Parent;
					}
					if (parent == null)
						parent = VisualTreeHelper.GetParent(obj);
					obj = parent;
				}
				catch (Exception)
				{
					obj = null;
				}

				if (obj == null)
				{
					break;
				}

				if (obj.GetType() == typeof(T))
				{
					return (T)Convert.ChangeType(obj, typeof(T));
				}
				if (obj is T)
				{
					return (T)(object)obj;
				}
			}
			return default(T);
		}
	}
}
