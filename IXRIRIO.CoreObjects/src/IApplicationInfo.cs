/*
 * Application context: language, title, a keyed store of extra values, the database, and whether
 * inline editing is required.
 */
namespace IXRIRIO.CoreObjects
{
	public interface IApplicationInfo
	{
		string language { get; }

		string applicationTitle { get; }

		object getAdditionalValue(string a_strTolken);

		void setAdditionalValue(string a_strTolken, object a_object);

		IBaseDatabase getDatabase();

		bool isInlineEditRequired { get; }
	}
}
