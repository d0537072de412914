// Stands in for FFImageLoading's SvgImageSource (package Xamarin.FFImageLoading.Svg.Forms): an SVG
// picture read from an assembly's embedded resources, with words of its text replaced.
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FFImageLoading.Svg.Forms
{
    /// <summary>
    /// An SVG picture whose bytes come from an embedded resource.
    /// </summary>
    public class SvgImageSource : StreamImageSource
    {
        /// <summary>
        /// The SVG embedded under the full resource name in the given assembly (the calling
        /// assembly when none is given), with each key of the replace map replaced by its value.
        /// The resource is read when the picture is loaded; a missing one gives no stream.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SvgImageSource FromResource(string resource, Assembly sourceAssembly = null, Dictionary<string, string> replaceStringMap = null)
        {
            var assembly = sourceAssembly ?? Assembly.GetCallingAssembly();
            return new SvgImageSource
            {
                Stream = token => Task.FromResult(Read(assembly, resource, replaceStringMap))
            };
        }

        private static Stream Read(Assembly assembly, string resource, Dictionary<string, string> replaceStringMap)
        {
            using (var stream = assembly.GetManifestResourceStream(resource))
            {
                if (stream == null)
                {
                    return null;
                }

                var svg = new StreamReader(stream).ReadToEnd();
                foreach (var pair in replaceStringMap ?? new Dictionary<string, string>())
                {
                    svg = svg.Replace(pair.Key, pair.Value);
                }

                return new MemoryStream(Encoding.UTF8.GetBytes(svg));
            }
        }
    }
}
