/*
 * Walks up the view hierarchy from a view group to the nearest parent of type T.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Interop;

namespace SharedCode.Utility.Extensions
{
	public static class ViewGroupExtensions
	{
		public static ViewGroup FindClosestAncestor<T>(this ViewGroup child) where T : class
		{
			if (child == null)
			{
				return null;
			}
			var parent = child.Parent;
	 
			// A parent that is not a ViewGroup ends the walk with null.
			return parent is T ? parent as ViewGroup : FindClosestAncestor<T>(parent as ViewGroup);
		}
	}
}
