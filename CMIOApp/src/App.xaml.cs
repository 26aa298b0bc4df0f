using System.Windows;

namespace CMIOApp
{
    public partial class App : Application
    {
    }
}
