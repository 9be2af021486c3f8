using System.Windows;

namespace TelbeDex
{
	/// <summary>
	/// Interaction logic for App.xaml.
	/// </summary>
	public partial class App : Application
	{
	}
}
