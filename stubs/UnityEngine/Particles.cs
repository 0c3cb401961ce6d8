// Stands in for the Unity engine: the particle system. No particles exist; the system keeps its
// module values and play state. Modules are structs that write through to their system.
namespace UnityEngine
{
	public enum ParticleSystemGradientMode
	{
		Color = 0,
	}

	public class ParticleSystem : Component
	{
		[SerializeField] private MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);
		/// <summary>
		/// Color, rate and shape values are only stored, and no particles are ever emitted, unlike
		/// in Unity.
		/// </summary>
		[SerializeField] private MinMaxCurve m_RateOverTime = new MinMaxCurve(10f);
		[SerializeField] private Vector3 m_ShapePosition = Vector3.zero;
		[SerializeField] private Vector3 m_ShapeScale = Vector3.one;

		bool m_Playing;

		public ParticleSystem() { }

		public MainModule main { get { return new MainModule(this); } }
		public EmissionModule emission { get { return new EmissionModule(this); } }
		public ShapeModule shape { get { return new ShapeModule(this); } }

		public void Play(bool withChildren)
		{
			m_Playing = true;
			if (withChildren) ForChildren(true);
		}

		public void Stop(bool withChildren)
		{
			m_Playing = false;
			if (withChildren) ForChildren(false);
		}

		// Particles vanish at Stop, so a system is alive exactly while it plays.
		public bool IsAlive(bool withChildren)
		{
			if (m_Playing) return true;
			if (!withChildren) return false;
			foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
				if (ps != this && ps.m_Playing) return true;
			return false;
		}

		void ForChildren(bool play)
		{
			foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
				if (ps != this) ps.m_Playing = play;
		}

		[System.Serializable]
		public struct MinMaxCurve
		{
			[SerializeField] private float m_Constant;

			public MinMaxCurve(float constant) { m_Constant = constant; }

			public float constant { get { return m_Constant; } set { m_Constant = value; } }
		}

		[System.Serializable]
		public struct MinMaxGradient
		{
			[SerializeField] private ParticleSystemGradientMode m_Mode;
			[SerializeField] private Color m_Color;

			public MinMaxGradient(Color color) { m_Mode = ParticleSystemGradientMode.Color; m_Color = color; }

			public ParticleSystemGradientMode mode { set { m_Mode = value; } }
			public Color color { set { m_Color = value; } }
		}

		public struct MainModule
		{
			readonly ParticleSystem m_System;
			internal MainModule(ParticleSystem system) { m_System = system; }

			public MinMaxGradient startColor
			{
				set { m_System.m_StartColor = value; }
			}
		}

		public struct EmissionModule
		{
			readonly ParticleSystem m_System;
			internal EmissionModule(ParticleSystem system) { m_System = system; }

			public MinMaxCurve rateOverTime
			{
				get { return m_System.m_RateOverTime; }
				set { m_System.m_RateOverTime = value; }
			}
		}

		public struct ShapeModule
		{
			readonly ParticleSystem m_System;
			internal ShapeModule(ParticleSystem system) { m_System = system; }

			public Vector3 position
			{
				set { m_System.m_ShapePosition = value; }
			}

			public Vector3 scale
			{
				set { m_System.m_ShapeScale = value; }
			}
		}
	}
}
