/*
 * Slides an error panel in when IsActive turns true and out when it turns false, showing the text
 * resource whose key ends in ErrorModel.ErrorMessage. Activation also schedules a reset of the
 * view model's shared error flag.
 */
using Artefact.Animation;
using AbCommons.Helper;
using YouTubeSongDownloader.ViewModel.ViewModels;

namespace YouTubeSongDownloader.View.Controls {
/// <summary>
/// Interaction logic for ErrorUserControl.xaml
/// </summary>
public partial class ErrorUserControl {

	private System.Windows.Media.SolidColorBrush _checkMarkColor;
	
	public ErrorUserControl() {
		InitializeComponent();
	}

	/// <summary>
	/// Defaults to false, so the callback first runs when the property is set to true.
	/// </summary>
	public static readonly System.Windows.DependencyProperty IsActiveProperty = System.Windows.DependencyProperty.Register("IsActive", typeof(bool), typeof(ErrorUserControl), new System.Windows.PropertyMetadata(false, IsActiveChangedCallback));
	/// <summary>
	/// Each activation starts its own 9000 ms timer that clears ErrorModel.IsError. The panel
	/// itself hides only when IsActive becomes false.
	/// </summary>
	private static void IsActiveChangedCallback(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e) {
		(d as ErrorUserControl).Toggle((bool)e.NewValue);
		if((bool)e.NewValue) {
			new Timeout(9000, true).OnComplete(timeout => {
				MainViewModel.Instance.ErrorModel.IsError = false;
			}).Start();
		}
	}

	public bool IsActive {
		get { return (bool)GetValue(IsActiveProperty); }
		set { SetValue(IsActiveProperty, value); }
	}

	private void Toggle(bool show) {
		ViewHelper.ExecuteOnGuiThread(() => {
			// The text is rebound on every toggle, hiding included, so it always reflects the
			// current ErrorMessage; the key is the fixed prefix plus that message.
			ErrorText.SetResourceReference(System.Windows.Controls.TextBlock.TextProperty, "YouTubeSongDownloader.Error." + MainViewModel.Instance.ErrorModel.ErrorMessage);
			if(show)
				SlideInTabView.ShowContent(SlideInContainer, 0.3, 0);
			else
				SlideInTabView.HideContent(SlideInContainer, 0.3);
		});
	}
}
}
