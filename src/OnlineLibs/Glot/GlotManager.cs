using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace OnlineLibs.Glot
{
	public static class GlotManager
	{
		/// <summary>
		/// The bridge has no tracking call, so the event is appended as one line,
		/// "TRACKING id name=value name=value", to the log file the native library keeps in the data
		/// folder.
		/// </summary>
		public static void AddTrackingEvent(Event ev)
		{
			StringBuilder line = new StringBuilder("TRACKING " + ev.Type);
			foreach (KeyValuePair<string, EventValue> parameter in ev.Parameters)
			{
				line.Append(" " + parameter.Key + "=" + parameter.Value);
			}
			File.AppendAllText(Path.Combine(Application.dataPath, "onlinelibs.log"), line.ToString() + "\n");
		}
	}
}
