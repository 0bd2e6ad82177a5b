/*
 * Row view model holding a label and an action to run, with a fixed row height of 220.
 */
using System;

namespace App.JalvaVan.OSX.Area.Options.FieldViewModels
{
	public class ConfirmActionFieldViewModel : OptFieldViewModel, IKnowRowHeightField
	{
		public ConfirmActionFieldViewModel(string text, Action a)
		{
			Action = a;
			Label = text;
		}

		public Action Action { get; private set; }

		public float RowHeight{
			get{ return 220;}
		}
	}
}
