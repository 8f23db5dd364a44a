/*
 * Declares an empty scene-graph node type that adds nothing to Node.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.HighLevel.GameEngine2D;

namespace EarthAssault
{
	public class Layer : Node
	{
		public Layer ()
		{

		}
		
	}
}
