/*
 * Drives Form1 the way a user would, with one shown form per test. Its timer and keyboard handlers
 * are fired by calling the protected On methods of Timer and Control, which are found by
 * reflection. The private PantGame and timer1 fields are read the same way, and the assertions
 * then read the game state through PantGame.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace SpaceExplorer.Tests
{
    /// <summary>
    /// Each job of Form1, reached through the events that InitializeComponent wires, on a form
    /// shown as Program shows it.
    /// </summary>
    public class FormJobsTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so every test gets a fresh form,
        /// which Dispose releases.
        /// </summary>
        readonly Form1 form = new Form1();

        public FormJobsTests()
        {
            // Showing the form raises Load, so each test starts from the scene that Load builds.
            form.Show();
        }

        public void Dispose()
        {
            form.Dispose();
        }

        Pantalla Game
        {
            // GetField returns null if PantGame is renamed, and that shows up here as a
            // NullReferenceException.
            get { return (Pantalla)typeof(Form1).GetField("PantGame", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form); }
        }

        StarShip Ship
        {
            get { return Game.Space.Ships[0]; }
        }

        void Raise(Type owner, object target, string method, EventArgs e)
        {
            // Calling the protected On method raises the event, so the handlers that
            // InitializeComponent attached run synchronously, as they would for real input.
            owner.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, new object[] { e });
        }

        void Tick()
        {
            object timer = typeof(Form1).GetField("timer1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
            // The tick runs at once, without waiting for the timer interval or a message loop.
            Raise(typeof(Timer), timer, "OnTick", EventArgs.Empty);
        }

        void KeyDown(Keys key)
        {
            Raise(typeof(Control), form, "OnKeyDown", new KeyEventArgs(key));
        }

        void KeyPress(char key)
        {
            Raise(typeof(Control), form, "OnKeyPress", new KeyPressEventArgs(key));
        }

        [Fact]
        public void LoadBuildsTheSceneAroundShipZeroAndATickDrawsIt()
        {
            Assert.True(Game.Space.S_Count > 24);
            Assert.Equal(0, Ship.X);
            Assert.Equal(0, Ship.Y);
            Assert.Equal(0, Ship.Z);
            Tick();
            Assert.NotEmpty(Game.D3DFunctions.List);
        }

        [Fact]
        public void ArrowKeysStepGravityAndSevenNineRoll()
        {
            KeyDown(Keys.Up);
            Assert.Equal(-Ship.MGx, Ship.Gx);
            KeyDown(Keys.Right);
            Assert.Equal(Ship.MGy, Ship.Gy);
            KeyPress('9');
            Assert.Equal(-10 * Ship.MGz, Ship.Gz);
        }

        [Fact]
        public void NumpadChangesSpeedAndFiveStops()
        {
            KeyDown(Keys.Add);
            KeyDown(Keys.Add);
            KeyDown(Keys.Subtract);
            // Two '+' presses and one '-' are expected to leave RealVx at 3500, and '5' then
            // zeroes both RealVx and VX.
            Assert.Equal(3500, Ship.RealVx);
            KeyPress('5');
            Assert.Equal(0, Ship.RealVx);
            Assert.Equal(0, Ship.VX);
        }

        [Fact]
        public void DetailKeysChangeGlobalDefDownToSeventyOne()
        {
            KeyPress('*');
            Assert.Equal(141, form.GlobalDef);
            Assert.Equal(-1, Game.Space.ActualizeVal);
            // Starting from 141, ten presses are expected to land on 71.
            for (int i = 0; i < 10; i++) { KeyPress('/'); }
            Assert.Equal(71, form.GlobalDef);
        }

        [Fact]
        public void FunctionKeyJumpsToItsBody()
        {
            KeyDown(Keys.F1);
            StarShip body = Game.Space.Ships[15];
            // A precision of 0 compares the values after rounding them to whole units.
            Assert.Equal(-794600, Ship.Y - body.Y, 0);
            Assert.Equal(-20000, Ship.Z - body.Z, 0);
        }

        [Fact]
        public void RecentringMovesEveryAsteroidWithTheShips()
        {
            Game.Space.GenerateAsteroid(1000, 0, 0, true, false, 1, 3, 2, 10, 10, 10, new Atmosphere(), new SurfaceFeatures(), new Rings());
            Game.Space.GenerateAsteroid(2000, 0, 0, true, false, 1, 3, 2, 10, 10, 10, new Atmosphere(), new SurfaceFeatures(), new Rings());
            Ship.X = 500;
            Game.Space.ActualizeVal = 0;
            Game.Space.Calculate2();
            // Both asteroids are expected to shift by -500, the ship's X, so 1000 becomes 500 and
            // 2000 becomes 1500.
            Assert.Equal(new double[] { 500, 1500 }, new[] { Game.Space.Aster[0].X, Game.Space.Aster[1].X });
        }

        [Fact]
        public void CloseToItsTargetShipZeroAimsAwayFromIt()
        {
            StarShip target = Game.Space.Ships[8];
            // Ship 0 is placed two ExtRad from the target along +X, and its Trn_e centre is moved
            // along with it.
            Ship.X = Ship.Trn_e.CX = target.X + target.ExtRad * 2;
            Ship.Y = Ship.Trn_e.CY = target.Y;
            Ship.Z = Ship.Trn_e.CZ = target.Z;
            Tick();
            // The expected aim point mirrors the target through the ship: with the target at X 0
            // and the ship at X 2r, oX is 4r.
            Assert.Equal(Ship.X * 2 - target.X, Ship.oX, 0);
            Assert.Equal(Ship.Z * 2 - target.Z, Ship.oZ, 0);
        }

        static Point3D At(double x)
        {
            return new Point3D(0) { X = x, Y = 1 };
        }

        [Fact]
        public void ADrawKeepsOnlyTrianglesInsideTheViewCone()
        {
            Dr3D draw = Game.D3DFunctions;
            draw.Reset1();
            draw.ResetB();
            draw.ResetA();
            draw.TrnA = new Axis();
            draw.GenerateTrs1(At(100), At(100), At(100));
            draw.GenerateTrs1(At(-100), At(-100), At(-100));
            draw.GenerateTrs1(At(50), At(50), At(50));
            draw.OnPaint(Ship, form, false, double.NaN, false);
            // Only the triangles at X 100 and -100, indices 0 and 1, are expected to remain, and
            // the one at 50 is dropped.
            Assert.Equal(new long[] { 0, 1 }, draw.List);
        }
    }
}
