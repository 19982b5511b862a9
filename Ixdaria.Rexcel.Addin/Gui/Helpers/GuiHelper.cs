/*
 * Loads embedded resources from the executing assembly, all named under one fixed prefix, and
 * turns them into HTML text or images for the GUI.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;

namespace Ixdaria.Rexcel.Addin.Gui.Helpers
{
    public static class GuiHelper
    {
        private const string EmbeddedResourcesPrefix = "Ixdaria.Rexcel.Addin.Resources";

        private static Stream LoadFromResource(string resourceName)
        {
            var assembly = Assembly.GetExecutingAssembly();
            // The name becomes prefix + "." + resourceName, so "logo.png" resolves to
            // "Ixdaria.Rexcel.Addin.Resources.logo.png"; an unknown name gives a null stream.
            return assembly.GetManifestResourceStream(EmbeddedResourcesPrefix + "." + resourceName);
        }

        public static string LoadHtml(string htmlName)
        {
            using (var reader = new StreamReader(LoadFromResource(htmlName + ".html")))
            {
                return reader.ReadToEnd();
            }
        }

        public static Image LoadImage(string imageId)
        {
            // A missing image is reported as an "Image not found" exception instead of passing
            // null to Bitmap.
            return new Bitmap(LoadFromResource(imageId + ".png") ?? throw new Exception("Image not found"));
        }
    }
}
