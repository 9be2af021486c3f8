/*
 * Flashes the downloads entry of the navigation list whenever new downloads are added. The control
 * takes the MainViewModel as its data context and hooks the change event of its Downloads
 * collection. If that collection does not exist yet, it waits for a Downloads property
 * notification and hooks it then. Flash walks the list box items and marks the first one whose
 * Type matches.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using static YouTubeSongDownloader.Model.StateMaschiene;
using YouTubeSongDownloader.ViewModel.ValueObjects;
using YouTubeSongDownloader.ViewModel.ViewModels;

namespace YouTubeSongDownloader.View.Controls {
	
/// <summary>
/// Interaction logic for NavigationControl.xaml
/// </summary>
public partial class NavigationControl {

	public NavigationControl() {
		InitializeComponent();
		DataContextChanged += OnDataContextChanged;
	}

	private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs) {
		if(dependencyPropertyChangedEventArgs.OldValue !=  null) {
			MainViewModel mvm = (MainViewModel)dependencyPropertyChangedEventArgs.OldValue;
			// The old model's collection can be null, so it is unhooked only if present.
			if(mvm.DownloadModel.Downloads !=  null) {
				mvm.DownloadModel.Downloads.CollectionChanged -= DownloadsOnCollectionChanged;
			}
		}
		if(dependencyPropertyChangedEventArgs.NewValue !=  null) {
			MainViewModel mvm = (MainViewModel)dependencyPropertyChangedEventArgs.NewValue;
			if(mvm.DownloadModel.Downloads !=  null) {
				mvm.DownloadModel.Downloads.CollectionChanged += DownloadsOnCollectionChanged;
			} else {
				// Deferred path: ModelOnPropertyChanged hooks the collection once it is set.
				mvm.PropertyChanged += ModelOnPropertyChanged;
			}
		}
	}

	private void ModelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs) {
		if(propertyChangedEventArgs.PropertyName != "Downloads")
			return;
		// Reads the collection from MainViewModel.Instance rather than from the sender or the data
		// context.
		MainViewModel.Instance.DownloadModel.Downloads.CollectionChanged += DownloadsOnCollectionChanged;
	}

	private void DownloadsOnCollectionChanged(object sender,NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs) {
		// Removals and resets carry no NewItems, so the lifted comparison is false and nothing
		// flashes; adding one download gives Count 1 and flashes.
		if(notifyCollectionChangedEventArgs.NewItems?.Count > 0)
			Flash(Model.StateMaschiene.Event.OpenDownloads);
		
	}

	private void Flash(IComparable type) {
		// Each item must be a NavigationValueObject or the cast throws; the search stops at the
		// first match.
		foreach(NavigationValueObject item in ListBox.Items) {
			if(Equals(item.Type, type)) {
				item.Flash = true;
				return;
			}
		}
	}
}
}
