/*
 * Keeps a running average over the most recent values in a fixed-size ring buffer. AddValue
 * overwrites the oldest slot and updates a running sum through SubtractAdd, which the double and
 * int subclasses supply. Average divides that sum by the number of slots filled so far.
 */
using System;

namespace BrataLix.CommonTypes
{
    public abstract class RoundRobin<T>
    {
        public RoundRobin(int length)
        {
            values = new T[length];
        }

        public RoundRobin(int length, T initVal)
        {
            values = new T[length];
            for (int i = 0; i < values.Length; i++)
            {
                // Filling through AddValue keeps sum and count consistent, e.g. length 4 with
                // value 5 gives sum 20 and count 4.
                AddValue(initVal);
            }
        }

        public void AddValue(T value)
        {
            // Unfilled slots hold default(T), so subtracting them before the buffer wraps leaves
            // the sum unchanged.
            sum = SubtractAdd(sum, values[pos], value);
            values[pos] = value;
            pos++;
            if (pos >= values.Length)
                pos = 0;
            // count stops growing once every slot has been written.
            count = Math.Min(values.Length, count + 1);
        }

        protected abstract T SubtractAdd(T accum, T subtract, T add);
        protected abstract T CalcAverage();

        protected T[] values;
        protected int count = 0;
        /// <summary>
        /// Index of the next slot to overwrite, which is the oldest value once the buffer is full.
        /// </summary>
        int pos = 0;
        protected T sum = default(T);

        public T Average
        {
            get
            {
                return CalcAverage();
            }
        }
    }

    public class DoubleRoundRobin : RoundRobin<double>
    {

        public DoubleRoundRobin(int length)
            : base(length)
        {
        }

        public DoubleRoundRobin(int length, double initVal)
            : base(length, initVal)
        {
        }

        protected override double CalcAverage()
        {
            // With no values added, count is 0 and the result is NaN.
            return sum / count;
        }

        protected override double SubtractAdd(double accum, double subtract, double add)
        {
            return accum - subtract + add;
        }
    }

    public class IntRoundRobin : RoundRobin<int>
    {

        public IntRoundRobin(int length)
            : base(length)
        {
        }

        public IntRoundRobin(int length, int initValue)
            : base(length, initValue)
        {
        }

        protected override int SubtractAdd(int accum, int subtract, int add)
        {
            return accum - subtract + add;
        }


        protected override int CalcAverage()
        {
            // Integer division truncates toward zero, e.g. sum 10 over count 4 gives 2.
            return sum / count;
        }
    }


}
