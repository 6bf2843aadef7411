/*
 * Describes a fixed set of time units, each as a number of seconds written as Factor × 10^Power,
 * and converts amounts between them. Get maps a TimeUnit value to its static instance. Convert,
 * ConvertTo and ConvertFrom all reduce to the same arithmetic on the two units' Factor and Power.
 */
namespace TorleTo.ExperimentControl
{
    #region Namespace Imports

    using System;
    using System.ComponentModel;

    #endregion

    public class TimeUnitInfo
    {
        #region Static Fields

        public static readonly TimeUnitInfo Picoseconds =
            new TimeUnitInfo {Unit = TimeUnit.Picoseconds, Abbreviation = "ps", Power = -12, Factor = 1,};

        public static readonly TimeUnitInfo Nanoseconds =
            new TimeUnitInfo {Unit = TimeUnit.Nanoseconds, Abbreviation = "ns", Power = -9, Factor = 1,};

        public static readonly TimeUnitInfo Microseconds =
            new TimeUnitInfo {Unit = TimeUnit.Microseconds, Abbreviation = "µs", Power = -6, Factor = 1,};

        public static readonly TimeUnitInfo Milliseconds =
            new TimeUnitInfo {Unit = TimeUnit.Milliseconds, Abbreviation = "ms", Power = -3, Factor = 1,};

        public static readonly TimeUnitInfo Seconds =
            new TimeUnitInfo {Unit = TimeUnit.Seconds, Abbreviation = "s", Power = 0, Factor = 1,};

        /// <summary>
        /// Factor stays 1 up to seconds, but minutes and hours are not powers of ten: a minute is 6
        /// × 10^1 = 60 s and an hour is 36 × 10^2 = 3600 s.
        /// </summary>
        public static readonly TimeUnitInfo Minutes =
            new TimeUnitInfo {Unit = TimeUnit.Minutes, Abbreviation = "min", Power = 1, Factor = 6,};

        public static readonly TimeUnitInfo Hours =
            new TimeUnitInfo {Unit = TimeUnit.Hours, Abbreviation = "h", Power = 2, Factor = 36,};

        #endregion

        #region Public Properties

        public TimeUnit Unit { get; private set; }

        public string Abbreviation { get; private set; }

        public int Power { get; private set; }

        public int Factor { get; private set; }
        #endregion

        #region Public Methods

        /// <summary>
        /// Any value outside the seven listed units, including an integer cast to TimeUnit, throws
        /// InvalidEnumArgumentException.
        /// </summary>
        public static TimeUnitInfo Get(TimeUnit unit)
        {
            switch (unit)
            {
                case TimeUnit.Picoseconds:
                    return Picoseconds;
                case TimeUnit.Nanoseconds:
                    return Nanoseconds;
                case TimeUnit.Microseconds:
                    return Microseconds;
                case TimeUnit.Milliseconds:
                    return Milliseconds;
                case TimeUnit.Seconds:
                    return Seconds;
                case TimeUnit.Minutes:
                    return Minutes;
                case TimeUnit.Hours:
                    return Hours;
                default:
                    throw new InvalidEnumArgumentException("unit", (int) unit, typeof (TimeUnit));
            }
        }

        /// <summary>
        /// Multiplies the value by the ratio of the factors and by 10 raised to the difference of
        /// the powers. For example, 2 h to min gives power 2 − 1 = 1 and factor 36 / 6 = 6, so 6 ×
        /// 2 × 10 = 120. For 1.5 ms to µs the power is 3 and the factor is 1, giving 1500. A null
        /// unit throws ArgumentNullException.
        /// </summary>
        public static double Convert(double originalValue, TimeUnitInfo originalUnit, TimeUnitInfo targetUnit)
        {
            if (originalUnit == null)
            {
                throw new ArgumentNullException("originalUnit");
            }
            if (targetUnit == null)
            {
                throw new ArgumentNullException("targetUnit");
            }
            var power = originalUnit.Power - targetUnit.Power;
            var factor = (double) originalUnit.Factor/targetUnit.Factor;
            var targetValue = factor*originalValue*Math.Pow(10, power);
            return targetValue;
        }

        public double ConvertTo(double originalValue, TimeUnitInfo targetUnit)
        {
            return Convert(originalValue, this, targetUnit);
        }

        /// <summary>
        /// Converts a value given in targetUnit into this unit, which is the reverse of ConvertTo.
        /// </summary>
        public double ConvertFrom(double targetValue, TimeUnitInfo targetUnit)
        {
            return Convert(targetValue, targetUnit, this);
        }

        public override string ToString()
        {
            return this.Unit.ToString();
        }

        #endregion

        #region Instance Methods

        /// <summary>
        /// The constructor is private, so outside the class the only instances are the seven static
        /// ones, which Get hands out.
        /// </summary>
        private TimeUnitInfo()
        {}

        #endregion
    }
}
