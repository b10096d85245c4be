/*
 * Json.NET model: a list of usage records, each holding a date-time and a usage value as strings.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Core.DAL
{
	public class DBCompactLogs
	{
		/// <summary>
		/// Starts as an empty list rather than null.
		/// </summary>
		[JsonProperty]
		public IList<DBUsage> UsageRecords { get; set; } = new List<DBUsage>();

		public class DBUsage
		{
			[JsonProperty]
			public string DateTime { get; set; }

			[JsonProperty]
			public string Usage { get; set; }
		}
	}
}
