// Stand-in for VisionDLLImports, the native vision library's entry points (a library that can't be
// had here), as the generator sensors SensorBox and SensorCircle call them: each fills an 8-bit grey
// image of width x height pixels, stored row after row with a stride of width bytes, with a shape
// centred in the image: 0 on 255 when blackOnWhite, else 255 on 0. Each returns 0 when done, or -1
// when the sizes are not positive or the buffer is too small (the buffer is then left as it was).
// The callers reach it as EVRARIACommon.DLLImports from inside the PriraTor namespace.
using System;

namespace PriraTor.EVRARIACommon.DLLImports
{
    public static class VisionDLLImports
    {
        private const int Done = 0;
        private const int BadArgument = -1;

        /// <summary>A rectangleWidth x rectangleHeight rectangle, clipped to the image.</summary>
        public static int generate_filled_rectangle(int width, int height, int rectangleWidth, int rectangleHeight, bool blackOnWhite, byte[] buffer)
        {
            int left = (width - rectangleWidth) / 2;
            int top = (height - rectangleHeight) / 2;
            return Fill(width, height, rectangleWidth >= 0 && rectangleHeight >= 0, blackOnWhite, buffer,
                (x, y) => x >= left && x < left + rectangleWidth && y >= top && y < top + rectangleHeight);
        }

        /// <summary>A circle of the given radius: the pixels whose centres lie within it.</summary>
        public static int generate_filled_circle(int width, int height, int radius, bool blackOnWhite, byte[] buffer)
        {
            double centreX = width / 2.0;
            double centreY = height / 2.0;
            return Fill(width, height, radius >= 0, blackOnWhite, buffer, (x, y) =>
            {
                double dx = x + 0.5 - centreX;
                double dy = y + 0.5 - centreY;
                return dx * dx + dy * dy <= (double)radius * radius;
            });
        }

        private static int Fill(int width, int height, bool shapeValid, bool blackOnWhite, byte[] buffer, Func<int, int, bool> inShape)
        {
            if (width <= 0 || height <= 0 || !shapeValid || buffer == null || buffer.Length < (long)width * height)
            {
                return BadArgument;
            }
            byte shape = blackOnWhite ? (byte)0 : (byte)255;
            byte background = (byte)(255 - shape);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    buffer[y * width + x] = inShape(x, y) ? shape : background;
                }
            }
            return Done;
        }
    }
}
