using System.Drawing;
using System.Reflection;

/// <summary>
/// The Workstation's images, read from the assembly's manifest resources by their full resource
/// name (the dialogs' designer code names it from the global namespace). An unknown name yields a
/// null stream, and the Bitmap constructor then throws, as in the other image loaders.
/// </summary>
internal static class ImageResources
{
    public static Image GetImage(string resourceName)
    {
        return new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName));
    }
}
