// Stand-in for devDept.Geometry.Transformation, a CAD renderer's transform type (a library that
// can't be had here): it only holds the 4x4 matrix that the program writes and reads.
using System;

namespace devDept.Geometry
{
    [Serializable]
    public class Transformation
    {
        /// <summary>Starts as the identity.</summary>
        public Transformation()
        {
            for (int i = 0; i < 4; i++)
            {
                Matrix[i, i] = 1;
            }
        }

        /// <summary>Row r, column c; column 3 holds the translation.</summary>
        public double[,] Matrix { get; } = new double[4, 4];
    }
}
