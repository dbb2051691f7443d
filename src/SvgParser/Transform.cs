/*
 * Applies an SVG transform attribute string to a list of line vectors. parse splits the string
 * into name and number-list pairs, and ApplyTransforms walks them from last to first, handing each
 * known name to a helper and skipping unknown ones. Matrix, Translate and Rotate flip the sign of
 * Y-related values and divide translation lengths by 3.7795. Matrix and the skews build new lists,
 * while Translate, Scale and Rotate return the list they were given. Every failure surfaces as an
 * SvgException whose message names the failing method.
 */
using PriraTor;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace SvgParser
{
    internal static class Transform
    {
        public static VectorList ApplyTransforms(VectorList vectors, string transforms)
        {
            try
            {
                List<KeyValuePair<string, List<float>>> transformList = parse(transforms);
                // Going from last to first means the rightmost transform acts first: for
                // "translate(10) scale(2)" a point is scaled, then shifted.
                for (int i = transformList.Count - 1; i >= 0; i--)
                {
                    // Names are matched case-sensitively, so an unrecognised name such as "Scale"
                    // leaves the vectors untouched.
                    switch (transformList.ElementAt(i).Key)
                    {
                        case "matrix":
                            vectors = Matrix(vectors, transformList.ElementAt(i).Value);
                            break;
                        case "translate":
                            vectors = Translate(vectors, transformList.ElementAt(i).Value);
                            break;
                        case "scale":
                            vectors = Scale(vectors, transformList.ElementAt(i).Value);
                            break;
                        case "rotate":
                            vectors = Rotate(vectors, transformList.ElementAt(i).Value);
                            break;
                        case "skewX":
                            vectors = SkewX(vectors, transformList.ElementAt(i).Value);
                            break;
                        case "skewY":
                            vectors = SkewY(vectors, transformList.ElementAt(i).Value);
                            break;
                    }
                }
                return vectors;
            }
            catch (Exception e)
            {
                throw new SvgException($"Transform.ApplyTransforms(): {e.Message}");
            }
        }

        /// <summary>
        /// Values are a to f of the matrix [a c e; b d f], and fewer than six make ElementAt throw.
        /// Each endpoint's Y is negated before multiplying and the result negated again, and e and
        /// f are divided by 3.7795, so matrix(1,0,0,1,37.795,0) moves every point 10 along X.
        /// </summary>
        private static VectorList Matrix(VectorList vectors, List<float> values)
        {
            VectorList ret = new VectorList();
            try
            {
                for (int i = 0; i < vectors.Count; i++)
                {
                    float x1 = values.ElementAt(0) * vectors.Element(i).Start.X + values.ElementAt(2) * -vectors.Element(i).Start.Y + (values.ElementAt(4) / 3.7795f);
                    float y1 = values.ElementAt(1) * vectors.Element(i).Start.X + values.ElementAt(3) * -vectors.Element(i).Start.Y + (values.ElementAt(5) / 3.7795f);
                    float x2 = values.ElementAt(0) * vectors.Element(i).End.X + values.ElementAt(2) * -vectors.Element(i).End.Y + (values.ElementAt(4) / 3.7795f);
                    float y2 = values.ElementAt(1) * vectors.Element(i).End.X + values.ElementAt(3) * -vectors.Element(i).End.Y + (values.ElementAt(5) / 3.7795f);
                    ret.Append(new Vector(x1, -y1, x2, -y2));
                }
            }
            catch (Exception e)
            {
                throw new SvgException($"Transform.Matrix(): {e.Message}");
            }
            return ret;
        }

        /// <summary>
        /// With one value the Y shift is 0, and with none the list comes back unchanged. The Y
        /// amount is negated, so translate(0,37.795) shifts by (0, -10).
        /// </summary>
        private static VectorList Translate(VectorList vectors, List<float> values)
        {
            try
            {
                if (values.Count > 1)
                    vectors.Shift(values.ElementAt(0) / 3.7795f, -values.ElementAt(1) / 3.7795f);
                else if (values.Count == 1)
                    vectors.Shift(values.ElementAt(0) / 3.7795f, 0);
            }
            catch (Exception e)
            {
                throw new SvgException($"Transform.Translate(): {e.Message}");
            }
            return vectors;
        }

        /// <summary>
        /// One value scales both axes by the same factor, and an empty list throws. Factors are
        /// ratios, not lengths, so they are not divided by 3.7795.
        /// </summary>
        private static VectorList Scale(VectorList vectors, List<float> values)
        {
            try
            {
                float x = values.ElementAt(0);
                float y = values.Count > 1 ? values.ElementAt(1) : x;
                vectors.Scale(x, y, 0);
            }
            catch (Exception e)
            {
                throw new SvgException($"Transform.Scale(): {e.Message}");
            }
            return vectors;
        }

        /// <summary>
        /// The angle is in degrees, and missing centre coordinates default to 0 through
        /// ElementAtOrDefault. The centre is moved to the origin, the list rotated, then moved
        /// back, with Y signs flipped as in Translate and the angle negated, so rotate(90) turns by
        /// -π/2 radians.
        /// </summary>
        private static VectorList Rotate(VectorList vectors, List<float> values)
        {
            try
            {
                float angle = values.ElementAt(0);
                float cx = values.ElementAtOrDefault(1) / 3.7795f;
                float cy = values.ElementAtOrDefault(2) / 3.7795f;
                vectors.Shift(-cx, cy);
                vectors.Rotate((-angle * Math.PI) / 180);
                vectors.Shift(cx, -cy);
            }
            catch (Exception e)
            {
                throw new SvgException($"Transform.Rotate(): {e.Message}");
            }
            return vectors;
        }

        /// <summary>
        /// Each endpoint gets x - y·tan(angle), where the minus sign matches the negated Y the
        /// other helpers use. For skewX(45) the point (0, 2) becomes (-2, 2).
        /// </summary>
        private static VectorList SkewX(VectorList vectors, List<float> values)
        {
            VectorList ret = new VectorList();
            try
            {
                float angle = values.ElementAt(0);
                for (int i = 0; i < vectors.Count; i++)
                {
                    float y1 = vectors.Element(i).Start.Y;
                    float x1 = (float)(vectors.Element(i).Start.X - y1 * Math.Tan((angle * Math.PI) / 180));

                    float y2 = vectors.Element(i).End.Y;
                    float x2 = (float)(vectors.Element(i).End.X - y2 * Math.Tan((angle * Math.PI) / 180));

                    ret.Append(new Vector(x1, y1, x2, y2));
                }
            }
            catch (Exception e)
            {
                throw new SvgException($"Transform.SkewX(): {e.Message}");
            }
            return ret;
        }

        /// <summary>
        /// Mirrors SkewX on the other axis: skewY(45) moves (2, 0) to (2, -2).
        /// </summary>
        private static VectorList SkewY(VectorList vectors, List<float> values)
        {
            VectorList ret = new VectorList();
            try
            {
                float angle = values.ElementAt(0);
                for (int i = 0; i < vectors.Count; i++)
                {
                    float x1 = vectors.Element(i).Start.X;
                    float y1 = (float)(vectors.Element(i).Start.Y - x1 * Math.Tan((angle * Math.PI) / 180));

                    float x2 = vectors.Element(i).End.X;
                    float y2 = (float)(vectors.Element(i).End.Y - x2 * Math.Tan((angle * Math.PI) / 180));

                    ret.Append(new Vector(x1, y1, x2, y2));
                }
            }
            catch (Exception e)
            {
                throw new SvgException($"Transform.SkewY(): {e.Message}");
            }
            return ret;
        }

        private static List<KeyValuePair<string, List<float>>> parse(string transforms)
        {
            try
            {
                // A list, not a dictionary, so a name may come more than once, as in
                // "translate(1) rotate(30) translate(-1)", and the order is kept.
                List<KeyValuePair<string, List<float>>> transformList = new List<KeyValuePair<string, List<float>>>();
                // start marks where the next name begins, just after the previous ")", and i marks
                // the next "("; the loop ends when no "(" remains, so an empty string yields an
                // empty list.
                for (int start = 0, i = transforms.IndexOf("("); start >= 0 && i >= 0; start = i + 1, i = transforms.IndexOf("(", start))
                {
                    string key = transforms.Substring(start, i - start);
                    // i now points at the closing ")"; if it is missing, i is -1 and the Substring
                    // below throws.
                    start = i; i = transforms.IndexOf(")", start);
                    // Only letters are kept, which strips spaces and commas between transforms, so
                    // " , scale" becomes "scale".
                    MatchCollection matches = Regex.Matches(key, @"[a-z]|[A-Z]");
                    string matchKey = "";
                    foreach (var match in matches)
                    {
                        if (!string.IsNullOrEmpty(match.ToString()))
                            matchKey += match.ToString();
                    }
                    // The substring starts at "(" itself, which getValues ignores. For
                    // "translate(10,20) scale(2)" this yields translate [10, 20] then scale [2].
                    List<float> vals = getValues(transforms.Substring(start, i - start));
                    transformList.Add(new KeyValuePair<string, List<float>>(matchKey, vals));
                }
                return transformList;
            }
            catch (Exception e)
            {
                throw new SvgException($"Transform.parse(): {e.Message}");
            }
        }

        private static List<float> getValues(string vals)
        {
            try
            {
                List<float> valueList = new List<float>();
                // Numbers may start with a decimal point (".5") and carry an exponent ("1e3").
                var matches = Regex.Matches(vals, @"[+-]?(\d*\.\d+|\d+\.?)([eE][+-]?\d+)?");
                foreach (var match in matches)
                {
                    string matchStr = match.ToString();
                    if (!string.IsNullOrEmpty(matchStr))
                    {
                        // A match that TryParse rejects would still be added as 0, since val is
                        // then default. For "(10,-2.5e1" the list is [10, -25], and "1-2" gives
                        // [1, -2].
                        float.TryParse(matchStr, NumberStyles.Float, CultureInfo.InvariantCulture, out float val);
                        valueList.Add(val);
                    }
                }
                return valueList;
            }
            catch (Exception e)
            {
                throw new SvgException($"Transform.getValues(): {e.Message}");
            }
        }

        /// <summary>
        /// Uses the same 3.7795 divisor that Matrix, Translate and Rotate apply inline, so 37.795
        /// gives 10.
        /// </summary>
        private static float convertUnits(float val)
        {
            return val / 3.7795f;
        }
    }
}
