/*
 * Base option field view that narrows the content view's model to OptFieldViewModel and funnels
 * assignments into a typed SetViewModel.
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
    public class OptFieldView : CAMvmContentView
    {
        public OptFieldView(IntPtr ptr) : base(ptr)
		{
		}

		public OptFieldView()
		{
		}

		public new OptFieldViewModel ViewModel
		{
            get { return (OptFieldViewModel)base.ViewModel; }
			set { base.ViewModel = value; }
		}

		protected virtual void SetViewModel(OptFieldViewModel value)
		{
			base.SetViewModel(value);
		}

		/// <summary>
		/// Sealed so subclasses override the typed overload only; a model of another type makes the
		/// cast throw.
		/// </summary>
		protected sealed override void SetViewModel(INotifyPropertyChanged value)
		{
			SetViewModel((OptFieldViewModel)value);
		}
	}
}
