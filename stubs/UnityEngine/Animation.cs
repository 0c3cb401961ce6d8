// Stands in for the Unity engine: the Animator. Nothing animates and no animation events fire;
// it keeps the parameters and the state last asked for, and reports them back.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		// Parameters and state belong to this animator alone and are kept outside it, so a copy
		// made by Instantiate starts fresh.
		sealed class State
		{
			internal readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
			internal readonly HashSet<int> triggers = new HashSet<int>();
			internal int stateHash;
			internal string stateName;
		}

		static readonly ConditionalWeakTable<Animator, State> s_States = new ConditionalWeakTable<Animator, State>();

		State S { get { return s_States.GetValue(this, a => new State()); } }

		public Animator() { }

		public static int StringToHash(string name)
		{
			// CRC-32 of the UTF-8 name.
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
			}
			return (int)~crc;
		}

		public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }

		public void Play(string stateName, int layer, float normalizedTime)
		{
			S.stateName = stateName;
			S.stateHash = StringToHash(stateName);
		}

		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			S.stateName = null;
			S.stateHash = stateNameHash;
		}

		public void SetBool(string name, bool value) { S.bools[StringToHash(name)] = value; }

		public bool GetBool(string name)
		{
			bool v;
			S.bools.TryGetValue(StringToHash(name), out v);
			return v;
		}

		public void SetTrigger(string name) { S.triggers.Add(StringToHash(name)); }
		public void ResetTrigger(string name) { S.triggers.Remove(StringToHash(name)); }
	}
}
