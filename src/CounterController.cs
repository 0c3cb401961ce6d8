/*
 * Declares a no-argument callback type and a contract for time-driven counters that write to UI
 * Text.
 */
using UnityEngine;
using UnityEngine.UI;

public delegate void Invokable();

public interface ICounter
{
	void Update(float dt);
	void Restart();
	void ApplyTextField(Text text);
}
