namespace IXRIRIO.GARNOTEC
{
	/// <summary>
	/// A converter that allows to convert between two values with different types.
	/// </summary>
	public interface IValueConverter<SourceType, TargetType>
	{
		/// <summary>
		/// Converts a value from source to target.
		/// </summary>
		/// <typeparam name="SourceType">The type of the source.</typeparam>
		/// <returns>Value converted from source to target.</returns>
		TargetType convertSourceToTarget(SourceType a_sourceValue);

		/// <summary>
		/// Converts a value from target to source.
		/// </summary>
		/// <typeparam name="TargetType">The type of the target.</typeparam>
		/// <returns>Value converted from target to source.</returns>
		SourceType convertTargetToSource(TargetType a_targetValue);
	}
}
