/*
 * Base cell view that narrows the content view's model to OptFieldCellViewModel, so subclasses
 * read a typed ViewModel and override a typed SetViewModel.
 */
using App.JalvaVan.OSX.Area.Options.FieldViewModels;
using Lib.OSX;
using Lib.OSX.AppCore;
using MonoMac.AppKit;
using MonoMac.Foundation;
using System;
using System.ComponentModel;

namespace App.JalvaVan.OSX.Area.Options.FieldViews
{
    public class OptFieldCellView : CAMvmContentView
    {
		public const string ValueProperty = "Value";

		public OptFieldCellView(IntPtr ptr) : base(ptr)
		{
		}

		public OptFieldCellView()
		{
		}

		#region Import
		public new OptFieldCellViewModel ViewModel
		{
            get { return (OptFieldCellViewModel)base.ViewModel; }
			set { base.ViewModel = value; }
		}

		protected virtual void SetViewModel(OptFieldCellViewModel value)
		{
			base.SetViewModel(value);
		}

		/// <summary>
		/// Sealed so every model assignment passes through the typed overload; a model of another
		/// type makes the cast throw.
		/// </summary>
		protected sealed override void SetViewModel(INotifyPropertyChanged value)
		{
			SetViewModel((OptFieldCellViewModel)value);
		}
		#endregion
	}
}
