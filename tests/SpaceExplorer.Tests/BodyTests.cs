/*
 * Tests ColorOp.SumColT blending with a weight of 2, and that an Asteroid with Modules.h forced to
 * 4 yields four PList entries after Actualize.
 */
using System.Drawing;
using Xunit;

namespace SpaceExplorer.Tests
{
    public class BodyTests
    {
        [Fact]
        public void SumColTKeepsAChannelThatAWeightAboveOneDrivesBelowZeroAtZero()
        {
            // Red is expected at 200, twice the first color's 100, and blue, which only the second
            // color sets, is expected at 0.
            Color blend = new ColorOp().SumColT(Color.FromArgb(255, 100, 0, 0).ToArgb(), Color.FromArgb(255, 0, 0, 100).ToArgb(), 2);
            Assert.Equal(Color.FromArgb(255, 200, 0, 0), blend);
        }

        [Fact]
        public void AnAsteroidWithAnEvenRowCountIsLaidOut()
        {
            var rock = new Asteroid();
            rock.GenerateModule(0, 0, 0, 10, 10, 10, 4, 2, true);
            rock.Modules.h = 4;
            rock.Actualize(0, 0, 0, 0, 0, 0, 0);
            Assert.Equal(4, rock.Modules.PList.Length);
        }
    }
}
