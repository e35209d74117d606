// Stand-in for the Particle Designer Unity plug-in (SeventyOneSquared.PDUnity): a plain particle emitter that keeps its emission time.
using UnityEngine;

namespace SeventyOneSquared
{
	// Emits for `duration` seconds after it starts or after reset() (duration < 0: without end).
	public class PDUnity : MonoBehaviour
	{
		public float duration = -1f;
		public float elapsedTime;
		public bool emitting = true;
		public int resetCount;

		void Update()
		{
			if (!emitting)
				return;
			elapsedTime += Time.deltaTime;
			if (duration >= 0f && elapsedTime >= duration)
				emitting = false;
		}

		// Restarts the emission from its beginning.
		public void reset()
		{
			elapsedTime = 0f;
			emitting = true;
			resetCount++;
		}
	}
}
