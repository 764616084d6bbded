/*
 * Checks the Draterio framework against the running game: actions stepped by hand through
 * ActionManager, parent links and menu layout. Each of these runs on the game's thread through the
 * shared GameFixture, plus there is one Adler-32 checksum check that needs no game.
 */
using System;
using Draterio.Xna.Framework;
using Draterio.Xna.Framework.Actions;
using Draterio.Xna.Framework.Menu;
using Microsoft.Xna.Framework;
using Xunit;
using Action = Draterio.Xna.Framework.Actions.Action;

namespace FastBall2.Tests
{
    /// <summary>
    /// Shares the one GameFixture, and so the one running game, with every class in the "Game"
    /// collection.
    /// </summary>
    [Collection("Game")]
    public class FrameworkTests
    {
        private readonly GameFixture Game;

        public FrameworkTests(GameFixture game)
        {
            Game = game;
        }

        /// <summary>
        /// Advances the running actions by the given seconds at once, outside the game's frame
        /// loop, so each test decides how much time passes.
        /// </summary>
        private static void Step(double seconds)
        {
            ActionManager.StepActions(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(seconds)));
        }

        [Fact]
        public void ActionsRunThroughTheActionManagerAndLeaveWhenDone()
        {
            // The whole body runs inside one Driver update on the game's thread, so no other frame
            // runs meanwhile.
            Game.On(() =>
            {
                Layer node = new Layer();
                Node called = null;
                Action sequence = new ActionSequence(
                    new ActionSpawn(new Action[]
                    {
                        new ActionMoveTo(TimeSpan.FromSeconds(1), new Vector2(100, 50)),
                        new ActionEaseSineOut(new ActionScaleTo(TimeSpan.FromSeconds(1), new Vector2(2, 2))),
                        new ActionRotateBy(TimeSpan.FromSeconds(1), 90),
                        new ActionFadeOut(TimeSpan.FromSeconds(1))
                    }),
                    new ActionVisible(false),
                    new ActionCallMethod(sender => called = (Node)sender));
                node.Rotation = 30;
                node.Actions.Add(sequence);
                Assert.Contains(sequence, ActionManager.Actions);

                // A zero step comes first, so the five steps of 0.1 make exactly half of the
                // one-second spawn.
                Step(0);
                for (int i = 0; i < 5; i++)
                {
                    Step(0.1);
                }
                // Half of the way from (0, 0) to (100, 50).
                Assert.Equal(new Vector2(50, 25), node.Position);
                // Eased, half the time gives sin(0.5 · π/2) of the way from 1 to 2.
                Assert.Equal(1 + Math.Sin(Math.PI / 4), node.Scale.X, 3);
                // 30 + 90 · 0.5.
                Assert.Equal(75, node.Rotation, 3);
                // 255 · (1 − 0.5) = 127.5, rounded to even by Convert.ToInt32.
                Assert.Equal(128, node.Opacity);
                // ActionVisible only runs after the spawn has ended.
                Assert.True(node.Visible);

                // Ten more steps bring the total to 1.5 seconds, past the end, so the sequence
                // finishes and leaves both lists.
                for (int i = 0; i < 10; i++)
                {
                    Step(0.1);
                }
                Assert.Equal(new Vector2(100, 50), node.Position);
                Assert.Equal(new Vector2(2, 2), node.Scale);
                // 30 + 90: the rotation stops at its full angle rather than running on to 1.5 ×
                // 90.
                Assert.Equal(120, node.Rotation, 3);
                Assert.Equal(0, node.Opacity);
                Assert.False(node.Visible);
                // ActionCallMethod hands its target node to the delegate as sender.
                Assert.Same(node, called);
                Assert.Empty(node.Actions);
                Assert.DoesNotContain(sequence, ActionManager.Actions);

                Layer spinner = new Layer();
                Action forever = new ActionRepeatForever(new ActionRotateBy(TimeSpan.FromSeconds(1), 360));
                spinner.Actions.Add(forever);
                Step(0);
                for (int i = 0; i < 25; i++)
                {
                    Step(0.1);
                }
                // 2.5 seconds at 360 degrees a second is more than two full turns.
                Assert.True(spinner.Rotation > 720);
                Assert.Contains(forever, ActionManager.Actions);
                // Removing the action from the node's Actions takes it out of the manager as well.
                spinner.Actions.Remove(forever);
                Assert.DoesNotContain(forever, ActionManager.Actions);
            });
        }

        [Fact]
        public void StoppedActionsLeaveTheActionManagerAtOnce()
        {
            Game.On(() =>
            {
                Layer node = new Layer();
                Action move = new ActionMoveTo(TimeSpan.FromSeconds(1), new Vector2(100, 0));
                Action sequence = new ActionSequence(new ActionScaleTo(TimeSpan.FromSeconds(1), new Vector2(2, 2)));
                Action spawn = new ActionSpawn(new Action[] { new ActionRotateBy(TimeSpan.FromSeconds(1), 90) });
                node.Actions.Add(move);
                node.Actions.Add(sequence);
                node.Actions.Add(spawn);
                Step(0);
                // Half a second in, all three kinds are stopped; the next step must not move them
                // further, and they must leave the node.
                Step(0.5);
                move.Stop();
                sequence.Stop();
                spawn.Stop();
                Step(0.5);
                // Still the halfway values: 50 across, scale 1.5, rotation 45.
                Assert.Equal(new Vector2(50, 0), node.Position);
                Assert.Equal(new Vector2(1.5f, 1.5f), node.Scale);
                Assert.Equal(45, node.Rotation, 3);
                Assert.Empty(node.Actions);
            });
        }

        [Fact]
        public void Adler32SumsLongBlocksOfHighBytesWithoutOverflow()
        {
            // 5560 bytes of 0xFF run past the 5552 bytes that zlib's Adler-32 sums before it must
            // reduce modulo 65521, the longest run its 32-bit sums can hold.
            byte[] buffer = new byte[5560];
            Array.Fill(buffer, (byte)0xFF);
            // A null buffer gives the checksum's starting value.
            uint adler = Ionic.Zlib.Adler.Adler32(0, null, 0, 0);
            Assert.Equal(0xF216A384u, Ionic.Zlib.Adler.Adler32(adler, buffer, 0, buffer.Length));
        }

        [Fact]
        public void ChildrenKnowTheirParentUntilRemoved()
        {
            Game.On(() =>
            {
                Layer parent = new Layer();
                Layer child = new Layer();
                // Adding to Children sets Parent; removing clears it.
                parent.Children.Add(child);
                Assert.Same(parent, child.Parent);
                parent.Children.Remove(child);
                Assert.Null(child.Parent);
            });
        }

        [Fact]
        public void MenuLaysOutItsItemsAroundItsPosition()
        {
            Game.On(() =>
            {
                MenuItem[] items = { new MenuItem(), new MenuItem(), new MenuItem() };
                foreach (MenuItem item in items)
                {
                    item.Size = new Vector2(200, 80);
                }
                items[1].Size = new Vector2(300, 60);

                // Laid out vertically with 10 between items, the height is 80 + 60 + 80 + 2 · 10 =
                // 240 and the width is the widest item, 300. Each centre sits half that width
                // across, at y 40, 80 + 10 + 30 = 120 and 80 + 10 + 60 + 10 + 40 = 200.
                Menu vertical = new Menu(items, MenuAlignment.Vertical, 10);
                Assert.Equal(new Vector2(300, 240), vertical.Size);
                Assert.Equal(new[] { new Vector2(150, 40), new Vector2(150, 120), new Vector2(150, 200) }, Array.ConvertAll(items, item => item.Position));
                Assert.All(items, item => Assert.Same(vertical, item.Parent));

                // Laid out horizontally with no spacing given, the width is 200 + 300 = 500 and
                // the height 80, with centres at x 100 and 200 + 150 = 350.
                Menu horizontal = new Menu(new[] { items[0], items[1] }, MenuAlignment.Horizontal);
                Assert.Equal(new Vector2(500, 80), horizontal.Size);
                Assert.Equal(new Vector2(100, 40), items[0].Position);
                Assert.Equal(new Vector2(350, 40), items[1].Position);
            });
        }
    }
}
