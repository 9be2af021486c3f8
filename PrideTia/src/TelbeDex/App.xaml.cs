using System.Linq;
using System.Windows;
using PrideTia.Model.DataTransferObjects;
using PrideTia.ViewModel.ViewModels;
using TelbeDex.View;

namespace TelbeDex
{
	/// <summary>
	/// Interaction logic for App.xaml.
	/// </summary>
	public partial class App : Application
	{
		/// <summary>
		/// Plays the video page URL given on the command line, if a supported host claims it.
		/// </summary>
		protected override void OnStartup(StartupEventArgs e)
		{
			base.OnStartup(e);
			var url = e.Args.FirstOrDefault();
			var host = StreamParserModel.Instance.SupportedHosts.FirstOrDefault(searcher => searcher.IsDirectUrl(url));
			if (host == null)
			{
				MessageBox.Show("Usage: TelbeDex <video page URL of " + string.Join(" or ", StreamParserModel.Instance.SupportedHosts.Select(searcher => searcher.GetLabel())) + ">", "TelbeDex");
				Shutdown();
				return;
			}
			new PlayerWindow(new Result { IsShallow = true, WebpageUrl = url, Extractor = host.GetExtractorName() }).Show();
		}
	}
}
