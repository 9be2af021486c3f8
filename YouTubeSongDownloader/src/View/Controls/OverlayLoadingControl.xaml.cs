/*
 * Spins a loading icon endlessly while the overlay is visible. Rotate snaps the icon back to 0
 * degrees and, if the overlay is visible, turns it to 360 over 1.5 with a linear ease. When that
 * turn completes, Rotate runs again, and visibility changes restart or end the loop.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using AbCommons.Helper;
using Artefact.Animation;

namespace YouTubeSongDownloader.View.Controls {
	
/// <summary>
/// Interaction logic for OverlayLoadingControl.xaml
/// </summary>
public partial class OverlayLoadingControl: INotifyPropertyChanged {
	
	public OverlayLoadingControl() {
		InitializeComponent();
		// In the designer no animation or visibility handler is set up.
		if(DebugHelper.IsDesignTime())
			return;
		IsVisibleChanged += OnIsVisibleChanged;
		LoadingIcon.NormalizeTransformGroup();
		// Centres the rotation so the icon spins in place.
		LoadingIcon.RenderTransformOrigin = new Point(0.5, 0.5);
		Rotate();
	}

	private void Rotate() {
		LoadingIcon.RotateTo(0, 0, LinearEase);
		if(IsVisible)
			LoadingIcon.RotateTo(360, 1.5, LinearEase).Complete += (eo, p) => Rotate();
	}

	/// <summary>
	/// Identity easing: progress equals the elapsed fraction, giving a constant turning speed.
	/// </summary>
	private static double LinearEase(double ellapsedTime) => ellapsedTime;

	private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs) {
		Rotate();
	}
	
	/// <summary>
	/// Defaults to false; nothing in this class reads it.
	/// </summary>
	public static readonly DependencyProperty IsLoadingProperty = DependencyProperty.Register("IsLoading", typeof(bool), typeof(OverlayLoadingControl), new PropertyMetadata(false));

	public bool IsLoading {
		get { return (bool)GetValue(IsLoadingProperty); }
		set { SetValue(IsLoadingProperty, value); }
	}
	public event PropertyChangedEventHandler PropertyChanged;

	protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}
}
