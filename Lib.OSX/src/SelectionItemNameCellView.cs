/*
 * Table cell that shows one selection row's name and, while editing, a checkbox bound to the row's
 * IsTicked. Binding captures the view model in closures, so this non-generic cell can read and
 * write a SelectionItemViewModel of any item type. Property-change events then refresh the
 * matching controls, and the subscription is dropped while the cell is outside a window. Each mode
 * has its own text field, and TextFieldName picks the one in use.
 */
using System;

using MonoMac.Foundation;
using MonoMac.AppKit;
using Lib.OSX.AppCore;
using System.ComponentModel;
using Lib.Common.Selection;

namespace Lib.OSX
{
	[Register ("SelectionItemCellView")]
	public class SelectionItemNameCellView : CANibContentView
	{
		private Func<object> _viewModelGetterSelectionItem;
		private Func<string> _viewModetGetterName;
        private Func<bool> _viewModelGetterIsEditing;
		private Func<bool> _viewModelGetterIsTicked;
        private Func<bool> _viewModelGetterSelectable;
		private Action<bool> _viewModelSetterIsTicked;

		public SelectionItemNameCellView()
		{
		}

		public NotifyPropertyChanged ViewModel { get; private set; }
		public object SelectionItem
		{
			get { return _viewModelGetterSelectionItem!=null?  _viewModelGetterSelectionItem(): null; }
		}

		/// <summary>
		/// Clears the text of the field being hidden, so only the current mode's field holds the
		/// name, then requests a constraint pass because visibility changed.
		/// </summary>
		private void ShowCheckbox(bool visible) {
			if (visible) {
				ButtonCheckBox.Hidden = false;
				TextFieldEdittingName.Hidden = false;
				TextFieldNormalName.Hidden = true;
				TextFieldNormalName.StringValue = string.Empty;
			} 
			else {
				ButtonCheckBox.Hidden = true;
				TextFieldEdittingName.Hidden = true;
				TextFieldNormalName.Hidden = false;
				TextFieldEdittingName.StringValue = string.Empty;
			}
			
			
			ContentView.NeedsUpdateConstraints = true;
		}
		#region Binding		
		
		/// <summary>
		/// Drops any earlier binding first, so a reused cell never listens to two view models.
		/// </summary>
		internal void BindViewModel<TClass>(SelectionItemViewModel<TClass> viewModel) where TClass : class, new()
		{	
			UnbindViewModel();
			
			this.ViewModel = viewModel;
			this.ViewModel.PropertyChanged += OnViewModelPropertyChanged;
			
			_viewModelGetterSelectionItem = () => viewModel.SelectionItem;
			_viewModetGetterName = () => viewModel.Name;
			_viewModelGetterIsTicked = () => viewModel.IsTicked;
			_viewModelGetterIsEditing = () => viewModel.IsEditing;
			_viewModelSetterIsTicked = (value) => viewModel.IsTicked = value;
			_viewModelGetterSelectable = () => viewModel.Selectable;
			
			UpdateView();
		}
		
		private void UpdateView()
		{
			if(this.ViewModel == null)
			{
				return;
			}

			// Written into the current mode's field before ShowCheckbox clears the other one; the
			// field is enabled when the row is selectable or the list is editing.
			this.TextFieldName.StringValue = _viewModetGetterName() ?? string.Empty;

            var selectable = _viewModelGetterSelectable();            
            var editing = _viewModelGetterIsEditing();
            ControlUtils.EnableTextField(this.TextFieldName, selectable || editing, false);
            
			if(_viewModelGetterIsEditing())
			{
				this.ShowCheckbox(true);
				this.ButtonCheckBox.State = _viewModelGetterIsTicked() ? NSCellStateValue.On : NSCellStateValue.Off;
			}
			else
			{
				this.ShowCheckbox(false);
			}
		}
		
		/// <summary>
		/// Unsubscribes first and resubscribes only when a window exists, then redraws to pick up
		/// changes made while detached.
		/// </summary>
		public override void  ViewDidMoveToWindow()
		{
			base.ViewDidMoveToWindow();

			var hasWindow = this.Window != null;
			
			var vm = this.ViewModel;
			if(vm != null)
			{
				vm.PropertyChanged -= OnViewModelPropertyChanged;
				if(hasWindow)
				{
					vm.PropertyChanged += OnViewModelPropertyChanged;
					UpdateView();
				}
			}				
		}		
		
		/// <summary>
		/// Does nothing when no view model is bound.
		/// </summary>
		public void UnbindViewModel()
		{
			var viewModel = this.ViewModel;
			if(viewModel == null)
			{
				return;
			}
					
			viewModel.PropertyChanged -= OnViewModelPropertyChanged;
			
			_viewModelGetterSelectionItem = null;
			_viewModetGetterName = null;
			_viewModelGetterIsTicked = null;
			_viewModelGetterIsEditing = null;
			_viewModelSetterIsTicked = null;
			this.ViewModel = null;
		}
		#endregion
		
		private void OnViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if(this.ViewModel == null)
			{
				return;
			}
			
			// A null property name is treated as all properties changed and triggers a full
			// redraw.
			if(e.PropertyName == null)
			{
				UpdateView();
				return;
			}
			
			if(e.PropertyName == "IsTicked")
			{
				this.ButtonCheckBox.State = _viewModelGetterIsTicked() ? NSCellStateValue.On : NSCellStateValue.Off;
			}		
			if(e.PropertyName == "Name")
			{
				this.TextFieldName.StringValue = _viewModetGetterName() ?? string.Empty;
			}
			// A Details change refreshes the name text as well.
			if(e.PropertyName == "Details")
			{
				this.TextFieldName.StringValue = _viewModetGetterName() ?? string.Empty;
			}
			
		}
		
		[Action("OnButtonCheckBoxClicked:")]
		private void OnButtonCheckBoxClicked (NSObject sender)
		{
			// Checkbox clicks count only while editing. The new state goes to IsTicked, and the
			// controller resyncs its Delete and Duplicate buttons from the row's PropertyChanged.
			if(this.ViewModel == null || !_viewModelGetterIsEditing())
			{
				return;
			}	
			
			var value = ButtonCheckBox.State == NSCellStateValue.On;

			_viewModelSetterIsTicked(value);			
			
		}
        
        /// <summary>
        /// Chosen by the current editing flag, so a view model must be bound; UpdateView checks
        /// ViewModel before using it.
        /// </summary>
        public NSTextField TextFieldName {
			get {
				return _viewModelGetterIsEditing() ? TextFieldEdittingName : TextFieldNormalName;
			}
		}

		#region Designer

		[Outlet]
		public NSButton ButtonCheckBox { get; private set; }

		[Outlet]
		private NSTextField TextFieldEdittingName { get; set; }

		[Outlet]
		private NSTextField TextFieldNormalName { get; set; }

		private void ReleaseDesignerOutlets()
		{
			if(ButtonCheckBox != null)
			{
				ButtonCheckBox.Dispose();
				ButtonCheckBox = null;
			}
			if(TextFieldNormalName != null)
			{
				TextFieldNormalName.Dispose();
				TextFieldNormalName = null;
			}
			if(TextFieldEdittingName != null)
			{
				TextFieldEdittingName.Dispose();
				TextFieldEdittingName = null;
			}
		}

		#endregion
	
		/// <summary>
		/// Public entry point to the internal BindViewModel.
		/// </summary>
		public static class Binder {
			public static void Bind<TClass>(SelectionItemNameCellView view,SelectionItemViewModel<TClass> viewModel) where TClass : class, new()
			{
				view.BindViewModel(viewModel);
			}
			
		}
	}
}
