using System.Collections.Generic;

namespace OnlineLibs.Glot
{
	/// <summary>
	/// One GLOT tracking event: its id (a TrackingEvents value) and its named parameters, kept in
	/// the order they were added.
	/// </summary>
	public class Event
	{
		internal int Type;
		internal List<KeyValuePair<string, EventValue>> Parameters = new List<KeyValuePair<string, EventValue>>();

		public void SetType(int id)
		{
			Type = id;
		}

		public void AddParameter(string name, EventValue value)
		{
			Parameters.Add(new KeyValuePair<string, EventValue>(name, value));
		}
	}
}
