// Temporary: the two structs of the scanner controller's library (ScanPackHelper) that 009's model
// types hold, until the capture stand-in (ScanPackHelper.Capture.cs) lands; Stubs.csproj leaves
// this file out as soon as that file exists.
using System;

namespace ScanPackHelper
{
    [Serializable]
    public struct Xform_3d_type
    {
        public float Xx, Yx, Zx, Dx, Xy, Yy, Zy, Dy, Xz, Yz, Zz, Dz;
    }

    [Serializable]
    public struct Point_3d_type
    {
        public float x, y, z;
    }
}

namespace devDept.Geometry
{
    public class Transformation
    {
        public double[,] Matrix { get; } = { { 1, 0, 0, 0 }, { 0, 1, 0, 0 }, { 0, 0, 1, 0 }, { 0, 0, 0, 1 } };
    }
}
