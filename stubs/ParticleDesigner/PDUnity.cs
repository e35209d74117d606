// Stand-in for the Particle Designer Unity plug-in (SeventyOneSquared.PDUnity): a particle emitter that draws nothing here.
using UnityEngine;

namespace SeventyOneSquared
{
	public class PDUnity : MonoBehaviour
	{
		// Restarts the emission from its beginning.
		public void reset() { }
	}
}
