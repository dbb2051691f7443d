// Stand-in for Cognex VisionPro, a licensed machine-vision library that can't be had here: plain tool,
// result, image and transform types for the Cognex detectors, their toolsets and their editor, and
// the library's licence query. No licence can be had, so the query always answers "not licensed" and
// every tool refuses to run; the tools still construct, hold their settings and serialize.
using System;
using System.Collections.Generic;
using Cognex.VisionPro.Exceptions;

namespace Cognex.VisionPro
{
    /// <summary>The licence query: no tool is licensed here.</summary>
    public static class CogLicense
    {
        public static bool IsLicensed(Type toolType) => false;
    }

    [Serializable]
    public abstract class CogObjectBase
    {
    }

    public interface ICogImage
    {
    }

    /// <summary>An 8-bit grey image, stored row after row.</summary>
    [Serializable]
    public class CogImage8Grey : ICogImage
    {
        private readonly byte[] pixels;

        public CogImage8Grey(int width, int height, byte[] pixels)
        {
            Width = width;
            Height = height;
            this.pixels = (byte[])pixels.Clone();
        }

        public int Width { get; }
        public int Height { get; }

        public byte GetPixel(int x, int y) => pixels[y * Width + x];
    }

    /// <summary>A 2-D affine transform: x' = A*x + B*y + TranslationX, y' = C*x + D*y + TranslationY.</summary>
    [Serializable]
    public class CogTransform2DLinear
    {
        /// <summary>Starts as the identity.</summary>
        public CogTransform2DLinear()
        {
            A = 1;
            D = 1;
        }

        public double A { get; set; }
        public double B { get; set; }
        public double C { get; set; }
        public double D { get; set; }
        public double TranslationX { get; set; }
        public double TranslationY { get; set; }
    }

    [Serializable]
    public abstract class CogToolBase : CogObjectBase
    {
        public ICogImage InputImage { get; set; }

        /// <summary>Runs the tool, which needs its licence: without one it throws CogNotLicensedException.</summary>
        public void Run()
        {
            if (!CogLicense.IsLicensed(GetType()))
            {
                throw new CogNotLicensedException(GetType().Name);
            }
        }
    }

    /// <summary>What a tool found: its score (0 to 1) and where.</summary>
    [Serializable]
    public abstract class CogToolResult : CogObjectBase
    {
        public double Score { get; protected set; }
        public CogTransform2DLinear Pose { get; protected set; }
    }
}

namespace Cognex.VisionPro.Exceptions
{
    [Serializable]
    public class CogNotLicensedException : Exception
    {
        public CogNotLicensedException(string toolName) : base(toolName + " is not licensed.") { }
    }
}

namespace Cognex.VisionPro.Implementation
{
    /// <summary>An error inside the library, such as bad serialized tool data.</summary>
    [Serializable]
    public class LibraryException : Exception
    {
    }
}

namespace Cognex.VisionPro.PMAlign
{
    [Serializable]
    public class CogPMAlignTool : CogToolBase
    {
        public CogPMAlignPattern Pattern { get; set; } = new CogPMAlignPattern();
        public List<CogPMAlignResult> Results { get; } = new List<CogPMAlignResult>();
    }

    [Serializable]
    public class CogPMAlignPattern
    {
        public ICogImage TrainImage { get; set; }
    }

    [Serializable]
    public class CogPMAlignResult : CogToolResult
    {
    }
}

namespace Cognex.VisionPro.Blob
{
    [Serializable]
    public class CogBlobTool : CogToolBase
    {
        public List<CogBlobResult> Results { get; } = new List<CogBlobResult>();
    }

    [Serializable]
    public class CogBlobResult : CogToolResult
    {
    }
}

namespace Cognex.VisionPro.Caliper
{
    [Serializable]
    public class CogCaliperTool : CogToolBase
    {
        public List<CogCaliperResult> Results { get; } = new List<CogCaliperResult>();
    }

    [Serializable]
    public class CogCaliperResult : CogToolResult
    {
    }

    [Serializable]
    public class CogFindLineTool : CogToolBase
    {
        public List<CogFindLineResult> Results { get; } = new List<CogFindLineResult>();
    }

    [Serializable]
    public class CogFindLineResult : CogToolResult
    {
    }

    [Serializable]
    public class CogFindCircleTool : CogToolBase
    {
        public List<CogFindCircleResult> Results { get; } = new List<CogFindCircleResult>();
    }

    [Serializable]
    public class CogFindCircleResult : CogToolResult
    {
    }
}
