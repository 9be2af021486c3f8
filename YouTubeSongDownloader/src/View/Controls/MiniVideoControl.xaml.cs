/*
 * Slides the small video player in or out as the application moves between states. It listens to
 * the MainViewModel singleton for AppState changes to decide when to show. It also listens to the
 * VideoPlayerViewModel in its data context for IsStoped notifications, which hide it. Toggle
 * applies the result on the GUI thread.
 */
using System;
using System.ComponentModel;
using System.Windows;
using AbCommons.Helper;
using KKCore.Model;
using YouTubeSongDownloader.ViewModel.ViewModels;

namespace YouTubeSongDownloader.View.Controls {

/// <summary>
/// Interaction logic for MiniVideoControl.xaml
/// </summary>
public partial class MiniVideoControl {

	public MiniVideoControl() {
		InitializeComponent();
		MainViewModel.Instance.PropertyChanged += StateModelOnPropertyChanged;
		DataContextChanged += OnDataContextChanged;
	}

	private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs) {
		if(dependencyPropertyChangedEventArgs.NewValue ==  null)
			return;
		VideoPlayerViewModel vpvm = (VideoPlayerViewModel)dependencyPropertyChangedEventArgs.NewValue;
		if(vpvm ==  null)
			throw new ArgumentException(dependencyPropertyChangedEventArgs.NewValue.GetType() + " is not a VideoPlayerViewModel");

		// Detaching from the previous view model keeps a replaced data context from still hiding
		// this player.
		if(dependencyPropertyChangedEventArgs.OldValue !=  null)
			((VideoPlayerViewModel)dependencyPropertyChangedEventArgs.OldValue).PropertyChanged -= TelbeDexViewModelOnPropertyChanged;

		vpvm.PropertyChanged += TelbeDexViewModelOnPropertyChanged;
	}

	
	private void TelbeDexViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs) {
		// Hides on any IsStoped notification without reading the new value; showing again is left
		// to the AppState handler.
		if(propertyChangedEventArgs.PropertyName !=  "IsStoped")
			return;

		Toggle(false);
	}

	private void StateModelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs) {
		if(propertyChangedEventArgs.PropertyName != "AppState")
	       return;

	   // Visible only when the state machine is in Playback and not also in the VideoPlayer state.
	   bool show = MainViewModel.Instance.FiniteStateMaschiene.IsInState(BaseState.Playback);
		if(show)
			show = !MainViewModel.Instance.FiniteStateMaschiene.IsInState(Model.StateMaschiene.State.VideoPlayer);

		// Toggle runs only when IsStoped is known to be false; a null view model chain or a
		// stopped player leaves the current visibility unchanged.
		bool? isStoped = MainViewModel.Instance.VideoPlayerViewModel?.TelbeDexViewModel?.IsStoped;
		if(isStoped != null && isStoped == false)
			Toggle(show);
	}

	private void Toggle(bool show) {
		ViewHelper.ExecuteOnGuiThread(() => {
			if(show)
				SlideInTabView.ShowContent(VideoPlayerControl, 0.3, 0);
			else
				SlideInTabView.HideContent(VideoPlayerControl, 0.3);
		});
	}
}
}
