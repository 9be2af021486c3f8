/*
 * Drives a navigation entry that takes its label and flash cue from a NavigationValueObject in its
 * data context. When the data context arrives, the label text is bound to a resource by key. The
 * control also starts watching the value object, so setting Flash to true plays a two-step opacity
 * pulse on FlashGrid. Reference wraps the control in a MagicStyleReference and raises change
 * notification for bindings.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using AbGui.Util;
using Artefact.Animation;
using YouTubeSongDownloader.ViewModel.ValueObjects;

namespace YouTubeSongDownloader.View.Controls {
/// <summary>
/// Interaction logic for NavigationButton.xaml
/// </summary>
public partial class NavigationButton: INotifyPropertyChanged {

	public NavigationValueObject NavigationValueObject { get; set; }

	private MagicStyleReference _reference;
	public MagicStyleReference Reference {
		get { return _reference; }
		set {
			// Skips notification when the same reference is assigned again.
			if(Equals(value, _reference)) return;
			_reference = value;
			OnPropertyChanged();
		}
	}

	public NavigationButton() {
		InitializeComponent();
		Reference = new MagicStyleReference(UserControl);
		DataContextChanged += OnDataContextChanged;
	}

	private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs) {
		if(dependencyPropertyChangedEventArgs.NewValue == null)
			return;

		NavigationValueObject = (NavigationValueObject)dependencyPropertyChangedEventArgs.NewValue;
		NavigationValueObject.PropertyChanged += NavigationValueObjectOnPropertyChanged;

		// Without a label key the text stays as defined in markup.
		if(NavigationValueObject.LabelReference == null)
			return;

		// FindResource throws when the key cannot be resolved, so a bad key fails here; the found
		// value itself is not used.
		this.FindResource(NavigationValueObject.LabelReference);
		// A resource reference, unlike a one-time lookup, updates the text if the resource under
		// that key is replaced later.
		RunLabel.SetResourceReference(System.Windows.Documents.Run.TextProperty, NavigationValueObject.LabelReference);
	}

	private void NavigationValueObjectOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs) {
		if(propertyChangedEventArgs.PropertyName != nameof(NavigationValueObject.Flash))
			return;

		// Only a change to true animates; setting Flash to false does nothing here.
		if(!NavigationValueObject.Flash)
			return;

		// Fades FlashGrid up to full opacity over 0.7 with a quadratic ease-out; OnComplete then
		// fades it back to 0 over 0.3.
		ArtefactAnimator.AddEase(FlashGrid, OpacityProperty, 1, 0.7, AnimationTransitions.QuadEaseOut).Complete += OnComplete;
	}

	private void OnComplete(EaseObject easeObject, double percent) {
		// Detaching first keeps completion handlers from piling up across repeated flashes.
		easeObject.Complete -= OnComplete;
		ArtefactAnimator.AddEase(FlashGrid, OpacityProperty, 0, 0.3, AnimationTransitions.QuadEaseIn);
	}

	public event PropertyChangedEventHandler PropertyChanged;

	protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}
}
