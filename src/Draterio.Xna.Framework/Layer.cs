/*
 * A node whose origin is its top-left corner rather than its centre.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Draterio.Xna.Framework
{
    public class Layer : Node
    {
        public Layer()
        {
            Origin = Vector2.Zero;
        }
    }
}
