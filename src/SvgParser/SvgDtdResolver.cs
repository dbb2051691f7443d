/*
 * Supplies DTDs and other external entities while XML is read: any URI whose text contains 'svg',
 * in any case, gets the svg11.dtd stream embedded in the assembly, and every other URI gets an
 * empty stream, so this method itself never opens the URI.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;

namespace SvgParser
{
    class SvgDtdResolver : XmlUrlResolver
    {
        public override object GetEntity(Uri absoluteUri, string role, Type ofObjectToReturn)
        {
            if (absoluteUri.ToString()
                           .IndexOf("svg", StringComparison.InvariantCultureIgnoreCase) > -1)
            {
                return Assembly.GetExecutingAssembly()
                               .GetManifestResourceStream("SvgParser.Resources.svg11.dtd");
            }
            else
            {
                return new MemoryStream();
            }
        }
    }
}
