/*
 * Builds a "position, company" label, e.g. ("Lead", "Sales") gives "Lead, Sales". If either part
 * is empty, the separator is dropped and only the other part is returned.
 */
namespace SelviVio.Core.Model.Users.Utils
{
	public static class UserInfoUtil
	{
		public static string GetInfo(string position, string company)
		{
			string separator = position.Length > 0 && company.Length > 0 ? ", " : string.Empty;
			return position + separator + company;
		}
	}
}
