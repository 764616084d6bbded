/*
 * Carries the accumulated screen offset passed from parent to child nodes during update and draw.
 */
using Microsoft.Xna.Framework;

namespace Draterio.Xna.Framework
{
	public class Transformation
	{
		public Vector2 Position
		{
			get;
			set;
		}

		public Transformation()
		{
			Position = Vector2.Zero;
		}

		public Transformation(Vector2 position)
		{
			Position = position;
		}
	}
}
