/*
 * Tests the formula Parser, Conversion.ChangeUnit and DecayFit. For the parser it covers
 * variables, precedence, the integer or double result type and malformed input. For ChangeUnit it
 * covers unit conversion. For DecayFit it covers the single-exponential fit with and without an
 * instrument response.
 */
using System;
using PeldaRa.Library.Math;
using PeldaRa.Library.Math.Parser;
using VistaControl.Library.Math.CurveFitting;
using Xunit;

namespace PeldaRa.Tests.Core.Tools
{
    /// <summary>
    /// The formula parser of the arithmetic plug-ins, the spectral unit conversion and the TCSPC decay fit.
    /// </summary>
    public class MathTests
    {
        [Fact]
        public void FormulaWithVariablesIsEvaluatedLikeTheArithmeticPlugIn()
        {
            // x is added, removed and added again with 4, so a removed name can be reused with a
            // new value.
            Parser parser = new Parser();
            parser.AddVariable("min", 100);
            parser.AddVariable("max", 300);
            parser.AddVariable("x", 0);
            parser.RemoveVariable("x");
            parser.AddVariable("x", 4);

            // "val" is replaced by the value as text before the formula is parsed
            SimplificationReturnValue result = parser.Simplify("(250.0000000000000000 - min) / (max - min) * x");
            // (250 − 100) / (300 − 100) × 4 = 0.75 × 4 = 3. The decimal literal still gives an
            // INTEGER result, so the type follows the whole-number value.
            Assert.Equal(SimplificationReturnValue.ReturnTypes.INTEGER, result.ReturnType);
            Assert.Equal(3, result.IntValue);

            // 4 / 8 = 0.5, which is not whole, so the result type is DOUBLE.
            result = parser.Simplify("x / 8");
            Assert.Equal(SimplificationReturnValue.ReturnTypes.DOUBLE, result.ReturnType);
            Assert.Equal(0.5, result.DoubleValue);

            parser.RemoveAllVariables();
            // After RemoveAllVariables, x is an unknown name and Simplify throws FormatException.
            Assert.Throws<FormatException>(() => parser.Simplify("x + 1"));
        }

        [Theory]
        [InlineData("2+3*4^2", 50)]
        [InlineData("-2^2", -4)]
        [InlineData("2*(3+-4)", -2)]
        [InlineData("1e3/4/5", 50)]
        public void OperatorsFollowTheUsualPrecedence(string formula, double expected)
        {
            // 2 + 3 × 16 = 50. -2^2 = -4, so the power binds tighter than the unary minus. 3 + -4
            // = -1, giving -2. 1000 / 4 / 5 = 50, so division goes left to right.
            Assert.Equal(expected, new Parser().Simplify(formula).DoubleValue, 12);
        }

        [Theory]
        [InlineData("2*(3+4")]
        [InlineData("2 3")]
        [InlineData("")]
        public void MalformedFormulaThrows(string formula)
        {
            // An unclosed parenthesis, two numbers with no operator, and an empty string all throw
            // FormatException.
            Assert.Throws<FormatException>(() => new Parser().Simplify(formula));
        }

        [Fact]
        public void SpectralUnitsConvertThroughTheWavelength()
        {
            double shift = Conversion.ChangeUnit(550, Unit.Nanometer, Unit.relWavenumber, 532);
            // The relative wavenumber in cm⁻¹ is 1e7/532 − 1e7/550 ≈ 18797.0 − 18181.8 ≈ 615.2,
            // and converting it back gives 550 nm. 500 nm is 1e7/500 = 20000 cm⁻¹ absolute, about
            // 2.4797 eV or 3.97289e-19 J. Pixel to nanometer returns the value unchanged.
            Assert.Equal(1e7 / 532 - 1e7 / 550, shift, 9);
            Assert.Equal(550, Conversion.ChangeUnit(shift, Unit.relWavenumber, Unit.Nanometer, 532), 9);
            Assert.Equal(20000, Conversion.ChangeUnit(500, Unit.Nanometer, Unit.absWavenumber, 532), 9);
            Assert.Equal(2.4796840, Conversion.ChangeUnit(20000, Unit.absWavenumber, Unit.ElectronVolt, 532), 6);
            Assert.Equal(3.97289, Conversion.ChangeUnit(500, Unit.Nanometer, Unit.Joule, 532) * 1e19, 5);
            Assert.Equal(123, Conversion.ChangeUnit(123, Unit.Pixel, Unit.Nanometer, 532));
        }

        [Fact]
        public void DecayFitRecoversLifetimeWithAndWithoutResponse()
        {
            double[] t = new double[200];
            double[] y = new double[200];
            double[] irf = new double[200];
            for (int i = 0; i < t.Length; i++)
            {
                t[i] = i * 0.05;
                y[i] = 5 + 100 * Math.Exp(-t[i] / 2.0);
            }
            // The response is a single spike at index 0, and the test expects the same y0, z1 and
            // t1 as the fit without it.
            irf[0] = 2;

            foreach (double[] response in new[] { null, irf })
            {
                DecayFit fit = new DecayFit(t, y, response);
                (double y0, double z1, double t1) = fit.SingleFit(0, 50, 1);
                Assert.Equal(5, y0, 3);
                Assert.Equal(100, z1, 3);
                Assert.Equal(2, t1, 3);
                // At index 10, t is 0.5, so y is 5 + 100·e^-0.25 ≈ 82.88, and the curve built from
                // the fitted values must match it to 3 places.
                Assert.Equal(y[10], fit.CreateSingleOutputArray(t, y0, z1, t1)[10], 3);
            }
        }
    }
}
