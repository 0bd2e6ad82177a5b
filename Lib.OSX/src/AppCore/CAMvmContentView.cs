/*
 * A content view derived from CANibContentView that keeps a view model implementing
 * INotifyPropertyChanged and listens to it through a weak handler. Setting ViewModel moves the
 * subscription from the old model to the new one and then calls UpdateModelToView. That method and
 * OnViewModelPropertyChanged are empty hooks for subclasses to fill.
 */
using MonoMac.Foundation;
using System;
using System.ComponentModel;


namespace Lib.OSX.AppCore {
  using WeakSubscription;
  public class CAMvmContentView : CANibContentView {
    public CAMvmContentView() {
      Initialize();
    }

    public CAMvmContentView(System.Drawing.RectangleF frame) : base(frame) {
      Initialize();
    }

    public CAMvmContentView(IntPtr handle) : base (handle) {
      Initialize();
    }

    [Export("initWithCoder:")]
    public CAMvmContentView(NSCoder coder) : base (coder) {
      Initialize();
    }

    void Initialize() {
    
    }

    #region Mvm

    PropertyChangedEventHandler _propertyChangedHandler;
    INotifyPropertyChanged _viewModel;
    public INotifyPropertyChanged ViewModel { 
      get {
        return _viewModel;
      }
      set {
        SetViewModel(value);
        UpdateModelToView();
      }
    }

    protected virtual void SetViewModel(INotifyPropertyChanged value) {
      if(_propertyChangedHandler == null) {
        // Built once and reused, so the same delegate instance can later be removed with -=;
        // because the handler is weak, the model's event does not keep this view alive.
        _propertyChangedHandler  = Weak.WeakHandlerForPropertyChanged(OnViewModelPropertyChanged);
      }
      if(ViewModel != null) {
        ViewModel.PropertyChanged -= _propertyChangedHandler;
      }
     _viewModel  = value;
      if(_viewModel != null) {
        // Removing before adding leaves exactly one subscription on the new model, even when the
        // same model is assigned twice.
        _viewModel.PropertyChanged -= _propertyChangedHandler;
        _viewModel.PropertyChanged += _propertyChangedHandler;
      }
    }

    public virtual void UpdateModelToView() {
      
    }

    protected virtual void OnViewModelPropertyChanged(object  sender, PropertyChangedEventArgs e) {

    }

    #endregion
  }
}
