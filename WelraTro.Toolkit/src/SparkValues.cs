/*
 * Turns number series into bar geometry and clamped 0..1 percentages. SparkList normalizes each
 * value between the series' minimum and maximum and passes it through the virtual Transform. It
 * then maps the result onto the given scale as offsets and lengths, measured from a zero line when
 * negatives exist. Subclasses reshape the fraction with a square root or a cubic ease.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace WelraTro.Toolkit
{
    public class SparkValues
    {
        public bool IsLinear { get; set; }
        public double[] Values { get; set; }

        public SparkValues()
        {
        }

        public SparkValues(IEnumerable<double> values)
        {
            Values = values.ToArray();
        }
    }

    public class SparkPercentage : IComparable
    {
        public SparkPercentage()
        {
            Factor = 1d;
        }

        public double Factor { get; set; }
        public double Value { get; set;}
        
        public virtual double Percentage
        {
            get
            {
                // Value times Factor, clamped to 0..1; for example, Value 0.6 with Factor 2 gives
                // 1.
                double val = Value * Factor;
                if (val > 1d)
                    return 1d;
                if (val < 0d)
                    return 0d;
                return val;
            }
        }

        /// <summary>
        /// Orders by raw Value, not by Percentage. Anything that is not a SparkPercentage, null
        /// included, sorts before this one.
        /// </summary>
        public int CompareTo(object obj)
        {
            var percent = obj as SparkPercentage;
            if (percent == null)
            {
                return 1;
            }
            return Value.CompareTo(percent.Value);
        }
    }

    public class SparkPercentageCubic : SparkPercentage
    {

        public override double Percentage
        {
            get
            {
                // Eases out the clamped base value: 0.5 becomes 1 - 0.5^3 = 0.875.
                double temp = 1.0 - Math.Pow(1.0 - base.Percentage, 3.0);
                return temp;
            }
        }
    }

    public class SparkPercentageSqrt : SparkPercentage
    {
        public override double Percentage
        {
            get
            {
                double temp = Math.Sqrt(base.Percentage);
                return temp;
            }
        }
    }

    public class SparkValue
    {
        public double Offset { get; set; }
        public double Length { get; set; }
        public bool IsNegative { get; set; }
    }

    public class SparkList
    {
        double _min;
        double _max;
        double _scale;
        double _zero;
        /// <summary>
        /// This is a lazy Select, so scaling reruns on each enumeration. It stays null when Init
        /// received no values.
        /// </summary>
        public IEnumerable<SparkValue> Values { get; protected set; }

        public SparkList(double scale, params double[] values)
        {
            Init(scale, values);
        }

        public SparkList(double scale, IEnumerable<double> values)
        {
            Init(scale, values);
        }

        /// <summary>
        /// Runs from the base constructor, so a subclass Transform override executes before that
        /// subclass's constructor body.
        /// </summary>
        void Init(double scale, IEnumerable<double> values, int margin = 1)
        {
            if(values == null || values.Count() == 0)
            {
                return;
            }

            _min = values.Min();
            _max = values.Max();

            _scale = scale - 2 * margin;
            double range = _max - _min;

            if(_min < 0d)
            {
                // For example, scale 12 (so _scale 10) with values -5 and 5 gives range 10 and
                // _zero = 0.5*10+1 = 6. With no positive values, the zero line sits at the full
                // scale.
                _zero = _max > 0d ? (Transform(-_min / range) * _scale + 1d) : scale;
            }

            // A zero range maps every value to 0 instead of dividing by zero.
            Values = values.Select(v => Scale(Transform(range > 0d ? (v - _min) / range : 0d)));
        }

        SparkValue Scale(double percentage)
        {
            // Transform has already been applied in Init, so percentage is used as given.
            double index = (percentage * _scale + 1d);

            // _zero stays 0 when no value is negative, and bars then get length index from offset
            // 0. In the example above, -5 gives index 1, a negative bar at offset 1 with length 5,
            // while 5 gives index 11, a bar at offset 6 with length 5.
            if(_zero > 0d)
            {
                if(_zero > index)
                    return new SparkValue() { Length = _zero - index, Offset = index, IsNegative = true };

                return new SparkValue() { Length = index - _zero, Offset = _zero};
            }
            return new SparkValue() { Length = index };
        }

        protected virtual double Transform(double percentage)
        {
            return percentage;
        }
    }

    public class SparkListSqrt : SparkList
    {
        public SparkListSqrt(double scale, params double[] values) : base(scale, values)
        {

        }

        public SparkListSqrt(double scale, IEnumerable<double> values) : base(scale, values)
        {
        }

        protected override double Transform(double percentage)
        {
            if (percentage < 0d)
            {
                return 0d;
            }
            double temp = Math.Sqrt(percentage);
            return temp;
        }
    }
}
