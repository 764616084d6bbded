/*
 * Wraps another interval action so an easing subclass can reshape its progress. It times the same
 * duration itself and forwards each progress value to the inner action.
 */
using Microsoft.Xna.Framework;

namespace Draterio.Xna.Framework.Actions
{
    public class ActionEase : ActionInterval
    {
        protected ActionInterval MyAction;

        public ActionEase(ActionInterval action) : base(action.Duration)
        {
            MyAction = action;
        }

        public override void InitializeTarget(Node target)
        {
            base.InitializeTarget(target);
            // The inner action is bound to the same target but never stepped, only updated from
            // here.
            MyAction.InitializeTarget(PTarget);
        }

        public override void Update(GameTime gameTime)
        {
            MyAction.Update(gameTime);
        }
    }
}
