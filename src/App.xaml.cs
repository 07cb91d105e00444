using System.Windows;

namespace WpfPCmate
{
    public partial class App : Application
    {
    }
}
