/*
 * Slides the Container panel in or out depending on an external flag and on whether the main view
 * model's download list holds any songs. Changes to the flag, to the bound collection's contents
 * or to the data context all lead to Check, which decides visibility. Toggle then applies that
 * decision on the GUI thread.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using AbCommons.Helper;
using YouTubeSongDownloader.ViewModel.ValueObjects;
using YouTubeSongDownloader.ViewModel.ViewModels;

namespace YouTubeSongDownloader.View.Controls {
/// <summary>
/// Interaction logic for DownloadSelectedControl.xaml
/// </summary>
public partial class DownloadSelectedControl {
	
	public bool IsAddtionalTestValid {
		get { return (bool)GetValue(IsAddtionalTestValidProperty); }
		set { SetValue(IsAddtionalTestValidProperty, value); }
	}

	public DownloadSelectedControl() {
		InitializeComponent();
	}

	/// <summary>
	/// Defaults to false, so the panel stays hidden until a binding sets it true; every change
	/// re-runs Check.
	/// </summary>
	public static readonly DependencyProperty IsAddtionalTestValidProperty = DependencyProperty.Register("IsAddtionalTestValid", typeof(bool), typeof(DownloadSelectedControl), new PropertyMetadata(false, PropertyChangedCallback));
	private static void PropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs) {
		(dependencyObject as DownloadSelectedControl).Check();
	}

	/// <summary>
	/// Expects the data context to be an ObservableCollection of SongValueObject; the handler moves
	/// from the old collection to the new one so only the current one triggers Check.
	/// </summary>
	private void SlideInTabViewOnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
		if(e.OldValue !=  null)
			((ObservableCollection<SongValueObject>)e.OldValue).CollectionChanged -= DownloadListOnCollectionChanged;
		if(e.NewValue !=  null) {
			((ObservableCollection<SongValueObject>)e.NewValue).CollectionChanged += DownloadListOnCollectionChanged;
			Check();
		}
	}
	private void DownloadListOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs) {
		Check();
	}

	private void Check() {
		// Counts MainViewModel's DownloadList rather than the bound collection. Example: with the
		// flag true and 2 songs the panel shows; clearing the list drops Count to 0 and hides it.
		Toggle(IsAddtionalTestValid && MainViewModel.Instance.DownloadModel.DownloadList.Count != 0);
	}

	private void Toggle(bool show) {
		ViewHelper.ExecuteOnGuiThread(() => {
			if(show)
				SlideInTabView.ShowContent(Container, 0.3, 0);
			else
				SlideInTabView.HideContent(Container, 0.3);
		});
	}
}
}
