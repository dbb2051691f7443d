/*
 * Holds an exception that carries only a fixed message, and a curve segment count shared across
 * the whole process.
 */
using System;

using System.Drawing.Drawing2D;
using PriraTor;

namespace SvgParser
{
    public class SvgException : Exception
    {
        private string m_message;

        public SvgException(string message)
        {
            m_message = message;
        }

        public override string Message
        {
            get
            {
                return m_message;
            }
        }
    }

    public static class Global
    {
        /// <summary>
        /// Overwritten by every Parser.Parse call.
        /// </summary>
        public static int segments = 20;
    }
}
