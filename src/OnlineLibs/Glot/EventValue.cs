using System;
using System.Globalization;

namespace OnlineLibs.Glot
{
	/// <summary>
	/// A tracking parameter value of one of the types GLOT takes. It is written out as text in the
	/// invariant culture.
	/// </summary>
	public class EventValue
	{
		private readonly object m_value;

		public EventValue(int value) { m_value = value; }
		public EventValue(uint value) { m_value = value; }
		public EventValue(string value) { m_value = value; }
		public EventValue(long value) { m_value = value; }
		public EventValue(ulong value) { m_value = value; }
		public EventValue(float value) { m_value = value; }
		public EventValue(double value) { m_value = value; }
		public EventValue(bool value) { m_value = value; }

		public override string ToString()
		{
			return Convert.ToString(m_value, CultureInfo.InvariantCulture);
		}
	}
}
