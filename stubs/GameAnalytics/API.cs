// Stand-in for GameAnalytics (old GA Unity SDK): GA.API.
using System.Collections.Generic;

namespace GA
{
	// Nothing is sent anywhere: every event asked is kept in Events, in order, so it can be read back
	public static class API
	{
		public static readonly List<string> Events = new List<string>();

		public static readonly GA_Design Design = new GA_Design();
		public static readonly GA_Business Business = new GA_Business();
		public static readonly GA_Error Error = new GA_Error();
	}
}
