/*
 * Checks the Z stage move offered by Function.PossibleFunctions: it takes one double parameter.
 */
using System.Linq;
using VistaControl.Scripting.Generator;
using Xunit;

namespace PeldaRa.Tests.Scripting
{
    /// <summary>
    /// The functions offered by the script generator (Function.PossibleFunctions).
    /// </summary>
    public class GeneratorTests
    {
        [Fact]
        public void StagePositionAcceptsNegativeAndLargeValues()
        {
            Parameter position = Function.PossibleFunctions.Single(f => f.Name.StartsWith("MoveMotorizedStageZ")).Parameters.Single();

            Assert.Equal(eParameterType.DoubleValue, position.Type);
            // The range must reach at least -1000 and 1000.
            Assert.True(position.minDouble <= -1000 && position.maxDouble >= 1000);
        }
    }
}
