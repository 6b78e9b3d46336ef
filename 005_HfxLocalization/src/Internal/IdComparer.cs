/*
 * Orders id/string pairs by integer key, returning the difference of the keys.
 */
using System.Collections.Generic;


namespace HfxLocalization.Internal
{
	internal class IdComparer : Comparer<KeyValuePair<int, string>>
	{
		public IdComparer()
		{
		}
		
		
		public override int Compare(KeyValuePair<int, string> x, KeyValuePair<int, string> y)
		{
			return x.Key - y.Key;
		}
	}
}
