// Stand-in for Extended.Wpf.Toolkit's Licenser, which is not served here: it holds the key it is
// given, and checks nothing.
namespace Xceed.Wpf.Toolkit
{
    public static class Licenser
    {
        public static string LicenseKey { get; set; }
    }
}
