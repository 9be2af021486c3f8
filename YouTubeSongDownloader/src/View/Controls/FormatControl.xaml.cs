/*
 * Backs a selectable format tile whose IsSelected flag, false by default, flips on each mouse
 * press.
 */
using System.Windows;
using System.Windows.Input;

namespace YouTubeSongDownloader.View.Controls {
	
/// <summary>
/// Interaction logic for FormatControl.xaml
/// </summary>
public partial class FormatControl {
	public bool IsSelected {
		get { return (bool)GetValue(IsSelectedProperty); }
		set { SetValue(IsSelectedProperty, value); }
	}

	public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(FormatControl), new PropertyMetadata(false));

	public FormatControl() {
		InitializeComponent();
	}

	/// <summary>
	/// A second press undoes the first, so the tile works as a toggle rather than a one-way select.
	/// </summary>
	private void OnMouseDown(object sender, MouseButtonEventArgs e) {
		IsSelected = !IsSelected;
	}
}
}
