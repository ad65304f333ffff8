using UnityEngine;

namespace Solmevio.Utils
{
	/// <summary>
	/// Something that draws a line (a path) and can tell where a distance along it lies, so that
	/// objects can travel along it (ClbAnimatePositionLine).
	/// </summary>
	public interface ILineDrawer
	{
		/// <summary>
		/// The local position at fDistance along the line.
		/// </summary>
		Vector3 GetPositionAtDistance(float fDistance);
	}
}
