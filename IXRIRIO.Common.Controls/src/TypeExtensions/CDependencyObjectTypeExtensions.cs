using System.Windows;
using System.Windows.Media;


namespace IXRIRIO.Common.TypeExtensions
{
	///	<summary>
	///		Provides type extensions for simple tasks directly related to the <see cref="DependencyObject" /> type.
	///	</summary>
	public static class CDependencyObjectTypeExtensions
	{
		/// <summary>
		/// Finds the nearest visual ancestor of type T, excluding the object itself, or null if
		/// there is none.
		/// </summary>
		public static T GetNextParentOfType<T>(this DependencyObject a_dependencyObject) where T : DependencyObject
		{
			DependencyObject	ctrlParent = VisualTreeHelper.GetParent(a_dependencyObject);

			while(ctrlParent != null)
			{
				// Subclasses of T also match, so the first ancestor deriving from T is returned.
				if( ctrlParent is T )
				{
					return (T)ctrlParent;
				}

				ctrlParent = VisualTreeHelper.GetParent( ctrlParent );
			}

			// Reached when the tree root is passed or the object has no visual parent yet.
			return null;
		} // GetNextParentOfType( dependencyObject )
	}
}
